/*
 * Loads the game's data tables from Resources when Awake runs and answers lookups against them.
 * Extension methods turn string-table ids into text in the user's language and play sounds by
 * audio-table key. Most lookups are linear List.Find scans that return null when nothing matches,
 * while string lookups return an empty string instead. Stages form a chain through Nextstageid,
 * which GetNextStage follows forward and GetPrevStage follows backward. Random dialogue lines are
 * drawn from fixed id bands of the string table. The lists stay null until Awake has loaded them.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every Title here resolves a string id through ResourceManager.GetString, so an id of -1 yields
/// an empty string.
/// </summary>
public static class TableDataExtension
{
    public static string Title(this StageTableData tableData)
    {
        return ResourceManager.GetString(tableData.Title);
    }
    public static string Title(this PuzzleTableData tableData)
    {
        return ResourceManager.GetString(tableData.Title);
    }
    public static string DialogueStart(this StageTableData tableData)
    {
        // -1 means no fixed opening line; a random line from string ids 2001–2999 is used instead.
        if (tableData.Dialoguestart == -1)
        {
            return ResourceManager.Instance.GetRandomEnemeyString();
        }

        return ResourceManager.GetString(tableData.Dialoguestart);
    }
    public static string DialogueFinish(this StageTableData tableData)
    {
        // -1 picks a random player-win line from string ids 3001–3999.
        if (tableData.Dialoguefinish == -1)
        {
            return ResourceManager.Instance.GetRandomPlayerWinString();
        }

        return ResourceManager.GetString(tableData.Dialoguefinish);
    }

    public static string Title(this WorldTableData tableData)
    {
        return ResourceManager.GetString(tableData.Title);
    }
    public static string Title(this ShopTableData tableData)
    {
        return ResourceManager.GetString(tableData.Title);
    }
    public static string Title(this StringTableData tableData)
    {
        // Generic Chinese uses the simplified column, and any language without a column falls back
        // to English.
        switch (UserManager.Instance.GetLanguage())
        {
            case SystemLanguage.English: return tableData.English;
            case SystemLanguage.Russian: return tableData.Russian;
            case SystemLanguage.Japanese: return tableData.Japanese;
            case SystemLanguage.ChineseSimplified: return tableData.Chinesesimplified;
            case SystemLanguage.ChineseTraditional: return tableData.Chinesetraditional;
            case SystemLanguage.Chinese: return tableData.Chinesesimplified;
            case SystemLanguage.Korean: return tableData.Korean;
            default: return tableData.English;
        }
    }
}


public static class SoundManagerExtension
{
    /// <summary>
    /// The enum member's name is used as the audio key, so names must match Audiokey values
    /// exactly.
    /// </summary>
    public static void Play(this SoundManager soundManager, AudioClipKey audioFileType, GameObject parent = null)
    {
        soundManager.Play(audioFileType.ToString(), parent);
    }

    public static void Play(this SoundManager soundManager, string audioKey, GameObject parent = null)
    {
        AudioTableData d = ResourceManager.Instance.GetAudioData(audioKey);

        if (d == null)
        {
            Debug.Log("SoundManagerExtension::Play: Not Found " + audioKey);
            return;
        }

        // The type is matched case-sensitively against "Music" and "Sound"; a row with any other
        // type plays nothing and logs nothing.
        if (d.Audiotype.Equals("Music"))
        {
            soundManager.PlayBGM(d.Audiopath, d.Volume, d.Loop);
        }
        else if (d.Audiotype.Equals("Sound"))
        {
            // Without a parent the clip plays once as a plain effect; with a parent it goes
            // through PlayLoopSFX, which receives the row's Loop setting.
            if (parent == null)
                soundManager.PlaySFX(d.Audiopath, d.Volume);
            else
                soundManager.PlayLoopSFX(d.Audiopath, parent, d.Loop, d.Volume);
        }
    }
}

public partial class ResourceManager : NormalSingleton<ResourceManager>
{
    public static int TowerWorldId = 101;
    public static int EnableAdStageId = 2006;

    public List<StageTableData> stageTableList;
    public List<PuzzleTableData> puzzleTableList;
    public List<WorldTableData> worldTableList;
    public List<LevelTableData> levelTableList;
    public List<ShopTableData> shopTableList;
    public List<StringTableData> stringTableList;
    public List<AudioTableData> audioTableList;

    /// <summary>
    /// Each asset is loaded from DataTable/&lt;Name&gt;. Resources.Load returns null for a missing
    /// asset, so the dataArray access would throw and the later tables would not load.
    /// </summary>
    void LoadDataTable()
    {
        StageTable stageTable = Resources.Load<StageTable>("DataTable/" + "StageTable");
        this.stageTableList = new List<StageTableData>(stageTable.dataArray);

        PuzzleTable puzzleTable = Resources.Load<PuzzleTable>("DataTable/" + "PuzzleTable");
        this.puzzleTableList = new List<PuzzleTableData>(puzzleTable.dataArray);

        WorldTable worldTable = Resources.Load<WorldTable>("DataTable/" + "WorldTable");
        this.worldTableList = new List<WorldTableData>(worldTable.dataArray);

        LevelTable levelTable = Resources.Load<LevelTable>("DataTable/" + "LevelTable");
        this.levelTableList = new List<LevelTableData>(levelTable.dataArray);

        ShopTable shopTable = Resources.Load<ShopTable>("DataTable/" + "ShopTable");
        this.shopTableList = new List<ShopTableData>(shopTable.dataArray);

        StringTable stringTable = Resources.Load<StringTable>("DataTable/" + "StringTable");
        this.stringTableList = new List<StringTableData>(stringTable.dataArray);

        AudioTable audioTable = Resources.Load<AudioTable>("DataTable/" + "AudioTable");
        this.audioTableList = new List<AudioTableData>(audioTable.dataArray);
    }

    void Awake()
    {
        LoadDataTable();
    }

    public StageTableData GetStageData(int stageId)
    {
        // Returns the first row whose id matches, or null when none does; the other Get*Data
        // lookups follow the same pattern.
        return this.stageTableList.Find((StageTableData e) => { return e.Stageid == stageId; });
    }

    public PuzzleTableData GetPuzzleData(int puzzleId)
    {
        return this.puzzleTableList.Find((PuzzleTableData e) => { return e.Puzzleid == puzzleId; });
    }

    public WorldTableData GetWorldData(int worldId)
    {
        return this.worldTableList.Find((WorldTableData e) => { return e.Worldid == worldId; });
    }

    public LevelTableData GetLevelData(long level)
    {
        return this.levelTableList.Find((LevelTableData e) => { return e.Level == level; });
    }

    public ShopTableData GetShopData(int shopId)
    {
        return this.shopTableList.Find((ShopTableData e) => { return e.Shopid == shopId; });
    }

    public StringTableData GetStringData(int stringId)
    {
        return this.stringTableList.Find((StringTableData e) => { return e.Stringid == stringId; });
    }

    public AudioTableData GetAudioData(int audioId)
    {
        return this.audioTableList.Find((AudioTableData e) => { return e.Audioid == audioId; });
    }

    public AudioTableData GetAudioData(string audioKey)
    {
        return this.audioTableList.Find((AudioTableData e) => { return e.Audiokey.Equals(audioKey); });
    }

    public static string GetString(int stringId)
    {
        // -1 is the no-string id. An unknown id also returns an empty string.
        if (stringId == -1)
        {
            return "";
        }

        StringTableData stringTable = ResourceManager.Instance.GetStringData(stringId);
        if (stringTable == null)
        {
            return string.Empty;
        }

        return stringTable.Title();
    }
     
    public List<StageTableData> GetStageList(int worldId)
    {        
        return this.stageTableList.FindAll((StageTableData e) => { return e.Worldid == worldId; });
    }

    public List<ShopTableData> GetShopAllData()
    {
        return Utility.Clone<List<ShopTableData>>(this.shopTableList);
    }

    public List<PuzzleTableData> GetPuzzleDataList(int stageId)
    {
        var puzzleDataList = new List<PuzzleTableData>();

        // Each puzzle id is looked up in order; an id with no row adds a null entry, keeping
        // positions aligned with Puzzleidarray.
        foreach(var puzzleId in GetStageData(stageId).Puzzleidarray)
        {
            puzzleDataList.Add(GetPuzzleData(puzzleId));
        }

        return puzzleDataList;
    }
    

    public bool IsLastPuzzleIndex(int stageid, int puzzleIndex)
    {
        var stageTableData = GetStageData(stageid);

        if(stageTableData == null)
        {
            return false;
        }

        // Example: a stage with 5 puzzle ids has last index 4. An unknown stage returns false.
        if(puzzleIndex == stageTableData.Puzzleidarray.Length - 1)
        {
            return true;
        }

        return false;
    }

    public string GetRandomEnemeyString()
    {
        // Bounds are exclusive, so ids 2001–2999 qualify. The int overload of Random.Range
        // excludes its maximum, so any row in the band can be picked; the band must contain at
        // least one row for the index to be valid.
        var randomTable = stringTableList.FindAll((StringTableData e) => { if (e.Stringid > 2000 && e.Stringid < 3000) return true; return false; });

        return randomTable[Random.Range(0, randomTable.Count)].Title();
    }

    public string GetRandomPlayerWinString()
    {
        var randomTable = stringTableList.FindAll((StringTableData e) => { if (e.Stringid > 3000 && e.Stringid < 4000) return true; return false; });

        return randomTable[Random.Range(0, randomTable.Count)].Title();
    }

    public string GetRandomPlayerLoseString()
    {
        var randomTable = stringTableList.FindAll((StringTableData e) => { if (e.Stringid > 4000 && e.Stringid < 5000) return true; return false; });

        return randomTable[Random.Range(0, randomTable.Count)].Title();
    }

    public int GetPrevStage(int stageId)
    {
        // Finds the stage whose Nextstageid points at stageId, taking the first such row if there
        // are several. -1 means no stage leads here.
        var stageData = stageTableList.Find((StageTableData e) => { return e.Nextstageid == stageId; });

        if(stageData == null)
        {
            return -1;
        }

        return stageData.Stageid;
    }

    public int GetNextStage(int stageId)
    {
        var stageData = GetStageData(stageId);

        // -1 ends the chain. A next stage that is not Playable also gives -1, so callers cannot
        // advance past it.
        if(stageData.Nextstageid != -1)
        {
            var nextStageData = GetStageData(stageData.Nextstageid);

            if(!nextStageData.Playable)
            {
                return -1;
            }

            return nextStageData.Stageid;
        }

        return -1;
    }
}
