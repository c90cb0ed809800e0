/*
 * Holds one row of a level table, linking a level to the next level, the experience needed to
 * reach it and a health value. The fields are Unity-serialized and exposed through plain get and
 * set properties with no validation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

#region Life

[System.Serializable]
public class LevelTableData
{
    [SerializeField]
    private long level;
    [SerializeField]
    private long nextlevel;
    [SerializeField]
    private long levelupexp;
    [SerializeField]
    private long healthpoint;

    public long Level
    {
        get { return level; }
        set { level = value; }
    }

    public long Nextlevel
    {
        get { return nextlevel; }
        set { nextlevel = value; }
    }

    public long Levelupexp
    {
        get { return levelupexp; }
        set { levelupexp = value; }
    }

    public long Healthpoint
    {
        get { return healthpoint; }
        set { healthpoint = value; }
    }
}

#endregion
