/*
 * Holds one localized text entry: a numeric id and the same text in Korean, English, Russian,
 * Japanese, and traditional and simplified Chinese. Each language has its own Unity-serialized
 * field with a pass-through property, so adding a language means adding a field and a property
 * here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

#region Life

[System.Serializable]
public class StringTableData
{
    [SerializeField]
    private int stringid;
    [SerializeField]
    private string korean;
    [SerializeField]
    private string english;
    [SerializeField]
    private string russian;
    [SerializeField]
    private string japanese;
    [SerializeField]
    private string chinesetraditional;
    [SerializeField]
    private string chinesesimplified;

    /// <summary>
    /// The id is the only key, and nothing in this class prevents two rows from sharing it.
    /// </summary>
    public int Stringid
    {
        get { return stringid; }
        set { stringid = value; }
    }

    public string Korean
    {
        get { return korean; }
        set { korean = value; }
    }

    public string English
    {
        get { return english; }
        set { english = value; }
    }

    public string Russian
    {
        get { return russian; }
        set { russian = value; }
    }

    public string Japanese
    {
        get { return japanese; }
        set { japanese = value; }
    }

    public string Chinesetraditional
    {
        get { return chinesetraditional; }
        set { chinesetraditional = value; }
    }

    public string Chinesesimplified
    {
        get { return chinesesimplified; }
        set { chinesesimplified = value; }
    }
}

#endregion
