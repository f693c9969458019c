/*
 * Runs the coin store popup with four packs. Awake writes the serialized coin amounts into their
 * labels and finds the scene's focus and in-app managers, and Init opens the panel and wires each
 * pack button to start a purchase. ConfigureProductsPrices and ConfigureProductState apply store
 * data keyed by the four product names. A pack with a pending purchase switches its button to
 * claiming, which asks the backend first and consumes the purchase only once the backend succeeds.
 * RestoreButton returns a pack to buying mode.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31;
using UnityEngine.Events;
using System.Collections.Generic;

public class UIPopupStore_view : MonoBehaviour
{
	[Header("Components")]
	public Home_Ctrl home_ctrl;
	public InApps_Manager inAppsManager;
	[SerializeField][ReadOnly]private AppFocusManager appFocusManager;

	[SerializeField]
	private UIButton_view m_btnClose;
	[SerializeField]
	private UITweenScale_view m_background;
	public UIButton_view btn_pack_plus;
	public UIButton_view btn_pack_small;
	public UIButton_view btn_pack_medium;
	public UIButton_view btn_pack_large;

	[Header("Pack Price")]
	public Text txt_price_plus;
	public Text txt_price_small;
	public Text txt_price_medium;
	public Text txt_price_large;

	[Header("Button Text")]
	public Text txt_state_plus;
	public Text txt_state_small;
	public Text txt_state_medium;
	public Text txt_state_large;

	[Header("Coins Pack")]
	[SerializeField]
	private int m_pack1Price;
	[SerializeField]
	private int m_pack2Price;
	[SerializeField]
	private int m_pack3Price;
	[SerializeField]
	private int m_pack4Price;
	public Text txt_pack1;
	public Text txt_pack2;
	public Text txt_pack3;
	public Text txt_pack4;

	/// <summary>
	/// Holds the pack being claimed, which StartConsume sets and the reply handler reads, so a
	/// second claim overwrites the first.
	/// </summary>
	private RSP.InAppId currentInAppId;
	public UnityEvent onShowStorePopup;

	void Awake()
	{
		this.txt_pack1.text = m_pack1Price.ToString ();
		this.txt_pack2.text = m_pack2Price.ToString ();
		this.txt_pack3.text = m_pack3Price.ToString ();
		this.txt_pack4.text = m_pack4Price.ToString ();

		m_btnClose.onClick.RemoveListener (HidePopupStore);
		m_btnClose.onClick.AddListener (HidePopupStore);

		// These are looked up at runtime, so inAppsManager ends up as the scene's instance
		// whatever the inspector held.
		appFocusManager = (AppFocusManager)FindObjectOfType (typeof(AppFocusManager));
		inAppsManager = (InApps_Manager)FindObjectOfType (typeof(InApps_Manager));
	}

	public void Init()
	{
		ShowPopupStore ();

		// Clearing first keeps each button at a single handler, even after repeated Init calls or
		// after the button was switched to claim mode.
		btn_pack_plus.onClick.RemoveAllListeners ();
		btn_pack_small.onClick.RemoveAllListeners ();
		btn_pack_medium.onClick.RemoveAllListeners ();
		btn_pack_large.onClick.RemoveAllListeners ();

		btn_pack_plus.onClick.AddListener( () => { StartBuy( RSP.InAppId.inAppOne ) ; });
		btn_pack_small.onClick.AddListener( () => { StartBuy( RSP.InAppId.inAppTwo ) ; });
		btn_pack_medium.onClick.AddListener( () => { StartBuy( RSP.InAppId.inAppThree ) ; });
		btn_pack_large.onClick.AddListener( () => { StartBuy( RSP.InAppId.inAppFour ) ; });
	}

	public void HidePopupStore()
	{
		// Showing and hiding toggle only the first child and leave this object itself active.
		this.gameObject.transform.GetChild (0).gameObject.SetActive (false);
	}

	public void ShowPopupStore()
	{
		this.gameObject.transform.GetChild (0).gameObject.SetActive (true);
		m_background.Reset (false);
		m_background.PlayForward (null);
		RSPGameAnalytics_EventNames.NewDesignEventWithCategory (RSPGameAnalytics_EventNames.PAGE_STORE_POPUP);
	}

	public void StartBuy(RSP.InAppId id)
	{
		DDebug.Log ("StartBuy POP UP " + id.ToString ());

		// The purchase request goes out before the analytics event. The event is chosen by pack
		// id, and ids outside the four log nothing.
		inAppsManager.inAppsPurchase (id, "popupstore"); // Compra la compra

		if (id == RSP.InAppId.inAppOne) 
		{
			RSPGameAnalytics_EventNames.NewDesignEventWithCategory (RSPGameAnalytics_EventNames.BTN_STORE_POP_UP_IN_APP_1);
		} 
		else if (id == RSP.InAppId.inAppTwo) 
		{
			RSPGameAnalytics_EventNames.NewDesignEventWithCategory (RSPGameAnalytics_EventNames.BTN_STORE_POP_UP_IN_APP_2);
		} 
		else if (id == RSP.InAppId.inAppThree) 
		{
			RSPGameAnalytics_EventNames.NewDesignEventWithCategory (RSPGameAnalytics_EventNames.BTN_STORE_POP_UP_IN_APP_3);
		} 
		else if (id == RSP.InAppId.inAppFour) 
		{
			RSPGameAnalytics_EventNames.NewDesignEventWithCategory (RSPGameAnalytics_EventNames.BTN_STORE_POP_UP_IN_APP_4);
		}
	}

	/// <summary>
	/// skusNames is read at indices 0 to 3 in the order plus, small, medium, large. Each SKU's
	/// price goes to the first label whose name matches, and a SKU that matches none is ignored.
	/// </summary>
	public void ConfigureProductsPrices(string[] skusNames, List<GoogleSkuInfo> skus)
	{
		DDebug.Log ("ConfigurePrices POP UP");
		for (int i = 0; i < skus.Count; i++) 
		{
			if (skusNames [0] == skus [i].productId) 
			{
				this.txt_price_plus.text = skus [i].price;
			} 
			else if (skusNames [1] == skus [i].productId) 
			{
				this.txt_price_small.text = skus [i].price;
			} 
			else if (skusNames [2] == skus [i].productId) 
			{
				this.txt_price_medium.text = skus [i].price;
			} 
			else if (skusNames [3] == skus [i].productId) 
			{
				this.txt_price_large.text = skus [i].price;
			}
		}
	}

	public void ConfigureProductState(string[] skusNames, List<GooglePurchase> purchases)
	{
		DDebug.Log ("ConfigureStates POP UP");
		// Each purchase that matches a pack name turns that pack's button into a claim button
		// labelled RECLAMAR, which calls StartConsume instead of StartBuy.
		for (int i = 0; i < purchases.Count; i++) 
		{
			string state = "RECLAMAR";
			// Set Property text
			if (skusNames [0] == purchases [i].productId) 
			{
				this.txt_state_plus.text = state;
				btn_pack_plus.onClick.RemoveAllListeners ();
				btn_pack_plus.onClick.AddListener( () => { StartConsume(RSP.InAppId.inAppOne) ; });
			} 
			else if (skusNames [1] == purchases [i].productId) 
			{
				this.txt_state_small.text = state;
				btn_pack_small.onClick.RemoveAllListeners ();
				btn_pack_small.onClick.AddListener( () => { StartConsume(RSP.InAppId.inAppTwo) ; });
			} 
			else if (skusNames [2] == purchases [i].productId) 
			{
				this.txt_state_medium.text = state;
				btn_pack_medium.onClick.RemoveAllListeners ();
				btn_pack_medium.onClick.AddListener( () => { StartConsume(RSP.InAppId.inAppThree) ; });
			} 
			else if (skusNames [3] == purchases [i].productId) 
			{
				this.txt_state_large.text = state;
				btn_pack_large.onClick.RemoveAllListeners ();
				btn_pack_large.onClick.AddListener( () => { StartConsume(RSP.InAppId.inAppFour) ; });
			}
		}
	}

	public void StartConsume(RSP.InAppId id)
	{
		DDebug.Log ("Start consume POP UP");

		currentInAppId = id;

		// The pack id is sent to the backend as the enum's integer value.
		APIDataBase_Ctrl.GetApiInApp_Req ((int)currentInAppId, onApiInAppComplete);
	}

	void onApiInAppComplete(bool status, string message)
	{
		// This flag is cleared on success and failure alike, before the status is checked.
		appFocusManager.onIosInAppsProcess = false;

		// The order matters here. The local status is updated and the views refreshed before
		// Consume, so the purchase is consumed only after the backend has recorded it. On failure
		// nothing is consumed, and the button stays in claim mode so the user can try again.
		if (status) 
		{
			// Base de datos actualizada el inapp 
			CurrSession_persist.userData.status = CurrSession_persist.newUserStatus;
			home_ctrl.UpdateAllViews ();
			DDebug.Log ("base de datos actualizada exitosamente, voy a consumir POP UP");
			inAppsManager.Consume (currentInAppId);
		} 
		else 
		{
			// Ha ocurrido un error al tratar de actualizar el inapp debido a un fallo en internet
			DDebug.Log ("Error al tratar de actualizar status POPUP. " + message);
		}
	}

	/// <summary>
	/// Reverses ConfigureProductState for one pack by setting the label back to COMPRAR and
	/// pointing the button back at StartBuy. Ids outside the four change nothing.
	/// </summary>
	public void RestoreButton(RSP.InAppId id)
	{
		string state = "COMPRAR";

		DDebug.Log ("RestoreButton POP UP");

		if (id == RSP.InAppId.inAppOne) 
		{
			this.txt_state_plus.text = state;
			btn_pack_plus.onClick.RemoveAllListeners ();
			btn_pack_plus.onClick.AddListener( () => { StartBuy(RSP.InAppId.inAppOne) ; });
		} 
		else if (id == RSP.InAppId.inAppTwo) 
		{
			this.txt_state_small.text = state;
			btn_pack_small.onClick.RemoveAllListeners ();
			btn_pack_small.onClick.AddListener( () => { StartBuy(RSP.InAppId.inAppTwo) ; });
		} 
		else if (id == RSP.InAppId.inAppThree) 
		{
			this.txt_state_medium.text = state;
			btn_pack_medium.onClick.RemoveAllListeners ();
			btn_pack_medium.onClick.AddListener( () => { StartBuy(RSP.InAppId.inAppThree) ; });
		} 
		else if (id == RSP.InAppId.inAppFour) 
		{
			this.txt_state_large.text = state;
			btn_pack_large.onClick.RemoveAllListeners ();
			btn_pack_large.onClick.AddListener( () => { StartBuy(RSP.InAppId.inAppFour) ; });
		}
	}
}
