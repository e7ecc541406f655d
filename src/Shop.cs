/*
 * Sells three non-consumable in-app products through Unity IAP on the Apple store and records each
 * purchase in PlayerPrefs. Awake registers the products and starts initialization. OnInitialized
 * then stores the controller in a static field, which Buying, FixedUpdate and ProcessPurchase read
 * by position 0–2 in products.all. Each purchase request first waits for a connection-check
 * coroutine that sets isСonnected. Buying uses that flag to choose between calling the store and
 * showing the wifi panel. A completed purchase writes "BuyPackage_<index>", logs revenue from
 * _priceDouble at that index and raises the static UnlockContent event.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;

public class Shop : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Static so other scripts can reach the store. It stays null until OnInitialized runs, which
	/// is why FixedUpdate and Buying check isInitialized before reading it.
	/// </summary>
	public static IStoreController m_Controller = null;

	public GameObject[] _lock;

	public GameObject[] _load;

	public GameObject[] _btns;

	public GameObject[] _btnsMain;

	public GameObject[] _isBuy;

	public Text[] _price;

	public GameObject _shopPanel;

	public delegate void ContainerUnlock();

	private int m_SelectedItemIndex = -1;

	private IAppleExtensions m_AppleExtensions;

	private bool m_PurchaseInProgress;

	private Selectable m_InteractableSelectable;

	/// <summary>
	/// Revenue sent to analytics, indexed like products.all; the full pack at index 2 logs 9.99. It
	/// must hold one entry per registered product, because ProcessPurchase indexes it with the
	/// product's position.
	/// </summary>
	private double[] _priceDouble = new double[3] { 4.99, 7.99, 9.99 };

	public static bool isInitialized;

	public bool ClearKey;

	/// <summary>
	/// Static hooks that other scripts can invoke. ThisInitialization appends this instance's Buy
	/// and RestorePurchase, so every Shop that wakes adds one more handler to each.
	/// </summary>
	public static Action<int> OnBuy;

	public static Action OnRestore;

	public bool isСonnected;

	public bool firstStart;

	public GameObject RemoveADS_game;

	public GameObject RemoveADS_menu;

	public GameObject RemoveADS_menu2;

	public GameObject wifi;

    public static event ContainerUnlock UnlockContent;

	public void Awake()
	{
		// Reset on every launch. OnPurchaseFailed shows an ad only while this key is 0.
		PlayerPrefs.SetInt("NowRecording", 0);
		// When ClearKey is set, every saved key is wiped, purchase flags included, before the
		// store starts.
		if (ClearKey)
		{
			PlayerPrefs.DeleteAll();
		}
		ThisInitialization();
	}

	private void ThisInitialization()
	{
		// Delegate.Combine here is equivalent to += on the static delegates.
		OnBuy = (Action<int>)Delegate.Combine(OnBuy, new Action<int>(Buy));
		OnRestore = (Action)Delegate.Combine(OnRestore, new Action(RestorePurchase));
		StandardPurchasingModule module = StandardPurchasingModule.Instance();
		module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(module);
		// Buy(0..2), _price, _load and the "BuyPackage_" keys all address products by position, so
		// this order is read as levels, cubes, full pack.
		builder.AddProduct("Unlock additional levels", ProductType.NonConsumable, new IDs { { "com.valronix.PolyWorld.levels", "AppleAppStore" } });
		builder.AddProduct("Get unlimited cubes. No more Waiting", ProductType.NonConsumable, new IDs { { "com.valronix.PolyWorld.cubes", "AppleAppStore" } });
		builder.AddProduct("Get the full version with unlocked features and remove ads", ProductType.NonConsumable, new IDs { { "com.valronix.PolyWorld.full", "AppleAppStore" } });
		// Initialization is asynchronous: the result arrives later in OnInitialized or
		// OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}

	private void Start()
	{
		CheckPurchase();
		StartAMEvents();
		// On a purchase launch the shop panel opens at once and a connection check runs, which
		// shows the wifi panel if the request fails.
		if (LaunchScreenControl.ActivatePurchaseLaunch)
		{
			Debug.Log("StartCheckInternetConnection___!!!");
			_shopPanel.SetActive(true);
			CheckInternetConnection();
		}
	}

	private void StartAMEvents()
	{
		Debug.Log("StartAMEvents");
		AMEvents.Ad.EnableCross(false);
		// Clicking the cross-promotion ad starts the full-pack purchase.
		AMEvents.Ad.CrossClicked += new Action(Buy_fullPack);
		Invoke("CheckPurchase", 0.1f);
	}

	private void FixedUpdate()
	{
		// Runs every physics step, but only once the store is ready and all three buttons exist.
		// It copies the localized prices into the labels; an empty price string keeps the matching
		// loading indicator visible.
		if (isInitialized && _btns[0] != null && _btns[1] != null && _btns[2] != null)
		{
			_price[0].text = m_Controller.products.all[0].metadata.localizedPriceString;
			_price[1].text = m_Controller.products.all[1].metadata.localizedPriceString;
			_price[2].text = m_Controller.products.all[2].metadata.localizedPriceString;
			if (_price[0].text != string.Empty)
			{
				_load[0].SetActive(value: false);
			}
			else
			{
				_load[0].SetActive(value: true);
			}
			if (_price[1].text != string.Empty)
			{
				_load[1].SetActive(value: false);
			}
			else
			{
				_load[1].SetActive(value: true);
			}
			if (_price[2].text != string.Empty)
			{
				_load[2].SetActive(value: false);
			}
			else
			{
				_load[2].SetActive(value: true);
			}
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("Start initialized Unity IAP");
		m_Controller = controller;
		m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
		// Deferred purchases are only logged, by OnDeferred.
		m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
		isInitialized = true;
		// Right after initialization, either a launch-time purchase of the full pack starts or an
		// interstitial is shown.
		if (LaunchScreenControl.PurchaseCondition())
		{
			Buy_fullPack();
		}
		else
		{
			AMEvents.Ad.Interstitial.Show();
		}
	}

	/// <summary>
	/// The three public entry points open the shop panel, log purchase intent with the product
	/// index and buy: 0 levels, 1 unlimited cubes, 2 full pack.
	/// </summary>
	public void Buy2Levels()
	{
		_shopPanel.SetActive(true);
		AmplitudeManager.LogIapWill(0);
		Buy(0);
	}

	public void Buy_unlimitedBoxes()
	{
		_shopPanel.SetActive(true);
		AmplitudeManager.LogIapWill(1);
		Buy(1);
	}

	public void Buy_fullPack()
	{
		_shopPanel.SetActive(true);
		AmplitudeManager.LogIapWill(2);
		Buy(2);
	}

	public void Buy(int idPurchase)
	{
		StartCoroutine(Buying(idPurchase));
	}

	private IEnumerator Buying(int id)
	{
		// Waiting for the check coroutine makes isСonnected reflect this request. When connected
		// but not initialized, nothing happens and no panel is shown.
		yield return StartCoroutine(ProcessCheckInternetConnection());
		if (isСonnected)
		{
			if (isInitialized)
			{
				Debug.Log("Buy package = " + id);
				if (m_PurchaseInProgress)
				{
					yield return true;
				}
				// Blocks the screen while the store dialog is open; ProcessPurchase turns the
				// block off after a success.
				TimeForShowAlert.EventDisableBlockScreen(true);
				m_Controller.InitiatePurchase(m_Controller.products.all[id]);
				m_PurchaseInProgress = true;
			}
		}
		else
		{
			wifi.SetActive(value: true);
		}
	}

	/// <summary>
	/// Closing the wifi panel also shows an ad.
	/// </summary>
	public void OffWiFi()
	{
		Debug.Log("wifi.SetActive = false");
		wifi.SetActive(value: false);
		TimeForShowAlert.ADS_Show();
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
		Debug.Log("Receipt: " + e.purchasedProduct.receipt);
		m_PurchaseInProgress = false;
		// Compares the purchased id with each registered product. The matching index picks both
		// the key suffix and the revenue, e.g. the full pack stores "BuyPackage_2" = 1 and logs
		// 9.99.
		for (int i = 0; i < m_Controller.products.all.Length; i++)
		{
			if (m_Controller.products.all[i].definition.id == e.purchasedProduct.definition.id)
			{
				PlayerPrefs.SetInt("BuyPackage_" + i, 1);
				Debug.Log(" Purchase Buy = " + i);
				AnalytiAll.EventManager.ButtonClick("BuyPackage_" + i);
				string id = m_Controller.products.all[i].definition.id;
				AmplitudeManager.LogRevenue(id, _priceDouble[i]);
			}
			CheckPurchase();
		}
		TimeForShowAlert.EventDisableBlockScreen(false);
		// Flushes the flags to disk so a purchase survives an abrupt exit.
		PlayerPrefs.Save();
		if (Shop.UnlockContent != null)
		{
			Shop.UnlockContent();
		}
		// Complete tells Unity IAP the purchase is fully handled, so it is not delivered again.
		return PurchaseProcessingResult.Complete;
	}

	public void CheckPurchase()
	{
	}

	public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
	{
		AmplitudeManager.LogIapError(r);
		AmplitudeManager.LogIapCancel();
		Debug.Log("Purchase failed: " + item.definition.id);
		Debug.Log(r);
		if (PlayerPrefs.GetInt("NowRecording") == 0)
		{
			TimeForShowAlert.ADS_Show();
		}
		m_PurchaseInProgress = false;
		PlayerPrefs.SetInt("RemoteAds", 0);
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Buying needs this flag, so after a failure no purchase starts even when connected. The
		// wifi panel appears whatever the reason.
		isInitialized = false;
		Debug.Log("OnInitializeFailed wifi.SetActive = wifi.SetActive (true);");
		wifi.SetActive(value: true);
		Debug.Log("Billing failed to initialize!");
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
		// The connection check runs without being awaited. The restore goes through the Apple
		// extension only if initialization succeeded, and its callback only logs.
		CheckInternetConnection();
		if (isInitialized)
		{
			m_AppleExtensions.RestoreTransactions(OnTransactionsRestored);
		}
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
		// Any response without an error counts as connected; WaitForRequest sets the flag.
		WWW www = new WWW("https://jalrolia.example/admin/files/check_connection.html");
		StartCoroutine(WaitForRequest(www));
		yield return StartCoroutine(WaitForRequest(www));
		Debug.Log("Connect = " + isСonnected);
		Debug.Log("StartCheckInternetConnection___!!!!Coroutine");
		if (!isСonnected)
		{
			Debug.Log("StartCheckInternetConnection___!!!  _isConnect = " + isСonnected);
			wifi.SetActive(value: true);
		}
	}

	public IEnumerator WaitForRequest(WWW www)
	{
		yield return www;
		isСonnected = www.error == null;
	}

	/// <summary>
	/// Turns off the banner and hides the three remove-ads buttons.
	/// </summary>
	private void NoADS()
	{
		Debug.Log("NOADS");
		AMEvents.Ad.Banner.DisableAd();
		RemoveADS_game.SetActive(value: false);
		RemoveADS_menu.SetActive(value: false);
		RemoveADS_menu2.SetActive(value: false);
	}
}
