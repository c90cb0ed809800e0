/*
 * Serializable save state for the player: currency, experience and level, progress ids, settings,
 * purchases and per-stage records. Derived values are computed against ResourceManager tables.
 * Maximum health combines the level row with the equipped costume's shop ability, and gaining
 * experience walks the level table row by row. Language is normalized so only supported languages
 * are stored, with English as the fallback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class UserStageData
{
    public int starCount;
    public long score;
    public int worldId = 1;
    public int stageId = 1001;
    /// <summary>
    /// One wrong-answer counter per puzzle index, which allows at most 25 puzzles per stage.
    /// </summary>
    public int[] wrongAnswers = new int[25];
}

[System.Serializable]
public class UserData
{
    public long gold;
    public long exp;
    public long level = 1;
    public int maxPuzzleIndex;

    public int maxStageId = 1001;
    public int maxTowerStageId = 100001;
  
    public int lastWorldId = 1;
    public int equipCostumeShopId = 1;
    public bool learnedTutorial;
    public bool removeAd;

    /// <summary>
    /// Public so the serializer saves it. Unknown means no choice yet and is replaced by the device
    /// language on first read.
    /// </summary>
    public SystemLanguage _language = SystemLanguage.Unknown;
    public SystemLanguage Language
    {
        get
        {
            if (_language == SystemLanguage.Unknown)
            {
                _language = Application.systemLanguage;

                if (_language != SystemLanguage.Korean &&
                    _language != SystemLanguage.Russian &&
                    _language != SystemLanguage.ChineseSimplified &&
                    _language != SystemLanguage.ChineseTraditional &&
                    _language != SystemLanguage.Japanese)
                {
                    _language = SystemLanguage.English;
                }
            }

            return _language;
        }
        set
        {
            _language = value;
            // Same whitelist as the getter; for example, assigning French stores English.
            if (_language != SystemLanguage.Korean &&
                _language != SystemLanguage.Russian &&
                _language != SystemLanguage.ChineseSimplified &&
                _language != SystemLanguage.ChineseTraditional &&
                _language != SystemLanguage.Japanese)
            {
                _language = SystemLanguage.English;
            }
        }
    }

    public bool isMusicOn = true;
    public bool isSoundOn = true;
    public bool isShownIntro;
    public int playCount;
  
    public List<UserStageData> userStageStats = new List<UserStageData>();

    public List<int> boughtShopIdList = new List<int>();
    public List<long> reservedDataList = new List<long>();
    public List<string> reservedTextList = new List<string>();

    public int maxTowerPuzzleIndex;
    public bool isFirstLose = true;

    public bool isAcceptGPGLogin = true;
    public bool isFirstLobby = true;
    public bool isVibrateOn = true;

    /// <summary>
    /// Example: Healthpoint 10 with a costume Ability of 2 gives 12. With no level row the result
    /// is 9; with no shop row it is the level's health alone.
    /// </summary>
    public long GetMaxHp()
    {
        var leveldata = ResourceManager.Instance.GetLevelData(this.level);

        if (leveldata == null)
        {
            return 9;
        }

        var shopdata = ResourceManager.Instance.GetShopData(this.equipCostumeShopId);

        if (shopdata == null)
        {
            return leveldata.Healthpoint;
        }

        return leveldata.Healthpoint + shopdata.Ability;
    }

    public long AddGold(long gold)
    {
        this.gold += gold;

        return this.gold;
    }

    /// <summary>
    /// Returns true if at least one level was gained. If the current row has -1 for Levelupexp or
    /// Nextlevel, no experience is added. Example: level 1 needs 100 with exp at 80; adding 50
    /// makes 130, so the level becomes 2 and exp 30. If level 2 needs 200, the loop stops there.
    /// </summary>
    public bool AddExp(long exp)
    { 
        LevelTableData leveldata = ResourceManager.Instance.GetLevelData(this.level);
        if (leveldata.Levelupexp == -1 || leveldata.Nextlevel == -1)
        {
            return false;
        }

        this.exp += exp;
        bool isLevelup = false;
        while (true)
        {
            if (this.exp < leveldata.Levelupexp)
            {
                break;
            }

            // Any non-negative exp is at least -1, so reaching a capped row always lands here and
            // clears exp.
            if (leveldata.Levelupexp == -1) //최고레벨
            {
                this.exp = 0;
                break;
            }
            this.level++;
            this.exp -= leveldata.Levelupexp;
            leveldata = ResourceManager.Instance.GetLevelData(this.level);
            isLevelup = true;
        }

        return isLevelup;

      
    }

    public int GetPuzzleWrongAnswer(int stageId, int puzzleIndex)
    {
        // Returns -1 when the player has no record for the stage, the stage row is missing, or the
        // index is not below the stage's puzzle count.
        var userStageData = userStageStats.Find((UserStageData e) => { return e.stageId == stageId; });

        if (userStageData != null)
        {
            var stageTableData = ResourceManager.Instance.GetStageData(stageId);

            if (stageTableData != null)
            {
                if (puzzleIndex < stageTableData.Puzzleidarray.Length)
                {
                    return userStageData.wrongAnswers[puzzleIndex];
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Adds all 25 counters, including those past the stage's real puzzle count. A stage with no
    /// record returns 100.
    /// </summary>
    public int GetStageWrongAnswer(int stageId)
    {
        var userStageData = userStageStats.Find((UserStageData e) => { return e.stageId == stageId; });

        if (userStageData != null)
        {
            var wrongAnswers = 0;

            foreach(var wrongAnswer in userStageData.wrongAnswers)
            {
                wrongAnswers += wrongAnswer;
            }

            return wrongAnswers;
        }

        return 100;
    }
}
