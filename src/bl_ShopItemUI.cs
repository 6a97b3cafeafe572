/*
 * One entry in the shop list. SetInfo caches the item, its index and the shop, then shows the
 * icon, price and lock overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class bl_ShopItemUI : MonoBehaviour {

    [SerializeField]
    private Image IconImage;
    [SerializeField]
    private Text PriceText;
    [SerializeField]
    private Button SelectButton;
    [SerializeField]
    private GameObject LockUI;

    private bl_Shop.ShopItem cacheInfo;
    private bl_Shop m_Shop;
    private int ID;

    public void SetInfo( bl_Shop.ShopItem info, int id, bl_Shop shop)
    {
        cacheInfo = info;
        ID = id;
        m_Shop = shop;

        IconImage.sprite = info.Icon;
        PriceText.text = string.Format("{0}",info.GemPrice);
        LockUI.SetActive(!info.isPurchase);
    }

    /// <summary>
    /// A purchased item is applied as the player's camo. An unpurchased one is bought when the gem
    /// count covers its price, and otherwise the cannot-purchase UI is shown.
    /// </summary>
    public void Select()
    {
        if(cacheInfo.isPurchase)
        {
            m_Shop.ChangePlayerCamo(ID);
            m_Shop.DeseledAllItems();
            isSelectable = false;
        }
        else if (m_Shop.GetGems >= cacheInfo.GemPrice)
        {
            m_Shop.SetPurchase(ID);
            // Updates the cached copy, so the next click on this entry selects it instead of
            // buying it again.
            cacheInfo.isPurchase = true;
            LockUI.SetActive(false);
        }
        else
        {
            m_Shop.ShowCanPurchaseUI(true);
        }
    }

    public bool isSelectable { set { SelectButton.interactable = value; } }
}
