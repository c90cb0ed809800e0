/*
 * Renders one shop row and runs its buy and equip flows. SetData stores the id in shopId and fills
 * the image, name, price, ability and level text, showing the equip button once the item is owned
 * and the buy button otherwise. OnBuy checks ownership, gold and level in that order before asking
 * UserManager to buy; success broadcasts OnUpdateUserData and opens a message box whose callback
 * offers to equip. OnEquip checks that the row exists, is owned and is not already worn, then sets
 * the costume and broadcasts OnUpdateUserData and OnUpdateCostume.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopItemElement : MonoBehaviour
{
    [Header("UIs")]
    public Image shopItemImage;
    public Text shopItemName;
    public GameObject abilityGo;
    public Text abilityText;
    public Button buyButton;
    public Text buyButtonText;
    public Button equipButton;
    public Text equipButtonText;
    public Text requiredLevelText;

    /// <summary>
    /// Set by SetData and read by both handlers, which act on whatever id was set last.
    /// </summary>
    private int shopId;

    void OnEnable()
    {
        buyButton.onClick.AddListener(OnBuy);
        equipButton.onClick.AddListener(OnEquip);
    }

    void OnDisable()
    {
        buyButton.onClick.RemoveAllListeners();
        equipButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Must run before any click reaches the handlers, since shopId otherwise stays at its default
    /// of 0.
    /// </summary>
    public void SetData(int shopId)
    {
        this.shopId = shopId;

        ShopTableData shopData = NormalSingleton<ResourceManager>.Instance.GetShopData(shopId);
        shopItemImage.sprite = Resources.Load<Sprite>(shopData.Image);
        shopItemName.text = shopData.Title();
        buyButtonText.text = shopData.Price.ToString();
        // The ability is shown with a plus sign, so 5 becomes "+ 5".
        abilityText.text = string.Format("+ {0}", shopData.Ability.ToString());
        equipButtonText.text = ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SHOP_UI_BUTTON_EQUIP);
        // The localized level string is used as a format string, with the required level as its
        // first argument.
        requiredLevelText.text = string.Format(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.SHOP_UI_MESSAGE_LEVEL), shopData.Requiredlevel);

        // Exactly one of the two buttons is active: owned rows offer equip, and all others offer
        // buy.
        if (NormalSingleton<UserManager>.Instance.IsBoughtShopItem(shopId))
        {
            buyButton.gameObject.SetActive(false);
            equipButton.gameObject.SetActive(true);
        }
        else
        {
            buyButton.gameObject.SetActive(true);
            equipButton.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Runs OnEquip only when the user confirms the equip question.
    /// </summary>
    private void OnConfirmChange(bool result)
    {
        if (result)
        {
            OnEquip();
        }
    }

    /// <summary>
    /// Ignores result and always asks whether to equip the item just bought.
    /// </summary>
    private void OnBoughtItem(bool result)
    {
        // 장착할 것인지 물어봐야함
        GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.ASK_CHANGE_EQUIP), false, OnConfirmChange);
    }

    private void OnBuy()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);

        if (NormalSingleton<UserManager>.Instance.IsBoughtShopItem(shopId))
        {
            // 이미 구매한 상품입니다.
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_ALREADY_BOUGHT), true);
            return;
        }

        ShopTableData shopData = NormalSingleton<ResourceManager>.Instance.GetShopData(shopId);
        // Gold is checked before level, so an item short on both reports lack of gold; for
        // example, a price of 500 with 300 gold stops here.
        if (NormalSingleton<UserManager>.Instance.GetGold() < shopData.Price)
        {
            // 골드가 부족합니다.
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_LACKOFGOLD), true);
            return;
        }

        if (NormalSingleton<UserManager>.Instance.GetLevel() < shopData.Requiredlevel)
        {
            // 레벨이 부족합니다.
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_LACKOFLEVEL), true);
            return;
        }

        // If BuyShopItem returns false, no message is shown.
        if (NormalSingleton<UserManager>.Instance.BuyShopItem(shopId))
        {
            // ShopUI rebuilds all rows on this event, which redraws the bought row with its equip
            // button.
            NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnUpdateUserData", shopId, ""));
            // 구매완료
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), string.Format(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_PURCHASE_COMPLETED), shopData.Title()), true, OnBoughtItem);
        }
    }

    private void OnEquip()
    {
        NormalSingleton<SoundManager>.Instance.Play(AudioClipKey.Click);
        ShopTableData shopData = NormalSingleton<ResourceManager>.Instance.GetShopData(shopId);
        if (shopData == null)
        {
            // 상품을 찾을 수 없습니다.
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_NO_ITEM), true);
            return;
        }

        if (NormalSingleton<UserManager>.Instance.IsBoughtShopItem(shopId) == false)
        {
            // 구매하지 않은 물건
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_NOT_BOUGHT), true);
            return;
        }

        // Equipped state is judged by comparing the player prefab to this row's prefab, not by the
        // shop id.
        if (NormalSingleton<UserManager>.Instance.GetPlayerPrefab() == shopData.Prefab)
        {
            // 이미 장착한 물건
            GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_ALREADY_EQUIPED), true);
            return;
        }

        // The costume is saved before the two broadcasts so that listeners read the new choice.
        NormalSingleton<UserManager>.Instance.SetCostume(shopId);
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnUpdateUserData", shopId, ""));
        NormalSingleton<GameEventManager>.Instance.TriggerEvent(new CommandGameEvent("OnUpdateCostume", shopId, ""));
        GameUtility.OpenMessageBox(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_TITLE), string.Format(ResourceManager.GetString(ResourceManager.RESOURCE_STRING_VALUE.MESSAGE_BOX_EQUIPED), shopData.Title()), true);
    }
}
