using UnityEngine;

/// <summary>
/// The level table asset, read from Resources/DataTable/LevelTable; ResourceManager copies its rows.
/// </summary>
public class LevelTable : ScriptableObject
{
    public LevelTableData[] dataArray;
}
