/*
 * Holds one row of an audio table, pairing an id and key with playback settings such as path,
 * looping, type and volume. Each private field carries SerializeField so Unity can store it, and a
 * property of the same name reads and writes it without any checks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

#region Life

[System.Serializable]
public class AudioTableData
{
    [SerializeField]
    private int audioid;
    [SerializeField]
    private string audiokey;
    [SerializeField]
    private string audiopath;
    [SerializeField]
    private bool loop;
    [SerializeField]
    private string audiotype;
    [SerializeField]
    private float volume;

    public int Audioid
    {
        get { return audioid; }
        set { audioid = value; }
    }

    public string Audiokey
    {
        get { return audiokey; }
        set { audiokey = value; }
    }

    public string Audiopath
    {
        get { return audiopath; }
        set { audiopath = value; }
    }

    public bool Loop
    {
        get { return loop; }
        set { loop = value; }
    }

    public string Audiotype
    {
        get { return audiotype; }
        set { audiotype = value; }
    }

    public float Volume
    {
        get { return volume; }
        set { volume = value; }
    }
}

#endregion
