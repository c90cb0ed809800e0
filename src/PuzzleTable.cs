using UnityEngine;

/// <summary>
/// The puzzle table asset, read from Resources/DataTable/PuzzleTable; ResourceManager copies its rows.
/// </summary>
public class PuzzleTable : ScriptableObject
{
    public PuzzleTableData[] dataArray;
}
