/*
 * Holds one world row, an id and an int title, both Unity-serialized behind plain get and set
 * properties.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

#region Life

[System.Serializable]
public class WorldTableData
{
    [SerializeField]
    private int worldid;
    [SerializeField]
    private int title;

    public int Worldid
    {
        get { return worldid; }
        set { worldid = value; }
    }

    public int Title
    {
        get { return title; }
        set { title = value; }
    }
}

#endregion
