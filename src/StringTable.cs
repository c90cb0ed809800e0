using UnityEngine;

/// <summary>
/// The string table asset, read from Resources/DataTable/StringTable; ResourceManager copies its rows.
/// </summary>
public class StringTable : ScriptableObject
{
    public StringTableData[] dataArray;
}
