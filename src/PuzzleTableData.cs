/*
 * Holds one puzzle definition: its width and height, a flat array of cell values, and the attack
 * animation, prefabs, scale and damage tied to it. The fields are Unity-serialized and wrapped by
 * properties that pass values through unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

#region Life

[System.Serializable]
public class PuzzleTableData
{
    [SerializeField]
    private int puzzleid;
    [SerializeField]
    private int width;
    [SerializeField]
    private int height;
    [SerializeField]
    private string attackanimation;
    [SerializeField]
    private string attackprefab;
    [SerializeField]
    private string impactprefab;
    [SerializeField]
    private long attackdamage;
    [SerializeField]
    private float prefabscale;
    [SerializeField]
    private int title;

    public int Puzzleid
    {
        get { return puzzleid; }
        set { puzzleid = value; }
    }

    /// <summary>
    /// Starts as an empty array, so an instance whose map is never assigned yields length 0 rather
    /// than null.
    /// </summary>
    [SerializeField]
    private int[] mapdata = new int[0];
    /// <summary>
    /// The getter returns the stored array itself, so changes made through it alter this row.
    /// </summary>
    public int[] Mapdata
    {
        get { return mapdata; }
        set { mapdata = value; }
    }

    public int Width
    {
        get { return width; }
        set { width = value; }
    }

    public int Height
    {
        get { return height; }
        set { height = value; }
    }

    public string Attackanimation
    {
        get { return attackanimation; }
        set { attackanimation = value; }
    }

    public string Attackprefab
    {
        get { return attackprefab; }
        set { attackprefab = value; }
    }

    public string Impactprefab
    {
        get { return impactprefab; }
        set { impactprefab = value; }
    }

    public long Attackdamage
    {
        get { return attackdamage; }
        set { attackdamage = value; }
    }

    public float Prefabscale
    {
        get { return prefabscale; }
        set { prefabscale = value; }
    }

    public int Title
    {
        get { return title; }
        set { title = value; }
    }
}

#endregion
