using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// Shop manager.
/// </summary>
public class bl_Shop : MonoBehaviour {

    /// <summary>
    /// Class to wrap the shop items.
    /// </summary>
    [System.Serializable]
    public class ShopItem
    {
        public int GemPrice;
        public Sprite Icon;
        public Material Material;
        public bool isPurchase;
    }

    /// <summary>
    /// list of shop items.
    /// </summary>
    [Header("Shop")]
    public List<ShopItem> m_ShopItems = new List<ShopItem>();
    [Range(1, 10)][SerializeField] int GemsPerPickUp = 1;

    [Header("References")]
    [SerializeField] private AudioClip PurchaseSound;
    [SerializeField] private AudioClip SelectSound;
    [SerializeField] private Text GemsCountText;
    [SerializeField] private GameObject ItemUIPrefab;
    [SerializeField] private Transform ListPanel;
    [SerializeField] private GameObject FloatingTextPrefab;
    [SerializeField] private Transform FloatingTextPanel;
    [SerializeField] private Renderer PlayerRender;
    [SerializeField] private GameObject CantPurchaseUI;

    int CurrentGems;
    const string ShopKey = "nornerio.zigzag.shop";
    const string GemKey = "nornerio.zigzag.gems";
    const string CurrentCamoKey = "nornerio.zigzag.camo";
    List<int> cachePurchase = new List<int>();
    List<bl_ShopItemUI> cacheShopItemsUI = new List<bl_ShopItemUI>();
    int CurrentFloatingText = 0;
    List<bl_FloatingText> FloatingTextPool = new List<bl_FloatingText>();

    /// <summary>
    /// Get the information of the player purchases and gems
    /// </summary>
    void Start()
    {
        // LoadInfo runs first so isPurchase flags are set before the item UIs receive their
        // ShopItem.
        LoadInfo();
        InstanceItemsUI();
        InstanceTextPooling();
    }

    void InstanceItemsUI()
    {
        GameObject go = null;
        for (int i = 0; i < m_ShopItems.Count; i++)
        {
            go = Instantiate(ItemUIPrefab);
            go.GetComponent<bl_ShopItemUI>().SetInfo(m_ShopItems[i], i, this);
            cacheShopItemsUI.Add(go.GetComponent<bl_ShopItemUI>());
            go.transform.SetParent(ListPanel, false);
        }
    }

    void InstanceTextPooling()
    {
        // This pool size must match the modulo in SetText.
        for (int i = 0; i < 10; i++) //the amount of pool is 10
        {
            GameObject go = Instantiate(FloatingTextPrefab);
            go.transform.SetParent(FloatingTextPanel , false);
            FloatingTextPool.Add(go.GetComponent<bl_FloatingText>());
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Add point to the gem count
    /// </summary>
    public void SetGem(Transform t)
    {
        CurrentGems += GemsPerPickUp;
        GemsCountText.text = string.Format("x{0}", CurrentGems);
        SetText(t,GemsPerPickUp);
        // Saved on every pickup, not at game over.
        PlayerPrefs.SetInt(GemKey, CurrentGems);
    }

    /// <summary>
    /// Called when an item is purchased.
    /// </summary>
    /// <param name="ItemId"></param>
    public void SetPurchase(int ItemId)
    {
        // Duplicate ids are ignored, so an item is charged only once.
        if (!cachePurchase.Contains(ItemId))
        {
            cachePurchase.Add(ItemId);
            //save the purchase with en extra string using "|" as splitter for each item id
            string purchase = string.Join("|", cachePurchase.ConvertAll<string>(delegate (int i) { return i.ToString(); }).ToArray());
            // Stored as ids joined by '|', e.g. "0|3|5", which LoadInfo parses back.
            PlayerPrefs.SetString(ShopKey, purchase);
            //extract gems for cost of item 
            CurrentGems -= m_ShopItems[ItemId].GemPrice;
            PlayerPrefs.SetInt(GemKey, CurrentGems);
            GemsCountText.text = string.Format("x{0}", CurrentGems);
            //play purcshase sound
            bl_SoundManager.Play(PurchaseSound, transform.position);
        }
    }

    /// <summary>
    /// Set the points text pooling system.
    /// </summary>
    /// <param name="t">transform position where start the movement UP</param>
    /// <param name="points">How much player receive</param>
    public void SetText(Transform t , int points)
    {
        FloatingTextPool[CurrentFloatingText].gameObject.SetActive(true);//get the next pool
        bl_FloatingText.Info Info = new bl_FloatingText.Info();
        Info.FloatDirection = -Vector3.forward;
        Info.Delay = 1f;
        Info.InitPosition = t.position;
        Info.Speed = 40f;
        Info.Text = string.Format("+{0}", points);
        FloatingTextPool[CurrentFloatingText].Instance(Info);
        // Round-robin over 10 entries: the 11th pickup reuses the first text even if it is still
        // showing.
        CurrentFloatingText = (CurrentFloatingText + 1) % 10;
    }

    public void ShowCanPurchaseUI(bool b)
    {
        if (CantPurchaseUI == null) return;

        CantPurchaseUI.SetActive(b);
    }

    /// <summary>
    /// Called when an item is select.
    /// Change the player camouflage.
    /// </summary>
    /// <param name="id"></param>
    public void ChangePlayerCamo(int id)
    {
        // The id indexes m_ShopItems directly, so it must be within range.
        PlayerRender.material = m_ShopItems[id].Material;
        PlayerPrefs.SetInt(CurrentCamoKey, id);
        bl_SoundManager.Play(SelectSound, transform.position);
    }

    /// <summary>
    /// Deseled the others Items
    /// </summary>
    public void DeseledAllItems()
    {
        for (int i = 0; i < cacheShopItemsUI.Count; i++)
        {
            cacheShopItemsUI[i].isSelectable = true;
        }
    }

    /// <summary>
    /// Load information from Prefs.
    /// </summary>
    void LoadInfo()
    {
        //Get gems
        CurrentGems = PlayerPrefs.GetInt(GemKey, 0);
        GemsCountText.text = string.Format("x{0}", CurrentGems);
        //Current player camouflage
        int currentCamo = PlayerPrefs.GetInt(CurrentCamoKey, 0);
        // Camo 0 is used when nothing is saved; this also plays SelectSound at startup.
        ChangePlayerCamo(currentCamo);
        //Get Purhases
        string Purchases = PlayerPrefs.GetString(ShopKey, string.Empty);
        if (string.IsNullOrEmpty(Purchases)) { return; }
        string[] split = Purchases.Split("|"[0]);
        foreach(string s in split)
        {
            if (!string.IsNullOrEmpty(s))
            {
                // int.Parse throws on a malformed saved entry.
                int id = int.Parse(s);
                // Saved ids are list indices, so reordering or removing shop items changes which
                // ones load as purchased.
                m_ShopItems[id].isPurchase = true;
                cachePurchase.Add(id);
            }
        }
    }

    public int GetGems
    {
        get
        {
            return CurrentGems;
        }
    }

    [ContextMenu("Reset Purchases")]
    void ResetPurchases()
    {
        // Only the saved list is deleted. Gems, camo and the in-memory purchase flags are
        // untouched until the next load.
        PlayerPrefs.DeleteKey(ShopKey);
    }
}
