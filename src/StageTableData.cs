/*
 * Holds one stage definition: its world, the monster it spawns with that monster's stats, the
 * board size, weapon and attack presentation, environment, the puzzles it uses, rewards, unlock
 * data and dialogue hooks. Every field is Unity-serialized and exposed through a property that
 * returns and stores the value unchanged, so rows carry data only and apply no rules of their own.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

#region Life

[System.Serializable]
public class StageTableData
{
    [SerializeField]
    private int stageid;
    [SerializeField]
    private int worldid;
    [SerializeField]
    private string monsterprefab;
    [SerializeField]
    private float monsterscale;
    [SerializeField]
    private long monsterlevel;
    [SerializeField]
    private long monsterhp;
    [SerializeField]
    private int width;
    [SerializeField]
    private int height;

    /// <summary>
    /// Starts as an empty array, so a stage with no weapon offset gives length 0 rather than null.
    /// </summary>
    [SerializeField]
    private float[] weaponoffset = new float[0];

    /// <summary>
    /// These attack fields match the ones in PuzzleTableData, with an added attack interval.
    /// </summary>
    [SerializeField]
    private string weaponprefab;
    [SerializeField]
    private long attackdamage;
    [SerializeField]
    private string attackanimation;
    [SerializeField]
    private string attackprefab;
    [SerializeField]
    private string impactprefab;
    [SerializeField]
    private float attackinterval;
    [SerializeField]
    private string envprefab;
    /// <summary>
    /// Empty by default; the getter hands out this same array, so edits made through Puzzleidarray
    /// change the stage row.
    /// </summary>
    [SerializeField]
    private int[] puzzleidarray = new int[0];
    [SerializeField]
    private int nextstageid;
    /// <summary>
    /// Kept as free text; nothing in this class limits which values it may hold.
    /// </summary>
    [SerializeField]
    private string stagetype;
    [SerializeField]
    private long rewardexp;
    [SerializeField]
    private long rewardgold;
    [SerializeField]
    private bool playable;
    [SerializeField]
    private long requiredlevel;
    [SerializeField]
    private int title;
    /// <summary>
    /// Both dialogue fields start at 0 when unset, so a stored 0 cannot be told apart from a
    /// missing value.
    /// </summary>
    [SerializeField]
    private int dialoguestart = 0;
    [SerializeField]
    private int dialoguefinish = 0;

    public int Stageid
    {
        get { return stageid; }
        set { stageid = value; }
    }

    public int Worldid
    {
        get { return worldid; }
        set { worldid = value; }
    }

    public string Monsterprefab
    {
        get { return monsterprefab; }
        set { monsterprefab = value; }
    }

    public float Monsterscale
    {
        get { return monsterscale; }
        set { monsterscale = value; }
    }

    public long Monsterlevel
    {
        get { return monsterlevel; }
        set { monsterlevel = value; }
    }

    public long Monsterhp
    {
        get { return monsterhp; }
        set { monsterhp = value; }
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

    /// <summary>
    /// Returns the stored array rather than a copy.
    /// </summary>
    public float[] Weaponoffset
    {
        get { return weaponoffset; }
        set { weaponoffset = value; }
    }

    public string Weaponprefab
    {
        get { return weaponprefab; }
        set { weaponprefab = value; }
    }

    public long Attackdamage
    {
        get { return attackdamage; }
        set { attackdamage = value; }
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

    public float Attackinterval
    {
        get { return attackinterval; }
        set { attackinterval = value; }
    }

    public string Envprefab
    {
        get { return envprefab; }
        set { envprefab = value; }
    }

    public int[] Puzzleidarray
    {
        get { return puzzleidarray; }
        set { puzzleidarray = value; }
    }

    public int Nextstageid
    {
        get { return nextstageid; }
        set { nextstageid = value; }
    }

    public string Stagetype
    {
        get { return stagetype; }
        set { stagetype = value; }
    }

    public long Rewardexp
    {
        get { return rewardexp; }
        set { rewardexp = value; }
    }

    public long Rewardgold
    {
        get { return rewardgold; }
        set { rewardgold = value; }
    }

    public bool Playable
    {
        get { return playable; }
        set { playable = value; }
    }

    public long Requiredlevel
    {
        get { return requiredlevel; }
        set { requiredlevel = value; }
    }

    public int Title
    {
        get { return title; }
        set { title = value; }
    }

    public int Dialoguestart
    {
        get { return dialoguestart; }
        set { dialoguestart = value; }
    }

    public int Dialoguefinish
    {
        get { return dialoguefinish; }
        set { dialoguefinish = value; }
    }
}

#endregion
