using UnityEngine;

/// <summary>
/// The world table asset, read from Resources/DataTable/WorldTable; ResourceManager copies its rows.
/// </summary>
public class WorldTable : ScriptableObject
{
    public WorldTableData[] dataArray;
}
