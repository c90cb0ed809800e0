using UnityEngine;

/// <summary>
/// The shop table asset, read from Resources/DataTable/ShopTable; ResourceManager copies its rows.
/// </summary>
public class ShopTable : ScriptableObject
{
    public ShopTableData[] dataArray;
}
