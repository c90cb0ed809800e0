using UnityEngine;

/// <summary>
/// The audio table asset, read from Resources/DataTable/AudioTable; ResourceManager copies its rows.
/// </summary>
public class AudioTable : ScriptableObject
{
    public AudioTableData[] dataArray;
}
