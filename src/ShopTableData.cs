/*
 * Holds one shop entry, linking an id and a title number to prefab and image names, an ability
 * value, a price and a required level. Each field is Unity-serialized behind a property that reads
 * and writes it directly, with no checks on price or level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

#region Life

[System.Serializable]
public class ShopTableData
{
    [SerializeField]
    private int shopid;
    [SerializeField]
    private int title;
    [SerializeField]
    private string prefab;
    [SerializeField]
    private string image;
    [SerializeField]
    private long ability;
    [SerializeField]
    private long price;
    [SerializeField]
    private long requiredlevel;

    public int Shopid
    {
        get { return shopid; }
        set { shopid = value; }
    }

    public int Title
    {
        get { return title; }
        set { title = value; }
    }

    public string Prefab
    {
        get { return prefab; }
        set { prefab = value; }
    }

    public string Image
    {
        get { return image; }
        set { image = value; }
    }

    public long Ability
    {
        get { return ability; }
        set { ability = value; }
    }

    public long Price
    {
        get { return price; }
        set { price = value; }
    }

    public long Requiredlevel
    {
        get { return requiredlevel; }
        set { requiredlevel = value; }
    }
}

#endregion
