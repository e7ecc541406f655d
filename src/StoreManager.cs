/*
 * A Unity IAP store that persists across scenes, builds its product list from the inspector's
 * inapp array and keeps ownership flags in PlayerPrefs under _PurchaseKeys. Buy runs a
 * connection-check coroutine and then InitiatePurchase; the store answers in ProcessPurchase or
 * OnPurchaseFailed. Index i is shared by inapp, products.all, _PurchaseKeys and _priceDouble, so
 * these arrays must line up. CheckPurchase expands bundle flags into the flags they include and
 * redraws every product button from index 3 onward. It runs in Awake, after each purchase and on
 * every tab change. InApp is the serializable per-product record edited in the inspector.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using System.Collections;
using System;

public class Shop_new : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static and null until OnInitialized. Update and Buying read it only when isInitialized is
    /// true.
    /// </summary>
    public static IStoreController m_Controller = null;

    public delegate void ContainerUnlock();
    /// <summary>
    /// Awake resets it to null, so handlers subscribed before this Awake are dropped.
    /// </summary>
    public static event ContainerUnlock UnlockContent;

    private int m_SelectedItemIndex = -1;

    private IAppleExtensions m_AppleExtensions;
    private bool m_PurchaseInProgress;
    private bool stateShop;

    private Selectable m_InteractableSelectable;

    public GameObject[] _lockInapp;

    public enum Markets { GooglePlay, AppleAppStore, MacAppStore, WindowsStore }
    /// <summary>
    /// Analytics revenue per product index: index 3 (no ads) logs 9.99 and each level pack logs
    /// 1.99. There are 19 entries, one per key in _PurchaseKeys.
    /// </summary>
    double[] _priceDouble = { 4.99, 7.99, 9.99, 9.99, 1.99, 1.99, 1.99, 1.99, 1.99, 1.99, 1.99, 1.99, 1.99, 1.99, 1.99, 1.99, 1.99, 1.99, 1.99 };

    /// <summary>
    /// PlayerPrefs flag key per product index. Entries 0–5 are bundles that CheckPurchase expands;
    /// 6 onward are single level packs.
    /// </summary>
    public string[] _PurchaseKeys =
    {
        "BuyPackage_0",//Unlock 2 levels
        "BuyPackage_1",//Unlock unlimited boxes
        "BuyPackage_2",//Unlock full pack
        "Pack_NoADS",
        "Pack_allLevels",
        "Pack_Full",
        "Pack_lev_01",
       "Pack_lev_02",
         "Pack_lev_03",
           "Pack_lev_04",
             "Pack_lev_05",
               "Pack_lev_06",
               "Pack_lev_07",
               "Pack_lev_08",
                 "Pack_lev_09",
                 "Pack_lev_10",
                 "Pack_lev_11",
                 "Pack_lev_12",
                 "Pack_lev_13",
    };

    public static bool isInitialized;
    public bool isDopNoAds;
    public bool ClearKey;
    /// <summary>
    /// When set in the inspector, Start marks every key as owned.
    /// </summary>
    public bool BuyAll;
    public static Action<int> OnBuy;
    public static Action OnRestore;
    public bool isСonnected;
    private bool firstStart;

    public Color[] _colorTittle;
    public Sprite[] _spriteTittle;
    public Text[] _textTittle;
    public Image[] _imageTittle;
    public GameObject[] _panels;
    public GameObject wifi;
    public GameObject _shopPanel;
    /// <summary>
    /// Its enum name becomes the store name for every product id, and GooglePlay hides the restore
    /// button.
    /// </summary>
    public Markets SelectTarget;

    public Text _txtRemoveADS;

    public InApp[] inapp;

    public void Awake()
    {
        UnlockContent = null;
        if (ClearKey) PlayerPrefs.DeleteAll();

        // Runs before the store starts because it only reads PlayerPrefs, so owned items show as
        // bought even offline. It touches inapp[i] for every key from index 3, so inapp needs at
        // least as many entries as _PurchaseKeys.
        CheckPurchase();

        ThisInitialization();
    }

    private void ThisInitialization()
    {
        // Keeps this object, and with it the store listener, alive across scene loads.
        DontDestroyOnLoad(this);
        OnBuy += Buy;
        OnRestore += RestorePurchase;
        var module = StandardPurchasingModule.Instance();
        module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);

        for (int i = 0; i < inapp.Length; i++)
        {
            int a = i;
            // discription serves as the product's cross-store id, and id as its id on the selected
            // market.
            builder.AddProduct(
          inapp[a].discription,
          ProductType.NonConsumable,
          new IDs {
             { inapp[a].id, SelectTarget.ToString() } // наш id ок id с itunes or google
                          }
            );
        }

        UnityPurchasing.Initialize(this, builder);
    }

    private void Start()
    {
        if (BuyAll)
        {
            for (int i = 0; i < _PurchaseKeys.Length; i++)
            {
                PlayerPrefs.SetInt(_PurchaseKeys[i], 1);
            }
        }
        // Restore is shown on every market except Google Play.
        _restoreBtn.SetActive(SelectTarget == Markets.GooglePlay ? false : true);

        AMEvents.Ad.EnableCross(false);
        AMEvents.Ad.CrossClicked += BuyNoAds;

        // Only buttons from index 3 get a click handler. f is copied so each lambda keeps its own
        // index rather than the final loop value.
        for (int i = 3; i < inapp.Length; i++)
        {
            int f = i;
            inapp[f].but.GetComponent<Button>().onClick.AddListener(() => Buy(f));
        }

        // On a normal launch, the pauseScript on this object pauses the game and an interstitial
        // is shown.
        if (LaunchScreenControl.ActivatePurchaseLaunch)
        {
            Debug.Log("StartCheckInternetConnection___!!!");
            CheckInternetConnection();
        }
        else
        {
            GetComponent<pauseScript>().OnPause();
            AMEvents.Ad.Interstitial.Show();
        }
    }

    /// <summary>
    /// Index 3 is the no-ads product (key "Pack_NoADS").
    /// </summary>
    public void BuyNoAds()
    {
        InShop(true);
        _shopPanel.SetActive(true);
        _buyInApp(3);
    }

    /// <summary>
    /// The label's localization key decides the action. "RM" buys no-ads; any other key buys the
    /// product whose index equals reCenter_cards._currentScene, e.g. 7 buys inapp[7], flag
    /// "Pack_lev_02".
    /// </summary>
    public void _buyNoADS_or_BuyLevel()
    {
        var _class = _txtRemoveADS.GetComponent<ClassLocalization>();
        if (_class.KEY == "RM")
        {
            InShop(true);
            _shopPanel.SetActive(true);
            _buyInApp(3);
        }
        else
        {
            _buyInApp(reCenter_cards._currentScene);
        }
    }

    public void _buyInApp(int _id)
    {
        Buy(_id);
    }

    /// <summary>
    /// Every frame, finds each button's "btn_buy/price_inapp" label. Once initialized it shows the
    /// store price at the same index; otherwise the localization handler refills the text.
    /// </summary>
    private void Update()
    {
        if (isInitialized)
        {
            for (int i = 3; i < inapp.Length; i++)
            {
                Text _txtPriceInApp = inapp[i].but.transform.FindChild("btn_buy").FindChild("price_inapp").GetComponent<Text>();
                _txtPriceInApp.text = m_Controller.products.all[i].metadata.localizedPriceString;
            }
        }
        else
        {
            for (int i = 3; i < inapp.Length; i++)
            {
                Text _txtPriceInApp = inapp[i].but.transform.FindChild("btn_buy").FindChild("price_inapp").GetComponent<Text>();
                var _class = _txtPriceInApp.GetComponent<ClassLocalization>();
                _class.HandlerLanguage();
            }
        }
    }

    public void InShop(bool state)
    {
        stateShop = state;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("Start initialized Unity IAP");
        m_Controller = controller;

        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();

        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);

        isInitialized = true;

        // A launch-time purchase buys the no-ads product.
        if (LaunchScreenControl.PurchaseCondition())
        {
            BuyNoAds();
        }
    }

    public void Buy(int idPurchase)
    {
        // Analytics receives the inapp id string rather than the index.
        AmplitudeManager.LogIapWill(inapp[idPurchase].id);
        InShop(true);
        StartCoroutine(Buying(idPurchase));
    }

    private IEnumerator Buying(int id)
    {
        yield return StartCoroutine(ProcessCheckInternetConnection());
        if (isСonnected)
        {
            if (isInitialized)
            {
                Debug.Log("Buy package = " + id);
                if (m_PurchaseInProgress) yield return true;


                // Waits one frame before blocking the screen and opening the store dialog.
                yield return null;

                // Try to purchase item from store
                TimeForShowAlert.EventDisableBlockScreen(true);
                m_Controller.InitiatePurchase(m_Controller.products.all[id]);
                m_PurchaseInProgress = true;
            }
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);

        m_PurchaseInProgress = false;

        // The matching index selects the flag and the revenue. Buying index 8 writes "Pack_lev_03"
        // = 1 and logs 1.99.
        for (int i = 0; i < m_Controller.products.all.Length; i++)
        {
            if (m_Controller.products.all[i].definition.id == e.purchasedProduct.definition.id)
            {
                PlayerPrefs.SetInt(_PurchaseKeys[i], 1);
                //Event buy
                AnalytiAll.EventManager.ButtonClick(_PurchaseKeys[i]);

                //analitic
                var productId = m_Controller.products.all[i].definition.id;
                AmplitudeManager.LogRevenue(productId, _priceDouble[i]);
            }
        }

        TimeForShowAlert.EventDisableBlockScreen(false);
        // Called after the flags are written, so bundles expand and buttons update before Save
        // flushes everything.
        CheckPurchase();
        PlayerPrefs.Save();

        if (UnlockContent != null) UnlockContent();

        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// The order matters, because each check reads flags that earlier steps in the same call may
    /// have set. Owning key 2 sets 3, 4 and 5; the key-5 step sets 3 and 4 again; the key-4 step
    /// unlocks level packs 6–18; then key 3 calls NoADS. Key 0 sets 4 and 5 and so goes through the
    /// same chain, and key 1 changes nothing.
    /// </summary>
    public void CheckPurchase()
    {
        if (PlayerPrefs.GetInt(_PurchaseKeys[0]) == 1)
        {
            PlayerPrefs.SetInt(_PurchaseKeys[4], 1);
            PlayerPrefs.SetInt(_PurchaseKeys[5], 1);
        }
        if (PlayerPrefs.GetInt(_PurchaseKeys[1]) == 1)
        {
        }
        if (PlayerPrefs.GetInt(_PurchaseKeys[2]) == 1)
        {
            PlayerPrefs.SetInt(_PurchaseKeys[2], 1);
            PlayerPrefs.SetInt(_PurchaseKeys[3], 1);
            PlayerPrefs.SetInt(_PurchaseKeys[4], 1);
            PlayerPrefs.SetInt(_PurchaseKeys[5], 1);
        }
        if (PlayerPrefs.GetInt(_PurchaseKeys[5]) == 1)
        {
            PlayerPrefs.SetInt(_PurchaseKeys[3], 1);
            PlayerPrefs.SetInt(_PurchaseKeys[4], 1);
        }
        if (PlayerPrefs.GetInt(_PurchaseKeys[4]) == 1)
        {
            for (int i = 6; i < _PurchaseKeys.Length; i++)
                PlayerPrefs.SetInt(_PurchaseKeys[i], 1);
        }

        if (PlayerPrefs.GetInt(_PurchaseKeys[3]) == 1)
        {
            NoADS();
        }

        // For owned products the button is disabled, stops taking raycasts, hides the first child
        // of "btn_buy" and shows the second. Unowned products get the reverse.
        for (int i = 3; i < _PurchaseKeys.Length; i++)
        {
            if (PlayerPrefs.GetInt(_PurchaseKeys[i]) == 1)
            {
                inapp[i].but.GetComponent<Image>().raycastTarget = false;
                inapp[i].but.GetComponent<Button>().enabled = false;

                inapp[i].but.transform.FindChild("btn_buy").GetChild(0).gameObject.SetActive(false);
                inapp[i].but.transform.FindChild("btn_buy").GetChild(1).gameObject.SetActive(true);
            }
            else
            {
                inapp[i].but.GetComponent<Image>().raycastTarget = true;
                inapp[i].but.GetComponent<Button>().enabled = true;

                inapp[i].but.transform.FindChild("btn_buy").GetChild(0).gameObject.SetActive(true);
                inapp[i].but.transform.FindChild("btn_buy").GetChild(1).gameObject.SetActive(false);
            }
        }
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        // Stops any pending Buying or connection check on this object, then unblocks the screen
        // and shows an ad.
        StopAllCoroutines();
        Debug.Log("Purchase failed: " + item.definition.id);
        Debug.Log(r);
        AmplitudeManager.LogIapError(r);
        AmplitudeManager.LogIapCancel();

        TimeForShowAlert.EventDisableBlockScreen(false);
        TimeForShowAlert.ADS_Show();
        Debug.Log("show interstitial cancel purchase");
        m_PurchaseInProgress = false;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        isInitialized = false;
        Debug.Log("Billing failed to initialize!");
        // Shows the wifi panel whatever the failure reason.
        NoInternet(true);
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    public void RestorePurchase()
    {
        // Restore goes through the Apple extension; before initialization nothing happens.
        if (isInitialized) m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
    }

    private void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }

    private void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }

    public void CheckInternetConnection()
    {
        StartCoroutine(ProcessCheckInternetConnection());
    }

    public IEnumerator ProcessCheckInternetConnection()
    {
        WWW www = new WWW("https://jalrolia.example/admin/files/check_connection.html");
        StartCoroutine(WaitForRequest(www));
        // A request that finishes without an error counts as connected; otherwise the wifi panel
        // is shown.
        yield return StartCoroutine(WaitForRequest(www));

        Debug.Log("Connect = " + !isСonnected);

        if (!isСonnected)
        {
            NoInternet(true);
        }
    }

    public IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        if (www.error == null)
        {
            isСonnected = true;
        }
        else
        {
            isСonnected = false;
        }
    }

    //код на ON_OFF wifi
    public void NoInternet(bool state)
    {
        // Hiding the panel also shows an ad; showing it does nothing else.
        if (state == false)
        {
            wifi.SetActive(state);
            TimeForShowAlert.ADS_Show();
        }
        else
        {
            wifi.SetActive(state);
        }
    }

    /// <summary>
    /// Switches between two tabs. false shows panel 0 with sprites 0 and 1, and true shows panel 1
    /// with sprites 2 and 3 and swapped title colors. The buttons are then refreshed.
    /// </summary>
    public void _setState(bool _a)
    {
        if (_a == false)
        {
            _imageTittle[0].sprite = _spriteTittle[0];
            _imageTittle[1].sprite = _spriteTittle[1];

            _textTittle[0].color = _colorTittle[0];
            _textTittle[1].color = _colorTittle[1];

            _panels[0].SetActive(true);
            _panels[1].SetActive(false);
        }
        else
        {
            _imageTittle[1].sprite = _spriteTittle[2];
            _imageTittle[0].sprite = _spriteTittle[3];

            _textTittle[0].color = _colorTittle[1];
            _textTittle[1].color = _colorTittle[0];

            _panels[0].SetActive(false);
            _panels[1].SetActive(true);
        }

        CheckPurchase();
    }

    /// <summary>
    /// Turns off the banner and hides every object in _lockInapp.
    /// </summary>
    private void NoADS()
    {
        Debug.Log("NOADS");
        AMEvents.Ad.Banner.DisableAd();

        for (int i = 0; i < _lockInapp.Length; i++)
        {
            _lockInapp[i].SetActive(false);
        }
    }

    public GameObject _restoreBtn;
}

/// <summary>
/// Serializable so Unity can edit the inapp array in the inspector. but is a button whose "btn_buy"
/// child holds the buy state first and the owned state second.
/// </summary>
[System.Serializable]
public class InApp
{
    public GameObject but;
    public string id;
    public string discription;
}
