/*
 * Runs the shop menu: a carousel of four shop types whose items are bound to fixed ItemUI slots,
 * with a menu skin chosen from the shop type, no-ads mode and item cooldowns. Push and Change
 * first check that purchases are initialised and otherwise show an unavailable bubble instead.
 * OnEnter picks the shop type from the passed data, the remembered carousel index or the previous
 * type, then SetShopType fills every slot, the sale badge, the restore and offer buttons and the
 * skin. Update refreshes every slot each frame and re-skins only when the combined cooldown state
 * changes. Button handlers start coroutines that play a named menu animation first and act only
 * after it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopMenuUI : BaseMenuUI
{
    public override MenuType Type => MenuType.Shop;
    
    [SerializeField] private ItemUI[] _items;
    [SerializeField] private Button _restoreButton;
    [SerializeField] private Button _offerButton;
    [SerializeField] private Text _saleTxt;

    /// <summary>
    /// Position of the current shop in _shopCarousel; OnEnter and the arrow coroutines keep it in
    /// step with _shopType.
    /// </summary>
    private int _carouselIndex = 0;
    private Coroutine _coroutine;
    private ShopTypeData _shopTypeData;
    /// <summary>
    /// Last combined cooldown flags applied to the skin; Update compares against them so
    /// SetMenuSkin is called only when they change.
    /// </summary>
    private bool _hasCooldown;
    private bool _bigCooldown;
    private ShopType _shopType;
    /// <summary>
    /// The order here is the order the left and right arrows step through, wrapping at both ends.
    /// </summary>
    private readonly ShopType[] _shopCarousel = new ShopType[]
    {
        ShopType.UndoShop, 
        ShopType.UpgrdeShop, 
        ShopType.ClearShop, 
        ShopType.HummerShop
    };

    public static void Push(ShopType? shopType = null)
    {
        if(!CheckShopAvailable()) return;

        // The shop type is passed as menu data only when given; without it OnEnter falls back to
        // the remembered carousel index.
        if (shopType != null) MenuManagerUI.Instance.PushMenu(MenuType.Shop, shopType);
        else MenuManagerUI.Instance.PushMenu(MenuType.Shop);
    }

    public static void Change(ShopType? shopType = null)
    {
        if(!CheckShopAvailable()) return;

        if (shopType != null) MenuManagerUI.Instance.PushMenu(MenuType.Shop, shopType);
        else MenuManagerUI.Instance.PushMenu(MenuType.Shop);
    }

    /// <summary>
    /// When the purchasing service has not initialised, a bubble with the unavailable text is shown
    /// and false stops the menu from opening.
    /// </summary>
    private static bool CheckShopAvailable()
    {
        if (MonoSingleton<GameApp>.Instance.Purchases.IsInitialzed == false)
        {
            BubbleHintUI.Show("", "text_purchase_unavailable", "text_tapcontinue", BubbleType.Default, true);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Each public handler below only starts a coroutine, so the restore, left and right actions
    /// run after their animation finishes.
    /// </summary>
    public void RestorePurchases()
    {
        StartCoroutine(AnimRestoreCoroutine());
    }

    public void PressLeft()
    {
        StartCoroutine(AnimLeftCoroutine());
    }

    public void PressRight()
    {
        StartCoroutine(AnimRightCoroutine());
    }

    protected override IEnumerator OnEnter(StackOperation operation, BaseMenuUI fromMenu, params object[] data)
    {
        // On Pop the previous _shopType is kept, so returning from another menu shows the same
        // shop; otherwise data[0], when present, must be a ShopType, and with no data the carousel
        // index left from the last visit chooses the type.
        if (operation != StackOperation.Pop)
        {
            if (data.Length > 0)
            {
                _shopType = (ShopType)data[0];
                _carouselIndex = Array.IndexOf(_shopCarousel, _shopType);
            }
            else _shopType = _shopCarousel[_carouselIndex];
        } 
        
        SetShopType(_shopType);

        yield return AnimOpenCoroutine();
    }

    protected override IEnumerator OnExit(StackOperation operation, BaseMenuUI toMenu)
    {
        // Leaving for the purchase menu skips the close animation, and it is also skipped when the
        // animator is already disabled.
        if (toMenu == null || toMenu.Type != MenuType.Purchase)
            if (Anim.enabled)
                yield return AnimCloseCoroutine();
    }

    private void SetShopType(ShopType type)
    {
        // Rebinds every slot to the chosen shop's data; it runs on enter and after each carousel
        // step, so each ItemUI is initialised many times.
        _shopTypeData = GameSettings.Instance.ShopData.GetShop(type);

        var purchasedItems = GetNonConsumablePurchased();
        
        int index = 0; 
        foreach (var itemData in _shopTypeData.Items)
        {
            // The loop variable is declared outside the loop, so each click handler needs its own
            // copy; without it every handler would see the final count and index past the last
            // used slot.
            int idx = index;
            var product = MonoSingleton<GameApp>.Instance.Purchases.GetProduct(itemData.Id);
            var purchased = purchasedItems.Contains(itemData.Id);
            UnityEngine.Events.UnityAction action = () => StartCoroutine(AnimBuyCoroutine(_items[idx]));
            // _items must have at least as many slots as the shop has items.
            _items[index].Init(itemData, product, purchased, action);
            _items[index].Refresh();
            index++;
        }

        // The sale badge reads items 1 and 2, so every shop's data needs at least three items.
        RefreshSaleBage();

        // These flags are taken before the last slot may be emptied below; Update recomputes them
        // on the next frame.
        _hasCooldown = _items.Any(i => i.HasCoolDown);
        _bigCooldown = _items.Any(i => i.BigCooldown);

        switch (type)
        {
            case ShopType.UndoShop:
            case ShopType.ClearShop:
                // Restore is shown unless NoAdsMode(true) holds, and on Android it is always shown
                // for these two shop types.
                _restoreButton.gameObject.SetActive(!MonoSingleton<GameApp>.Instance.NoAdsMode(true) || Application.platform == RuntimePlatform.Android);
                _offerButton.gameObject.SetActive(false);
                break;
            case ShopType.UpgrdeShop:
            case ShopType.HummerShop:
                // Runs after the Init loop, so for these two shop types it overrides whatever the
                // last slot was bound to and clears its data.
                _items.Last().InitEmpty();
                _restoreButton.gameObject.SetActive(false);
                _offerButton.gameObject.SetActive(true);
                break;
        }
        
        SetSkin(_hasCooldown, _bigCooldown);
    }

    /// <summary>
    /// Compares the price per unit of the first resource reward of items 1 and 2 and shows the
    /// relative difference as a percentage.
    /// </summary>
    private void RefreshSaleBage()
    {
        var shopData1 =  _shopTypeData.Items.ElementAt(1);
        var product1 = MonoSingleton<GameApp>.Instance.Purchases.GetProduct(shopData1.Id); 
        var reward1 = shopData1.Reward.DecompositeRewards<ResourceReward>().FirstOrDefault();
        var shopData2 =  _shopTypeData.Items.ElementAt(2);
        var product2 = MonoSingleton<GameApp>.Instance.Purchases.GetProduct(shopData2.Id); 
        var reward2 = shopData2.Reward.DecompositeRewards<ResourceReward>().FirstOrDefault();

        float first = (float)product1.metadata.localizedPrice / reward1.Amount;
        float second = (float)product2.metadata.localizedPrice / reward2.Amount;
        
        // sale = 100 - 100 * second / first; for example with first = 0.10 and second = 0.08 per
        // unit, sale = 100 - 80 = 20 and the text is "-20%", and FloorToInt turns 19.6 into 19.
        float sale = 100f - (second / (first * 0.01f));
        _saleTxt.text = $"{(first >= second ? "-" : "+")}{Mathf.FloorToInt(sale)}%";
    }
    
    /// <summary>
    /// Collects the ids of non-consumable products whose resource rewards the user already holds,
    /// which Init then shows as purchased.
    /// </summary>
    private HashSet<ShopItemId> GetNonConsumablePurchased()
    {
        var result = new HashSet<ShopItemId>();
        
        foreach (var itemData in _shopTypeData.Items)
        {
            var product = MonoSingleton<GameApp>.Instance.Purchases.GetProduct(itemData.Id);
            // An item with no store product is never counted as purchased.
            if (product == null) continue;
            
            if (product.definition.type == ProductType.NonConsumable)
            {
                // Ownership is judged by user data: any resource reward of a type with a stored
                // amount above zero marks the item as purchased.
                if (itemData.Reward.DecompositeRewards<ResourceReward>(r =>
                        GameApp.Instance.UserData.Get(r.Type) > 0).Any())
                {
                    result.Add(itemData.Id);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Builds the skin name from a base per shop type plus suffixes; for example the upgrade shop
    /// in no-ads mode with a cooldown of over an hour gives "shop2_noads_cd_long".
    /// </summary>
    private void SetSkin(bool hasCooldown, bool bigCooldown)
    {
        string skin = "shop1";
        switch (_shopTypeData.ShopType)
        {
            case ShopType.UndoShop:
                skin = "shop1";
                break;
            case ShopType.UpgrdeShop:
                skin = "shop2";
                break;
            case ShopType.ClearShop:
                skin = "shop3";
                break;
            case ShopType.HummerShop:
                skin = "shop4";
                break;
            default:
                // Any shop type outside the four handled above throws, so a new type needs its own
                // skin case here.
                throw new ArgumentOutOfRangeException("ShopType", _shopTypeData.ShopType, null);
        }

        if (MonoSingleton<GameApp>.Instance.NoAdsMode(true))
            skin += "_noads";

        if (hasCooldown)
        {
            skin += "_cd";
            // The long suffix is only added together with "_cd", because a big cooldown implies a
            // cooldown.
            if (bigCooldown)
                skin += "_long";
        }

        SetMenuSkin(skin);
    }

    /// <summary>
    /// Runs every frame while the menu is active: each slot redraws its timer and price, and the
    /// skin follows the combined flags.
    /// </summary>
    private void Update()
    {
        bool hasCooldown = false;
        bool bigCooldown = false;
        
        foreach (var item in _items)
        {
            // The flags are OR-ed over all slots, so one slot in cooldown is enough to switch the
            // whole menu to a cooldown skin.
            hasCooldown |= item.HasCoolDown;
            bigCooldown |= item.BigCooldown;
            item.Refresh();
        }

        if (hasCooldown != _hasCooldown || bigCooldown != _bigCooldown)
        {
            _hasCooldown = hasCooldown;
            _bigCooldown = bigCooldown;
            
            SetSkin(_hasCooldown, _bigCooldown);
        }
    }

    private IEnumerator AnimOpenCoroutine()
    {
        // The animator is turned on before opening and turned off only after the close animation
        // ends, which OnExit checks before animating the close.
        Anim.enabled = true;

        yield return PlayAnimation("Shop_open");
    }
    
    private IEnumerator AnimCloseCoroutine()
    {
        yield return PlayAnimation("Shop_close");

        Anim.enabled = false;
    }

    /// <summary>
    /// Plays the slot's own press animation and only then starts its buy or reward flow, waiting
    /// for that flow to finish.
    /// </summary>
    private IEnumerator AnimBuyCoroutine(ItemUI item)
    {
        yield return PlayAnimation(item.PressAnimName);

        yield return item.Action();
    }

    private IEnumerator AnimRestoreCoroutine()
    {
        // Interaction is disabled before the animation so no other button can be pressed while
        // restore runs and the menu is popped.
        SetInteractibleUI(false);

        yield return PlayAnimation("Shop_restore");

        MonoSingleton<GameApp>.Instance.Purchases.RestorePurchases();
        MenuManagerUI.Instance.PopMenu();
    }

    private IEnumerator AnimLeftCoroutine()
    {
        yield return PlayAnimation("Shop_left");

        // Stepping left from index 0 wraps to the last entry, HummerShop; stepping right from the
        // last entry wraps to 0.
        if (_carouselIndex - 1 < 0) _carouselIndex = _shopCarousel.Length - 1;
        else _carouselIndex--;

        SetShopType(_shopCarousel[_carouselIndex]);
    }

    private IEnumerator AnimRightCoroutine()
    {
        yield return PlayAnimation("Shop_right");

        if (_carouselIndex + 1 >= _shopCarousel.Length) _carouselIndex = 0;
        else _carouselIndex++;

        SetShopType(_shopCarousel[_carouselIndex]);
    }

    /// <summary>
    /// One shop slot: Init binds an item, its store product and purchase state to the slot's
    /// widgets, and Refresh, called every frame, redraws the timer, price, buy button and skip-time
    /// button from the item's cooldown.
    /// </summary>
    [Serializable]
    public class ItemUI
    {
        public string PressAnimName => _pressAnimName;
        /// <summary>
        /// False after InitEmpty, because it clears _data.
        /// </summary>
        public bool HasCoolDown => _data != null && _data.Cooldown != null && _data.Cooldown.IsCharging;
        /// <summary>
        /// Uses the Hours component of the remaining time, so 1:05:00 counts as big and 0:59:59
        /// does not.
        /// </summary>
        public bool BigCooldown => HasCoolDown && _data.Cooldown.Remaining().Hours > 0;
        
        [SerializeField] private Text _description;
        [SerializeField] private Button _button;
        [SerializeField] private ButtonSpineUI _skipTimeButton;
        [SerializeField] private Text _price;
        [SerializeField] private Text _timer;
        [SpineAnimation(dataField = "_animation")] [SerializeField]
        private string _pressAnimName;

        private ShopItemData _data;
        private Product _product;
        private bool _purchased;
        /// <summary>
        /// The last click handler added, kept so a later Init can remove it before adding the next
        /// one.
        /// </summary>
        private UnityEngine.Events.UnityAction _click;

        public void InitEmpty()
        {
            // The text and skip-time widgets may be unassigned on some slots, hence the
            // null-conditional calls; the button itself must be assigned.
            _description?.gameObject.SetActive(false);
            _price?.gameObject.SetActive(false);
            _timer?.gameObject.SetActive(false);
            _skipTimeButton?.gameObject.SetActive(false);
            _button.enabled = false;
            _data = null;
        }
        
        public void Init(ShopItemData data, Product product, bool purchased, UnityEngine.Events.UnityAction click)
        {
            _data = data;
            _product = product;
            _purchased = purchased;

            _price.gameObject.SetActive(true);
            _description.gameObject.SetActive(true);

            if (_skipTimeButton != null)
            {
                // All listeners are removed first because Init runs again on every shop change, so
                // the handler is never added twice.
                _skipTimeButton.OnClick.RemoveAllListeners();
                _skipTimeButton.OnClick.AddListener(OnSkipTimePressed);
                
                if (_data != null && _data.SkipTimeReward != null)
                {
                    var reward = _data.SkipTimeReward.DecompositeRewards<ResourceReward>(r => r.IsTime).FirstOrDefault();
                    // The time reward amount is read as milliseconds and made positive; for
                    // example -1800000 gives "-00:30:00", and a missing time reward gives
                    // "-00:00:00".
                    var ts = TimeSpan.FromMilliseconds(Math.Abs(reward?.Amount ?? 0));
                    _skipTimeButton.Text.text = $"-{ts.Hours:00}:{ts.Minutes:00}:{ts.Seconds:00}";
                }
            }

            Localization.LocalizeText(_description, data.Title);    
            
            // A purchased item keeps no buy button and hides its price.
            if (_purchased)
            {
                _button.enabled = false;
                _price.gameObject.SetActive(false);
            }
            else
            {
                if (click != null)
                {
                    _button.enabled = true;
                    // Only the handler this slot added earlier is removed, so listeners set on the
                    // button elsewhere stay.
                    if(_click != null) _button.onClick.RemoveListener(_click);
                    _click = click;
                    _button.onClick.AddListener(_click);
                }
                else
                {
                    _button.enabled = false;
                }
            }
        }
        
        private void OnSkipTimePressed()
        {
            GameApp.Instance.Ads.ShowVideo(_data.SkipTimeReward);
        }

        /// <summary>
        /// Runs the slot's buy flow: store items wait for a purchase result, ad-reward items are
        /// awarded immediately.
        /// </summary>
        public IEnumerator Action()
        {
            if(!_data.IsAdsReward)
                yield return new BuyAndWait(_data.Id, (msg) =>
                {
                    if(msg.Event == PurchasesEventMessage.EventType.SuccessBuy)
                    {
                        PurchasedUI.Change(msg.RewardResult);
                        return true;
                    }
                    else if(msg.Event == PurchasesEventMessage.EventType.FailedBuy)
                    {
                        MenuManagerUI.Instance.PopMenu();
                        return true;
                    }

                    return false;
                });
            else
            {
                // The reward is granted and the cooldown restarted before the result is shown, so
                // Refresh sees the slot as charging from the next frame.
                RewardResult result = _data.Reward.Award();
                if (_data.Cooldown != null)
                {
                    _data.Cooldown.Discharge();
                }
                PurchasedUI.Change(result);
            }

            yield return null;
        }

        public void Refresh()
        {
            // An empty slot is left as InitEmpty set it.
            if (_data == null) return;
            
            if (_data.Cooldown != null && _data.Cooldown.IsCharging)
            {
                // In no-ads mode a charging cooldown is skipped automatically by applying the
                // skip-time reward repeatedly, without showing a video.
                if (_data.SkipTimeReward != null && 
                    MonoSingleton<GameApp>.Instance.NoAdsMode())
                {
                    if (_data.SkipTimeReward.Requirement.Check())
                    {
                        int counter = 0;
                        // Stops as soon as the requirement fails or the cooldown stops charging;
                        // the count of applied skips is logged.
                        while (_data.SkipTimeReward.Requirement.Check() && _data.Cooldown.IsCharging)
                        {
                            _data.SkipTimeReward.Award();
                            counter++;
                        }
                        
                        Debug.Log($"Auto skip [{_data.Id}] - {counter} times");
                    }
                }

                // While charging, the buy button and price are hidden, the timer is shown and the
                // skip-time button appears only while its requirement holds.
                var isAvailable = _data.SkipTimeReward.Requirement.Check();
                _skipTimeButton.gameObject.SetActive(isAvailable);
                _timer.gameObject.SetActive(true);
                _price.gameObject.SetActive(false);
                _button.enabled = false;
                var t = _data.Cooldown.Remaining();
                // Long cooldowns show total hours, for example 26 h 5 min 3 s as "26:05:03";
                // shorter ones show minutes and seconds, for example "7:04".
                _timer.text = BigCooldown
                    ? $"{(int)t.TotalHours}:{t.Minutes:00}:{t.Seconds:00}"
                    : $"{t.Minutes}:{t.Seconds:00}";
            }
            else
            {
                // Ad-reward items always show their price text and stay pressable once the
                // cooldown ends.
                if (_data.IsAdsReward)
                {
                    _price.gameObject.SetActive(true);
                    _button.enabled = true;
                }
                else
                {
                    _price.gameObject.SetActive(!_purchased);
                    _button.enabled = !_purchased;
                    // The store's localized price and currency code are preferred; without a
                    // product the configured offline price is shown.
                    if (_product != null) _price.text = _product.metadata.localizedPrice + " " + _product.metadata.isoCurrencyCode;
                    else _price.text = _data.OfflinePrice.ToString();   
                }
                _timer?.gameObject.SetActive(false);
                _skipTimeButton?.gameObject.SetActive(false);
            }
        }
    }
}
