using UnityEngine;

/// <summary>
/// The stage table asset, read from Resources/DataTable/StageTable; ResourceManager copies its rows.
/// </summary>
public class StageTable : ScriptableObject
{
    public StageTableData[] dataArray;
}
