using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WyrmTale;

/// <summary>
/// The shop: what the player owns (only what the server lists), prices and purchases. Store items
/// (currency 0) are paid through IAPManager and granted by the server once the store reports the
/// payment; coffee (1) and cup (2) items and decks ("deck_N") are bought from the server.
/// </summary>
public class ShopController : MonoBehaviour
{
	protected static ShopController _instance;

	public ShopTab[] tabs = new ShopTab[0];
	/// <summary>
	/// Filled from the server's deck list (DeckInfo.GetShoppingData) once the decks are loaded.
	/// </summary>
	public ShopTab decksTab;
	public PopupMessage popupMessage;
	public float restoreWaitTime = 3f;

	protected IAPManager iap;
	protected List<string> purchases = new List<string>();
	protected List<string> boughtDecks = new List<string>();
	protected ShopTab selectedTab;
	protected bool didLoadDecks;
	protected bool didPurchase;
	protected int restoredCount;

	protected static ShopController instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<ShopController>();
				if (_instance == null)
				{
					_instance = new GameObject("Shop").AddComponent<ShopController>();
				}
			}
			return _instance;
		}
	}

	void Awake()
	{
		iap = new IAPManager();
		// Affordability follows the balances.
		CurrencyManager.coffeeChangedDelegate += OnBalanceChanged;
		CurrencyManager.cupsChangedDelegate += OnBalanceChanged;
	}

	void Start()
	{
		for (int i = 0; i < tabs.Length; i++)
		{
			tabs[i].Init();
		}
		if (tabs.Length > 0)
		{
			OnTabPressed(tabs[0]);
		}
	}

	/// <summary>
	/// Loads the player's purchases and bought decks from the server.
	/// </summary>
	public static void Init()
	{
		long profileId = ProfileDatabase.GetProfileId();
		Server.instance.GetPurchases(profileId, instance.OnPurchasesReceived);
		Server.instance.GetPurchasedDecks(profileId, instance.OnPurchasedDecksReceived);
	}

	protected static string[] ReadArray(NetworkEventArgs a)
	{
		StringValueArgs e = a as StringValueArgs;
		if (e == null)
		{
			Logger.LogError("Invalid args : purchases");
			return new string[0];
		}
		JSON json = new JSON();
		json.serialized = "{\"items\":" + e.val + "}";
		return json.ToArray<string>("items");
	}

	protected void OnPurchasesReceived(NetworkEventArgs a)
	{
		purchases = new List<string>(ReadArray(a));

		if (purchases.Contains("remove_ads"))
		{
			AdmobController.allowAds = false;
			AppLovinController.allowAds = false;
		}
		UpdateItems();
	}

	protected void OnPurchasedDecksReceived(NetworkEventArgs a)
	{
		boughtDecks = new List<string>();
		foreach (string deckId in ReadArray(a))
		{
			boughtDecks.Add("deck_" + deckId);
		}
		UpdateItems();
	}

	public static bool IsItemOwned(string id)
	{
		return instance.purchases.Contains(id) || instance.boughtDecks.Contains(id);
	}

	/// <summary>
	/// The store's price text, empty when the store has none.
	/// </summary>
	public static string GetPriceString(string id)
	{
		return instance.iap.GetItemPrice(id);
	}

	public static bool CanAfford(string id, int currency, float cost)
	{
		switch (currency)
		{
			case 1:
				return CurrencyManager.coffee >= cost;
			case 2:
				return CurrencyManager.cups >= cost;
			default:
				return true;
		}
	}

	public static void OnPurchasePressed(string id, int currency)
	{
		ShopController shop = instance;
		long profileId = ProfileDatabase.GetProfileId();

		if (currency == 0)
		{
			shop.iap.purchaseCompleteCallback = shop.OnStorePurchaseComplete;
			shop.iap.OnPurchaseClicked(id);
		}
		else if (id.StartsWith("deck_"))
		{
			Server.instance.BuyDeck(profileId, long.Parse(id.Substring("deck_".Length)), shop.OnItemBought);
		}
		else
		{
			Server.instance.BuyItem(profileId, id, shop.OnItemBought);
		}
	}

	/// <summary>
	/// The store took the payment (or restored a purchase): the server grants the item, then the
	/// store is told the purchase is done.
	/// </summary>
	protected void OnStorePurchaseComplete(NetworkEventArgs a)
	{
		StringValueArgs e = a as StringValueArgs;
		if (e == null)
		{
			Logger.LogError("Invalid args : store purchase");
			return;
		}

		restoredCount++;
		Server.instance.BuyItem(ProfileDatabase.GetProfileId(), e.val, (NetworkEventArgs reply) =>
		{
			iap.ConfirmPurchase(e.val);
			OnItemBought(reply);
		});
	}

	/// <summary>
	/// Gets the item id and the server's reply, "1" when bought.
	/// </summary>
	protected void OnItemBought(NetworkEventArgs a)
	{
		StringArrayArgs e = a as StringArrayArgs;
		if (e == null)
		{
			Logger.LogError("Invalid args : purchase");
			return;
		}

		if (e.vals[1].Trim() != "1")
		{
			Logger.Log("Purchase refused " + e.vals[0] + " : " + e.vals[1]);
			return;
		}

		didPurchase = true;
		EventManager.OnEvent(GameEvent.ItemPurchased, new Dictionary<string, object> { { "id", e.vals[0] } }, e.vals[0]);
		// Ownership is read back from the server, and the balances with it.
		Init();
		CurrencyManager.UpdateValues();
	}

	public static void RestorePurchases()
	{
		ShopController shop = instance;
		shop.restoredCount = 0;
		shop.iap.purchaseCompleteCallback = shop.OnStorePurchaseComplete;
		shop.iap.RestorePurchases();
		shop.StartCoroutine(shop.WaitForRestore());
	}

	/// <summary>
	/// Restored purchases come one by one through the store; any within the wait count as success.
	/// </summary>
	protected IEnumerator WaitForRestore()
	{
		yield return new WaitForSeconds(restoreWaitTime);
		popupMessage.Show(restoredCount > 0 ? GoatMessageType.RestoreSuccess : GoatMessageType.RestoreFailed, null);
	}

	public void OnTabPressed(ShopTab tab)
	{
		selectedTab = tab;
		for (int i = 0; i < tabs.Length; i++)
		{
			tabs[i].SetSelected(tabs[i] == tab);
		}
		if (didLoadDecks)
		{
			decksTab.SetSelected(decksTab == tab);
		}
	}

	public void OnSideLoaded()
	{
		didPurchase = false;
		if (!didLoadDecks)
		{
			InitDecksTab();
		}
		UpdateItems();
		EventManager.OnEvent(GameEvent.ShopEntered);
	}

	/// <summary>
	/// The shop's back button, beside LobbyUI.OnBackPressed.
	/// </summary>
	public void OnBackPressed()
	{
		EventManager.OnEvent(GameEvent.LeftShop, new Dictionary<string, object> { { "didPurchase", didPurchase } });
	}

	protected void InitDecksTab()
	{
		List<JSON> items = new List<JSON>();
		foreach (DeckInfo deck in TextsDatabase.GetDecks())
		{
			items.Add(deck.GetShoppingData());
		}
		if (items.Count == 0)
		{
			return;
		}

		JSON data = new JSON();
		data["tabName"] = "lobby_shop_tab_decks";
		data["imageScale"] = 1f;
		data["items"] = items.ToArray();
		decksTab.overrideData = data;
		decksTab.Init();
		decksTab.SetSelected(false);
		didLoadDecks = true;
	}

	protected void OnBalanceChanged(NetworkEventArgs a)
	{
		UpdateItems();
	}

	protected void UpdateItems()
	{
		if (selectedTab != null)
		{
			selectedTab.list.UpdateData();
		}
	}
}
