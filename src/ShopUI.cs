/*
 * Lists every shop row as a ShopItemElement under itemContent and rebuilds the whole list whenever
 * an OnUpdateUserData event arrives while the panel is active. Open hides world input, shows the
 * panel and builds the list, and close restores world input.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopUI : MonoBehaviour
{
    [Header("UIs")]
    public Button closeButton;
    public Text titleText;
    public RectTransform itemContent;

    void OnEnable()
    {
        closeButton.onClick.AddListener(OnClose);
        // Subscribed only while enabled, so a hidden shop does not rebuild.
        NormalSingleton<GameEventManager>.Instance.AddListener<CommandGameEvent>(OnGameEvent);
    }

    void OnDisable()
    {
        closeButton.onClick.RemoveAllListeners();
        // Skips unsubscribing when the manager instance is null.
        if (NormalSingleton<GameEventManager>.Instance != null)
        {
            NormalSingleton<GameEventManager>.Instance.RemoveListener<CommandGameEvent>(OnGameEvent);
        }
    }

    public void Open()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Open);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnHideWorldControl", -1, ""));

        gameObject.SetActive(true);
        titleText.text = ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SHOP_UI_TITLE);

        UpdateData();
    }

    private void UpdateData()
    {
        // Old rows are cleared first so a rebuild never duplicates items.
        Utility.DestroyChild(itemContent);
        GameObject itemElement = Resources.Load<GameObject>("Prefabs/ShopItemElement");

        List<ShopTableData> dataList = NormalSingleton<ResourceManager>.Instance.GetShopAllData();
        // Rows appear in the order GetShopAllData returns them, one element per row.
        foreach (var data in dataList)
        {
            GameObject elementGo = Instantiate(itemElement, itemContent);
            ShopItemElement element = elementGo.GetComponent<ShopItemElement>();
            element.SetData(data.Shopid);
        }
    }

    private void OnClose()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnShowWorldControl", -1, ""));
        gameObject.SetActive(false);
    }

    private void OnGameEvent(CommandGameEvent gameEvent)
    {
        if (gameEvent.command.Equals("OnUpdateUserData"))
        {
            UpdateData();
        }
    }

}
