/*
 * Inventory slot graphic that shows an item's icon, rarity badge, broken marker and a count label
 * that can carry both the stack size and a price. SetItem drives the display and reads the
 * configuration flags (IsFromWanderingMerchant, ShowCostPotentially, AlwaysShowAmount), so they
 * must be set before it is called. Hovering creates a description tooltip placed beside the slot
 * and kept on screen, then calls the optional MouseEnter callback. Leaving destroys the tooltip
 * and calls MouseExit.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class InvItemGraphic : GridListItem, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Signature of the hover callbacks, which receive the slot's item; that item may be null for
    /// an empty slot.
    /// </summary>
    public delegate void CallbackWithItemFunc(Item item);
    private ItemDescriptionCondensedHover Tooltip;
    public CallbackWithItemFunc MouseEnter;
    public CallbackWithItemFunc MouseExit;
    public GameObject TooltipPrefab;
    public GameObject RecommendIcon;
    [SerializeField] private GameObject RarityCommon;
    [SerializeField] private GameObject RarityRare;
    [SerializeField] private GameObject RarityEpic;
    [SerializeField] private GameObject RarityLegendary;
    [SerializeField] private GameObject RarityMasterwork;
    [SerializeField] private Image CostShadow;
    [SerializeField] private Image Icon;
    [SerializeField] private TextMeshProUGUI Count;
    [SerializeField] public GameObject BrokenIcon;
    public bool IsFromWanderingMerchant;
    public bool ShowCostPotentially = true;
    public bool AlwaysShowAmount;
    public bool IsOnMerchantScreen;
    public PlayerBaseClass Character;
    
    public void HideCost()
    {
        ShowCostPotentially = false;
    }
    
    public Item item { get; protected set; }


    public override void Awake()
    {
        base.Awake();
        // Only a slot that is still empty at Awake is cleared, while BrokenIcon is hidden either
        // way.
        if (item == null)
        {
            Icon.gameObject.SetActive(false);
            Count.gameObject.SetActive(false);
            Count.SetText("");
            if (RecommendIcon != null)
            {
                RecommendIcon.SetActive(false);
            }

            if (CostShadow != null)
            {
                CostShadow.gameObject.SetActive(false);
            }
        }
        BrokenIcon.SetActive(false);
    }

    public void SetAsEnabledState(bool e)
    {
        // A null material restores the default UI material, and false swaps in the grayscale one.
        Icon.material = e ? null : GlobalPrefabs.Instance.GrayscaleUiMaterial;
    }

    public void SetRecommended()
    {
        if(RecommendIcon != null)
            RecommendIcon.SetActive(true);
    }

    public void SetAsInactive()
    {
        Icon.color = new Color(1f,1f,1f,0.35f);
    }
    public void SetAsActive()
    {
        Icon.color = new Color(1f,1f,1f,1f);
    }

    /// <summary>
    /// Strips the slot down to its icon by turning off the highlight background image and the child
    /// named "Frame".
    /// </summary>
    public void SetMinimalMode()
    {
        HighlightBG.GetComponent<Image>().enabled = false;
        transform.Find("Frame").gameObject.SetActive(false);
    }
    public virtual void SetItem(Item it)
    {
        item = it;
        // Every SetItem resets the cursor to the hand shape.
        TioInputManager.Instance.SetCursor(CursorType.HAND);
        // All five rarity badges are reset before any item is shown, and a null RarityCommon skips
        // badge handling altogether.
        if (RarityCommon != null)
        {
            RarityCommon.SetActive(false);
            RarityRare.SetActive(false);
            RarityEpic.SetActive(false);
            RarityLegendary.SetActive(false);
            RarityMasterwork.SetActive(false);

        }

        if (it == null)
        {
            Icon.gameObject.SetActive(false);
            Count.gameObject.SetActive(false);
            BrokenIcon.SetActive(false);
            return;
        }

        Icon.gameObject.SetActive(true);
        Icon.overrideSprite = it.itemIcon.Art;
        BrokenIcon.SetActive(false);

        if (it is Equipment)
        {
            var eq = it as Equipment;
            // Equipment at zero durability or less gets the broken marker. Only inside a dungeon
            // is the marker tinted, made raycast-targetable and given a tooltip, and the tooltip
            // component is added once and then reused.
            if (eq.Durability.CurrentDurability <= 0f)
            {
                BrokenIcon.SetActive(true);
                if (GameSceneManager.Instance.CurrentWorldState == WorldState.DUNGEON)
                {
                    Image brokenImage = BrokenIcon.GetComponent<Image>();
                    brokenImage.color = new Color(0.83f, 0.83f, 0.83f);
                    brokenImage.raycastTarget = true;
                    UiElementWithTooltip brokenTooltip;
                    if (!BrokenIcon.TryGetComponent(out brokenTooltip))
                    {
                        brokenTooltip = BrokenIcon.AddComponent<UiElementWithTooltip>();
                    }
                    brokenTooltip.SetTooltip("This piece of gear is about to break and will need to be repaired following your current expedition.");
                }
            }
            else
            {
                BrokenIcon.SetActive(false);
            }
        }
        if (RarityCommon != null)
        {
            switch (it.rarity)
            {
                case RarityTier.Common:
                    RarityCommon.SetActive(true);
                    break;
                case RarityTier.Rare:
                    RarityRare.SetActive(true);
                    break;
                case RarityTier.Epic:
                    RarityEpic.SetActive(true);
                    break;
                case RarityTier.Legendary:
                    RarityLegendary.SetActive(true);
                    break;
                case RarityTier.Masterwork:
                    RarityMasterwork.SetActive(true);
                    break;
            }
        }
        int num = 0;
        if (Count != null)
        {
            // A price is shown only for items the guild does not hold (no match for
            // generatedUniqueId), and only when the cost is positive.
            if (ShowCostPotentially && GuildManager.Instance.GetItemByID(it.generatedUniqueId) == null)
            {
                num = it.GetCost(false, true);
                if (num > 0)
                {
                    if (IsFromWanderingMerchant)
                    {
                        // Merchant stock uses the same discounted rounding as
                        // WanderingMerchantScreen, so the label matches the total that screen
                        // computes.
                        num = Utility.RoundToInt((float)num * GuildManager.Instance.Upgrades.GetMerchantProvisionDiscount());
                    }
                    Count.gameObject.SetActive(true);
                    Count.SetText($"{num}{Utility.CoinSmallAbbrev}");
                    if (CostShadow != null)
                    {
                        CostShadow.gameObject.SetActive(true);
                    }
                }
                else
                {
                    Count.gameObject.SetActive(false);
                }
            }
            else
            {
                Count.gameObject.SetActive(false);
            }
        }

        // A stack merges count and price: 3 items priced 12 show "x3" above "12" plus the coin
        // abbreviation. With AlwaysShowAmount the count appears alone, even for a single item.
        if (it.itenCount > 1 || AlwaysShowAmount)
        {
            string text = "x" + it.itenCount.ToString();
            if (Count.gameObject.activeSelf && !AlwaysShowAmount)
                text = $"{text}\n{num}{Utility.CoinSmallAbbrev}";
            Count.SetText(text);
            Count.gameObject.SetActive(true);
        }
    }

    public void OnDisable()
    {
        if (Tooltip != null)
        {
            Destroy(Tooltip.gameObject);
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        if (item != null && TooltipPrefab != null)
        {
            Tooltip = Instantiate(TooltipPrefab, new Vector3(0f,0f), Quaternion.identity).GetComponent<ItemDescriptionCondensedHover>();
            // Unowned items shown with a price get a tooltip without the sell price.
            if (GuildManager.Instance.GetItemByID(item.generatedUniqueId) == null && ShowCostPotentially)
            {
                Tooltip.ShowingSellPrice = false;
            }
            Tooltip.SetItem(item, Character, RecommendIcon != null && RecommendIcon.activeInHierarchy, IsOnMerchantScreen);
            Tooltip.transform.SetParent(GameObject.Find("Canvas").transform, false);
            RectTransform rt = Tooltip.GetComponent<RectTransform>();
            float fullHeightBuffer = (((Transform)Tooltip.transform.GetChild(0)).transform as RectTransform).sizeDelta.y;
            
            // The tooltip starts at the slot's world position. It then shifts right by the slot
            // width plus 15 when the slot is in the left half of the screen, or left by 380
            // otherwise.
            rt.transform.position = RT.position;
            
            if (rt.transform.position.x <= Utility.ScreenWidth * 0.5f)
                rt.anchoredPosition += new Vector2(RT.sizeDelta.x + 15f, 0f);
            else
                rt.anchoredPosition -= new Vector2(380f, 0f);

            // The height of the tooltip's first child serves as the bottom margin. With
            // ScreenHeight 1080, y -900 and height 300, the bottom at -1200 falls below -1080, so
            // y is raised to -780.
            if (rt.anchoredPosition.y - fullHeightBuffer <= -Utility.ScreenHeight)
            {
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -Utility.ScreenHeight + fullHeightBuffer);
            }
        }
        
        // MouseEnter runs even for an empty slot, with a null item, and WanderingMerchantScreen
        // uses it to change the cursor.
        if (MouseEnter != null)
        {
            MouseEnter(item);
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        if (Tooltip != null)
        {
            Destroy(Tooltip.gameObject);
        }

        if (MouseExit != null)
        {
            MouseExit(item);
        }
    }
}
