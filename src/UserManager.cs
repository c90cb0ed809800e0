/*
 * Keeps the player's saved state in one UserData object, read from ES2 storage as JSON under the
 * key "UserData" and written back whole by Save after most changes. Awake loads and then saves at
 * once, so a fresh default record is stored when nothing could be read. Puzzle progress is held as
 * two markers, one for ordinary stages and one for stages numbered 100000 and up, and the clear,
 * enter and update methods all compare against them. Shop, stage and level tables come from
 * ResourceManager, and level-ups and three-star results are announced through GameEventManager.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class UserManager : NormalSingleton<UserManager>
{
    /// <summary>
    /// Holds all persisted values; Load and ResetData replace it with a new default instance, and
    /// Save serializes it whole.
    /// </summary>
    private UserData userData;

    /// <summary>
    /// Session-only values kept outside userData, so Save does not store them; ResetData puts them
    /// back to 0 and false.
    /// </summary>
    public int loadingPuzzleIndex;
    public bool isLogoPlayed;

    #region Loading
    private void Awake()
    {
        // Saving right after Load writes back whatever Load produced, including a new default
        // UserData when the key was missing, empty or unreadable.
        Load();
        Save();
    }
    #endregion

    #region Local
    public void Load()
    {
        string jsonData = null;
        try
        {
            jsonData = ES2.Load<string>("UserData");
        }
        catch (System.Exception)
        {
            // A failed read falls back to defaults and returns before the audio settings are
            // applied.
            userData = new UserData();
            return;
        }

        // An empty string is treated the same as no saved data.
        if (string.IsNullOrEmpty(jsonData))
        {
            userData = new UserData();
            return;
        }

        userData = JsonConvert.DeserializeObject<UserData>(jsonData);

        // Reapplies the stored audio choices to the sound systems; each setter also calls Save, so
        // this path writes storage twice.
        SetIsMusicOn(userData.isMusicOn);
        SetIsSoundOn(userData.isSoundOn);
    }

    public void Save()
    {
        string jsonData = JsonConvert.SerializeObject(userData);
        ES2.Save<string>(jsonData, "UserData");
    }

    public void ResetData()
    {
        // Session values are cleared too, so the next stage to load is 1001 again.
        loadingStageId = 1001;
        loadingPuzzleIndex = 0;
        isLogoPlayed = false;
        
        userData = new UserData();

        Save();
        // Audio settings are reapplied after the save so the sound systems match the default
        // record.
        SetIsMusicOn(userData.isMusicOn);
        SetIsSoundOn(userData.isSoundOn);
    }

    public bool ExistSaveData()
    {
        return ES2.Exists("UserData");
    }
    #endregion

    #region Player
    public string GetPlayerPrefab()
    {
        ShopTableData itemData = NormalSingleton<ResourceManager>.Instance.GetShopData(userData.equipCostumeShopId);
        return itemData.Prefab;
    }

    public long GetMaxHealth()
    {
        return userData.GetMaxHp();
    }

    public long GetBasicHealth()
    {
        // Base health is the maximum minus the equipped costume's Ability, e.g. a maximum of 150
        // with a costume Ability of 50 gives 100.
        return GetMaxHealth() - GetBonusHealth();
    }

    public long GetBonusHealth()
    {
        ShopTableData itemData = NormalSingleton<ResourceManager>.Instance.GetShopData(userData.equipCostumeShopId);
        return itemData.Ability;
    }
    #endregion

    #region Stage
    /// <summary>
    /// Session-only like loadingPuzzleIndex; defaults to 1001, the same value ResetData restores.
    /// </summary>
    public int loadingStageId = 1001;

    public void SetLoadingStageId(int stageId)
    {
        loadingStageId = stageId;
    }

    public int GetLoadingStageId()
    {
        return loadingStageId;
    }

    public void SetLoadingPuzzleIndex(int puzzleIndex)
    {
        loadingPuzzleIndex = puzzleIndex;
    }

    public int GetLoadingPuzzleIndex()
    {
        return loadingPuzzleIndex;
    }

    public int GetMaxStageId()
    {
        return userData.maxStageId;
    }

    public int GetMaxPuzzleIndex()
    {
        return userData.maxPuzzleIndex;
    }

    public void UpdatePuzzleStat(int stageId, int puzzleIndex, int wrongAnswer)
    {
        // Negative indexes are ignored and nothing is saved.
        if (puzzleIndex < 0)
        {
            return;
        }

        UserStageData stageData = userData.userStageStats.Find(e => e.stageId == stageId);

        StageTableData stageTableData = NormalSingleton<ResourceManager>.Instance.GetStageData(stageId);

        if (stageData != null)
        {
            int preStarCount = GetStarCount(stageId);

            // For a puzzle already cleared only a lower wrong-answer count replaces the stored
            // one, so replays can improve the record but never worsen it; an uncleared puzzle
            // takes the new count as is.
            if (IsClearedPuzzle(stageId, puzzleIndex))
            {
                if (wrongAnswer < stageData.wrongAnswers[puzzleIndex])
                {
                    stageData.wrongAnswers[puzzleIndex] = wrongAnswer;
                }
            }
            else
            {
                stageData.wrongAnswers[puzzleIndex] = wrongAnswer;
            }

            // Stars and score are rechecked only when a puzzle other than the last is replayed in
            // a stage whose last puzzle is already cleared, and they are stored only if the star
            // count rose, through UpdateStageStat, which also saves.
            if (puzzleIndex != stageTableData.Puzzleidarray.Length - 1 && IsClearedPuzzle(stageId, stageTableData.Puzzleidarray.Length - 1))
            {
                int curStarCount = GetStarCount(stageId);

                if (curStarCount > preStarCount)
                {
                    long score = GetScore(stageId);

                    UpdateStageStat(stageId, curStarCount, score);

                    if (curStarCount == 3)
                    {
                        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnReachMaximumStar", stageId, ""));
                    }
                }
            }
        }
        else
        {
            // First result for this stage: the new entry takes its world from the stage table when
            // a row exists, plus this puzzle's wrong-answer count.
            stageData = new UserStageData();
            stageData.stageId = stageId;

            if (stageTableData != null)
            {
                stageData.worldId = stageTableData.Worldid;
            }

            stageData.wrongAnswers[puzzleIndex] = wrongAnswer;

            userData.userStageStats.Add(stageData);
        }

        Save();
    }

    public long GetScore(int stageId)
    {
        // Integer division drops the last two digits, then 1000 is taken off per wrong answer in
        // the stage: stage 1203 with 3 wrong answers scores 12000 - 3000 = 9000, and enough wrong
        // answers push it below zero.
        long score = (stageId / 100) * 1000;

        int wrongAnswer = GetStageWrongAnswer(stageId);

        if (wrongAnswer > 0)
        {
            score -= wrongAnswer * 1000;
        }

        return score;
    }

    public int GetStarCount(int stageId)
    {
        // No wrong answers gives 3 stars, 1 to 10 gives 2, and 11 or more gives 1.
        int starCount = 3;

        int wrongAnswer = GetStageWrongAnswer(stageId);

        if (wrongAnswer > 0)
        {
            if (wrongAnswer > 10)
            {
                starCount = 1;
            }
            else
            {
                starCount = 2;
            }
        }

        return starCount;
    }

    public void UpdateStageStat(int stageId, int starCount, long score)
    {
        UserStageData stageData = userData.userStageStats.Find(e => e.stageId == stageId);

        if (stageData != null)
        {  
            // The stored star count only rises, while the score is overwritten each time.
            if (starCount > stageData.starCount)
            {
                stageData.starCount = starCount;
            }

            stageData.score = score;
        }
        else
        {
            // Entries created here get no worldId, unlike those made by UpdatePuzzleStat.
            stageData = new UserStageData();
            stageData.stageId = stageId;
            stageData.starCount = starCount;
            stageData.score = score;

            userData.userStageStats.Add(stageData);
        }
        Save();
    }

    public int GetStageWrongAnswer(int stageId)
    {
        return userData.GetStageWrongAnswer(stageId);
    }

    public int GetPuzzleWrongAnswer(int stageId, int puzzleIndex)
    {
        return userData.GetPuzzleWrongAnswer(stageId, puzzleIndex);
    }

    public int GetStageStarCount(int stageId)
    {
        UserStageData stageData = userData.userStageStats.Find(e => e.stageId == stageId);

        if (stageData != null)
        {
            return stageData.starCount;
        }

        // A stage with no entry has 0 stars.
        return 0;
    }

    public bool GetIsPlayedStage(int stageId)
    {
        // A stage counts as played once any entry exists for it, made by either update method.
        UserStageData stageData = userData.userStageStats.Find(e => e.stageId == stageId);

        if (stageData == null)
        {
            return false;
        }

        return true;
    }

    public void SetStartPuzzleInfo(int stageId, int puzzleIndex)
    {
        // An already cleared puzzle leaves the markers alone, so starting an old puzzle cannot
        // move progress backwards.
        if (IsClearedPuzzle(stageId, puzzleIndex))
        {
            return;
        }

        // Stages numbered 100000 and up keep their own marker, separate from ordinary stages.
        if (IsDivineIsland(stageId))
        {
            userData.maxTowerStageId = stageId;
            userData.maxTowerPuzzleIndex = puzzleIndex;
        }
        else
        {
            userData.maxStageId = stageId;
            userData.maxPuzzleIndex = puzzleIndex;
        }
        Save();
    }

    public void SetStageClearInfo(int stageId, int puzzleIndex, out long rewardGold, out long rewardExp)
    {
        rewardGold = 0;
        rewardExp = 0;

        StageTableData stageTableData = NormalSingleton<ResourceManager>.Instance.GetStageData(stageId);

        int starCount = 0;
        // Only stages numbered 1002 to 100000 pass a world star total to the steps achievements;
        // others pass 0.
        if (stageTableData.Stageid > 1001 && stageTableData.Stageid < 100001)
        {
            starCount = GetWorldStarCount(stageTableData.Worldid);
        }

        if (stageTableData.Stageid == 1001)
        {
            NormalSingleton<PlayServiceManager>.Instance.UnlockAchievement("ACHIEVEMENT_ID_BLOCK_PUZZLE");
        }

        // Achievements are reported before the cleared check below, so replaying a cleared puzzle
        // still updates them.
        if (stageTableData.Worldid == 2)
        {
            NormalSingleton<PlayServiceManager>.Instance.SetStepsAchievement("ACHIEVEMENT_ID_LEARN_MATH", starCount);
        }
        else if (stageTableData.Worldid == 3)
        {
            NormalSingleton<PlayServiceManager>.Instance.SetStepsAchievement("ACHIEVEMENT_ID_WORD_PLAY", starCount);
        }
        else if (stageTableData.Worldid == 4)
        {
            NormalSingleton<PlayServiceManager>.Instance.SetStepsAchievement("ACHIEVEMENT_ID_THINK_LIKE_SCIENTIST", starCount);
        }

        // Replays of a cleared puzzle return here with zero rewards and no marker change.
        if (IsClearedPuzzle(stageId, puzzleIndex))
        {
            return;
        }

        // Clearing the last puzzle moves the marker to the next stage's first puzzle and pays the
        // stage's gold and experience; any other puzzle just moves the marker to the following
        // index.
        if (puzzleIndex == stageTableData.Puzzleidarray.Length - 1)
        {
            if (IsDivineIsland(stageId))
            {
                userData.maxTowerStageId = stageTableData.Nextstageid;
                userData.maxTowerPuzzleIndex = 0;
            }
            else
            {
                userData.maxStageId = stageTableData.Nextstageid;
                userData.maxPuzzleIndex = 0;
            }

            userData.AddGold(stageTableData.Rewardgold);
            // A true result from AddExp is taken as a level-up and raises OnLevelUp.
            if (userData.AddExp(stageTableData.Rewardexp))
            {
                NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnLevelUp", -1L, ""));
            }
            
            rewardGold = stageTableData.Rewardgold;
            rewardExp = stageTableData.Rewardexp;
        }
        else
        {
            if (IsDivineIsland(stageId))
            {
                userData.maxTowerPuzzleIndex = puzzleIndex + 1;
            }
            else
            {
                userData.maxPuzzleIndex = puzzleIndex + 1;
            }
        }

        Save();
    }

    public int GetWorldStarCount(int worldId)
    {
        int starCount = 0;

        // Sums the stars of each stage entry tagged with this world; a world with no entries gives
        // 0.
        List<UserStageData> stageDatas = userData.userStageStats.FindAll(e => worldId == e.worldId);

        if (stageDatas != null && stageDatas.Count > 0)
        {
            foreach (UserStageData stageData in stageDatas)
            {
                starCount = starCount + stageData.starCount;
            }
        }

        return starCount;
    }

    public bool IsClearedPuzzle(int stageId, int puzzleIndex)
    {
        // The marker is the first puzzle not yet cleared: with an ordinary marker at stage 1003,
        // index 2, any puzzle of stage 1002 is cleared, 1003/1 is cleared, and 1003/2 is not,
        // since stage numbers are compared as plain integers.
        if (IsDivineIsland(stageId))
        {
            if (stageId < userData.maxTowerStageId)
            {
                return true;
            }
            else if (stageId == userData.maxTowerStageId)
            {
                if (puzzleIndex < userData.maxTowerPuzzleIndex)
                {
                    return true;
                }
            }
        }
        else
        {
            if (stageId < userData.maxStageId)
            {
                return true;
            }
            else if (stageId == userData.maxStageId)
            {
                if (puzzleIndex < userData.maxPuzzleIndex)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool IsEnterable(int stageId, int puzzleIndex)
    {
        if (IsClearedPuzzle(stageId, puzzleIndex) == true)
        {
            return true;
        }

        if (IsDivineIsland(stageId))
        {
            // Besides cleared puzzles, only the puzzle exactly at the marker may be entered.
            if (stageId == userData.maxTowerStageId && puzzleIndex == userData.maxTowerPuzzleIndex)
            {
                return true;
            }
        }
        else
        {
            if (stageId == userData.maxStageId && puzzleIndex == userData.maxPuzzleIndex)
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region Character
    public long GetLevel()
    {
        return userData.level;
    }

    public long GetExp()
    {
        return userData.exp;
    }

    public long GetGold()
    {
        return userData.gold;
    }

    public long GetExpToLevelUp()
    {
        // The experience needed is read from the level table row for the current level.
        LevelTableData levelTableData = NormalSingleton<ResourceManager>.Instance.GetLevelData(userData.level);
        return levelTableData.Levelupexp;
    }
    #endregion

    #region Shop
    public bool BuyShopItem(int shopId)
    {
        // Shop id 1 always counts as owned and can never be bought.
        if (shopId == 1)
        {
            return false;
        }

        ShopTableData itemData = NormalSingleton<ResourceManager>.Instance.GetShopData(shopId);

        // A purchase needs the item not yet owned and enough gold; the price is taken by adding
        // its negative, and otherwise false is returned with nothing changed.
        if (IsBoughtShopItem(shopId) == false && userData.gold >= itemData.Price)
        {
            userData.AddGold(-itemData.Price);
            userData.boughtShopIdList.Add(shopId);
            
            Save();
            return true;
        }

        return false;
    }

    public bool IsBoughtShopItem(int shopId)
    {
        if (shopId == 1)
        {
            return true;
        }

        if (userData.boughtShopIdList.Contains(shopId))
        {
            return true;
        }

        return false;
    }

    public void SetCostume(int shopId)
    {
        userData.equipCostumeShopId = shopId;
        Save();
    }
    #endregion

    #region Options / etc
    public void SetLanguage(SystemLanguage language)
    {
        userData.Language = language;
        Save();
    }

    public SystemLanguage GetLanguage()
    {
        return userData.Language;
    }

    public void SetIsSoundOn(bool isSoundOn)
    {
        userData.isSoundOn = isSoundOn;
        // Sound on means not muted, so the flag is passed inverted.
        Utility.MuteAudio(!userData.isSoundOn);
        Save();
    }

    public bool GetIsSoundOn()
    {
        return userData.isSoundOn;
    }

    public void SetIsMusicOn(bool isMusicOn)
    {
        userData.isMusicOn = isMusicOn;
        
        // Music is switched by setting the BGM volume to full or zero.
        if (isMusicOn)
        {
            NormalSingleton<SoundManager>.Instance.VolumeBGM(1.0f);
        }
        else
        {
            NormalSingleton<SoundManager>.Instance.VolumeBGM(0f);
        }
        
        Save();
    }
    public bool GetIsMusicOn()
    {
        return userData.isMusicOn;
    }

    public bool GetLearnedTutorial()
    {
        return userData.learnedTutorial;
    }

    public void SetLearnedTutorial()
    {
        userData.learnedTutorial = true;
        Save();
    }
    #endregion
    
    /// <summary>
    /// True for any stage id of 100000 or more, e.g. 100001; 99999 gives 0 after integer division
    /// and is false.
    /// </summary>
    public bool IsDivineIsland(int stageId)
    {
        if ((stageId / 100000) > 0)
        {
            return true;
        }

        return false;
    }

    public void SetLastWorldId(int worldId)
    {
        userData.lastWorldId = worldId;
        Save();
    }

    public int GetLastWorldId()
    {
        return userData.lastWorldId;
    }

    public void SetIsAdRemoved(bool isAdRemoved)
    {
    }

    public bool GetIsAdRemoved()
    {
        return false;
    }

    public long ProcessAdReward()
    {
        // Unity's integer Random.Range excludes the upper bound, so the reward is 100 to 499 gold.
        long reward = Random.Range(100, 500);
        userData.AddGold(reward);
        Save();

        return reward;
    }

    public bool GetIsShowIntro()
    {
        return userData.isShownIntro;
    }

    public void SetIsShowIntro()
    {
        userData.isShownIntro = true;
        Save();
    }

    public bool GetIsFirstLose()
    {
        return userData.isFirstLose;
    }

    public void SetIsFirstLose(bool isFirstLose)
    {
        userData.isFirstLose = isFirstLose;
        Save();
    }

    public bool GetIsAcceptGPGLogin()
    {
        return userData.isAcceptGPGLogin;
    }

    public void SetIsAcceptGPGLogin(bool isAcceptGPGLogin)
    {
        userData.isAcceptGPGLogin = isAcceptGPGLogin;
        Save();
    }

    public bool GetIsFirstLobby()
    {
        return userData.isFirstLobby;
    }

    public void SetIsFirstLobby()
    {
        // Only clears the flag in memory; it reaches storage with the next Save made by another
        // call.
        userData.isFirstLobby = false;
    }

    public bool GetIsVibrateOn()
    {
        return userData.isVibrateOn;
    }

    public void SetIsVibrateOn(bool isVibrateOn)
    {
        userData.isVibrateOn = isVibrateOn;
        Save();
    }

    public int GetPlayCount()
    {
        return userData.playCount;
    }

    public void IncreasePlayCount()
    {
        userData.playCount = userData.playCount + 1;
        Save();
    }
}
