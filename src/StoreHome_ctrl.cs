/*
 * Drives the home store screen: four coin-pack buttons that either start a billing purchase or
 * claim a pack already bought, plus promotional envelope views paid for with in-game funds. Init
 * wires every pack button to StartBuy. ConfigureProductsPrices and ConfigureProductState then fill
 * in prices and switch bought packs to StartConsume, and RestoreButton switches one back. A claim
 * runs StartConsume, then a server request, then onApiInAppComplete, which consumes the purchase,
 * animates coins and refreshes the home views after a delay. An envelope purchase goes from a view
 * event through a funds check to an open request, and a failed request offers a retry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31;

public class StoreHome_ctrl : MonoBehaviour 
{
	[Header("UI Views")]
	public UIPopupStore_view popStoreUI 		= null;
	public UIEnvelopOpened_view envelopOpenUI 	= null;
	public UIPopupNoEnoughtCoins_view noCoinsUI = null;
	public UICoinsBag_View coinsBag = null;

	/// <summary>
	/// Promotional envelope views; index i here matches index i of the user's promotionEnvelopes in
	/// GetEnvelopeInfoStore.
	/// </summary>
	public List<UIStoreEnvelopeProm_view> uiEnvelopeProms = null;

	[Header("Controllers")]
	public InApps_Manager inAppsManager 	= null;
	public Home_Ctrl home_ctrl 				= null;
	[SerializeField] [ReadOnly()] private AppFocusManager appFocusManager = null;

	[Header("Components")]
	public GameObject parentLoadingAPI;
	
	[Header("Envelopes")]
	[SerializeField] [ReadOnly] private RSP.EnvelopInfo_smodel m_lastEnvelopeInfo = new RSP.EnvelopInfo_smodel();
	[SerializeField] EnvelopContent_ctrl openEnvelopCtrl = null;

	[Header("InApps")]
	public UIButton_view btn_pack_plus 	  = null;
	public UIButton_view btn_pack_small	  = null;
	public UIButton_view btn_pack_medium  = null;
	public UIButton_view btn_pack_large	  = null;
	
	[Space(20)]	public Text txt_price_plus;
	public Text txt_price_small;
	public Text txt_price_medium;
	public Text txt_price_large;
	
	[Space(20)]	public Text txt_state_plus;
	public Text txt_state_small;
	public Text txt_state_medium;
	public Text txt_state_large;

	//Control de compra de les in-app
	private RSP.InAppId currentInAppId = RSP.InAppId.inAppNull;
	/// <summary>
	/// Coin count passed to the coins bag animation for the pack being claimed.
	/// </summary>
	private int currentCoinsAmountForAnim = 0;
	private int simulationTime = 0;

	[Header("Audio")]
	[SerializeField] private BWGameUtilities.Audio_smodel btnBuyInApp = new BWGameUtilities.Audio_smodel();

	private void Awake()
	{
		//Configurar evento Compra de sobres promocionales
		for (int i = uiEnvelopeProms.Count, j = 0; j < i; j++) 
		{
			// Removing the handler before adding it leaves exactly one subscription of this
			// handler on each view.
			uiEnvelopeProms[j].onBuyEnvelopeProm -= OnOpenEnvelopeFromStore;
			uiEnvelopeProms[j].onBuyEnvelopeProm += OnOpenEnvelopeFromStore;
		}

		// These lookups run in Awake, so they replace any references assigned in the Inspector,
		// and they must find their objects before Init or the purchase callbacks run.
		appFocusManager = (AppFocusManager)FindObjectOfType( typeof(AppFocusManager) );
		inAppsManager 	= (InApps_Manager)FindObjectOfType( typeof(InApps_Manager) );
	}

	private void Start ()
	{
		// Start runs after every Awake, so the envelope views already forward purchases to this
		// controller by the time they receive their info.
		GetEnvelopeInfoStore();
	}

	public void Init()
	{
		//Init inApps manager
		inAppsManager.Init();

		// Clearing first keeps repeated calls from stacking handlers, since UpdateViews calls Init
		// again. All four buttons end up on StartBuy whatever their earlier claim state was.
		btn_pack_plus.onClick.RemoveAllListeners();
		btn_pack_small.onClick.RemoveAllListeners();
		btn_pack_medium.onClick.RemoveAllListeners();
		btn_pack_large.onClick.RemoveAllListeners();

		btn_pack_plus.onClick.AddListener( () => StartBuy(RSP.InAppId.inAppOne) );
		btn_pack_small.onClick.AddListener( () => StartBuy(RSP.InAppId.inAppTwo) );
		btn_pack_medium.onClick.AddListener( () => StartBuy(RSP.InAppId.inAppThree) );
		btn_pack_large.onClick.AddListener( () => StartBuy(RSP.InAppId.inAppFour) );

	}

	public void RandomPromotionInApp()
	{

	}

	public void UpdateViews()
	{
		Init();
	}

	/// <summary>
	/// Matches each store product to a label by its position in skusNames: index 0 is the plus
	/// pack, 1 small, 2 medium and 3 large, so skusNames needs at least four entries. Products that
	/// match none are ignored, and a label with no match keeps its text.
	/// </summary>
	public void ConfigureProductsPrices(string[] skusNames, List<GoogleSkuInfo> skus)
	{
		for (int i = 0; i < skus.Count; i++)
		{
			if (skusNames[0] == skus[i].productId)
			{ 
				txt_price_plus.text = skus[i].price; 
			}else if (skusNames[1] == skus[i].productId)
			{
				txt_price_small.text = skus[i].price; 
			}else if (skusNames[2] == skus[i].productId)
			{
				txt_price_medium.text = skus[i].price;
			}else if (skusNames[3] == skus[i].productId)
			{ 
				txt_price_large.text = skus[i].price;
			}
		}
	}	

	/// <summary>
	/// A purchase found for a pack turns its label to "CLAIM" and rewires its button to
	/// StartConsume, so a tap claims the pack instead of buying it again. Call this after Init,
	/// which resets every button to StartBuy. It uses the same skusNames order as
	/// ConfigureProductsPrices.
	/// </summary>
	public void ConfigureProductState(string[] skusNames, List<GooglePurchase> purchases)
	{
		for (int i = 0; i < purchases.Count; i++)
		{
			string message = "CLAIM";

			if (skusNames[0] == purchases[i].productId)
			{ 
				txt_state_plus.text = message; 
				
				btn_pack_plus.onClick.RemoveAllListeners();
				btn_pack_plus.onClick.AddListener( () => StartConsume(RSP.InAppId.inAppOne) );
				
			}else if (skusNames[1] == purchases[i].productId)
			{ 
				txt_state_small.text = message;

				btn_pack_small.onClick.RemoveAllListeners();
				btn_pack_small.onClick.AddListener( () => StartConsume(RSP.InAppId.inAppTwo) );
				
			}else if (skusNames[2] == purchases[i].productId)
			{ 
				txt_state_medium.text = message;

				btn_pack_medium.onClick.RemoveAllListeners();
				btn_pack_medium.onClick.AddListener( () => StartConsume(RSP.InAppId.inAppThree) );
				
			}else if (skusNames[3] == purchases[i].productId)
			{ 
				txt_state_large.text = message;

				btn_pack_large.onClick.RemoveAllListeners();
				btn_pack_large.onClick.AddListener( () => StartConsume(RSP.InAppId.inAppFour) );
			}
		}
	}	

	void OnShowPopupStore()
	{
		popStoreUI.Init();
	}

	//Metodo principal para comprar una inApp con Billing
	#region METODO DE COMPRA
	public void StartBuy( RSP.InAppId id )
	{
		// The sound plays only when an audio clip is available.
		if (btnBuyInApp.IsAvalible()) BWGameUtilities.PlaySound.PlayOneShot(btnBuyInApp.GetAudio());

		// The purchase is handed to the in-app manager with "store" as its source. The analytics
		// event below is sent however the purchase ends.
		inAppsManager.inAppsPurchase(id, "store");

		if (id == RSP.InAppId.inAppOne)
		{
			RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.BTN_STORE_IN_APP_1);
		}
		else if (id == RSP.InAppId.inAppTwo)
		{
			RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.BTN_STORE_IN_APP_2);
		}
		else if (id == RSP.InAppId.inAppThree)
		{
			RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.BTN_STORE_IN_APP_3);
		}
		else if (id == RSP.InAppId.inAppFour)
		{
			RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.BTN_STORE_IN_APP_4);
		}
	}

	//Ejecucion del consumo de compra de una inApp (Si el usuario no ha consumido este item)
	public void StartConsume(RSP.InAppId id)
	{
		currentInAppId = id;

		if(id == RSP.InAppId.inAppOne)
		{
			// The coins animation starts from the tapped pack button. An id outside the four packs
			// leaves the source and amount from the previous claim.
			coinsBag.m_coinsSource = btn_pack_plus.gameObject.transform as RectTransform;
			currentCoinsAmountForAnim = 2000;

		}else if(id == RSP.InAppId.inAppTwo)
		{
			coinsBag.m_coinsSource = btn_pack_small.gameObject.transform as RectTransform;
			currentCoinsAmountForAnim = 12000;

		}else if(id == RSP.InAppId.inAppThree)
		{
			coinsBag.m_coinsSource = btn_pack_medium.gameObject.transform as RectTransform;
			currentCoinsAmountForAnim = 30000;

		}else if(id == RSP.InAppId.inAppFour)
		{
			coinsBag.m_coinsSource = btn_pack_large.gameObject.transform as RectTransform;
			currentCoinsAmountForAnim = 70000;
		}

		// The loading overlay stays up until onApiInAppComplete hides it, on either result.
		parentLoadingAPI.SetActive(true);
		APIDataBase_Ctrl.GetApiInApp_Req((int)id, onApiInAppComplete);
	}

	void onApiInAppComplete(bool status, string message)
	{
		// This flag is cleared on success and on failure alike.
		appFocusManager.onIosInAppsProcess = false;

		// The purchase is consumed only after the server accepts the claim. On failure it stays
		// unconsumed and the button keeps its claim handler.
		if(status)
		{
			//Enviando inApp a consumir
			inAppsManager.Consume(currentInAppId);

			parentLoadingAPI.SetActive(false);
			popStoreUI.HidePopupStore();
			coinsBag.AddCoins(currentCoinsAmountForAnim, 0.5f, null);

			// Waits for the coins animation before refreshing the status.
			StartCoroutine( UpdateStatus() );
		}
		else
		{
			parentLoadingAPI.SetActive(false);
			DDebug.Log( "Error al tratar de actualizar status STOREHOME. " + message );
		}
	}

	private IEnumerator UpdateStatus()
	{
		yield return new WaitForSeconds(2f);

			// The new status is applied only after the 2-second wait, and then every home view is
			// redrawn from it.
			CurrSession_persist.userData.status = CurrSession_persist.newUserStatus;
		home_ctrl.UpdateAllViews();
	}

	/// <summary>
	/// Reverses ConfigureProductState for one pack: the label goes back to "BUY" and the button
	/// back to StartBuy.
	/// </summary>
	public void RestoreButton(RSP.InAppId id)
	{
		string message = "BUY";

		if(id == RSP.InAppId.inAppOne)
		{ 
			txt_state_plus.text = message; 
			
			btn_pack_plus.onClick.RemoveAllListeners();
			btn_pack_plus.onClick.AddListener( () => StartBuy(RSP.InAppId.inAppOne) );
			
		}else if(id == RSP.InAppId.inAppTwo)
		{ 
			txt_state_small.text = message;

			btn_pack_small.onClick.RemoveAllListeners();
			btn_pack_small.onClick.AddListener( () => StartBuy(RSP.InAppId.inAppTwo) );
			
		}else if(id == RSP.InAppId.inAppThree)
		{ 
			txt_state_medium.text = message;

			btn_pack_medium.onClick.RemoveAllListeners();
			btn_pack_medium.onClick.AddListener( () => StartBuy(RSP.InAppId.inAppThree) );
			
		}else if(id == RSP.InAppId.inAppFour)
		{ 
			txt_state_large.text = message;

			btn_pack_large.onClick.RemoveAllListeners();
			btn_pack_large.onClick.AddListener( () => StartBuy(RSP.InAppId.inAppFour) );
		}
	}
	#endregion

	//Metodos para adquirir un sobre.
	#region METODOS SOBRES PROMO

	#region ENVELOPE INFO
	private void GetEnvelopeInfoStore()
	{
		//Adquirir informacion de los sobres promociones
		for (int i = 0; i < uiEnvelopeProms.Count; i++) 
		{
			// Slots whose envelope code is 0 are skipped. promotionEnvelopes must have at least as
			// many entries as uiEnvelopeProms. A view whose lookup fails keeps its previous info.
			if( CurrSession_persist.userData.userStore.promotionEnvelopes[i].envelope.code != 0 )
			{
				var userEnvelop = CurrSession_persist.userData.userStore.promotionEnvelopes[i].envelope;
				int envOpenId 	= userEnvelop.openId;

				RSP.EnvelopInfo_smodel envelopInfo = new RSP.EnvelopInfo_smodel();
				if( CurrSession_persist.GetStoreEnvelopInfo(envOpenId, out envelopInfo) )
				{
					RSP.EnvelopeTag envTag = (RSP.EnvelopeTag)envelopInfo.gameEnvelopeInfo.code;

					uiEnvelopeProms[i].envelopeInfo = envelopInfo;
				}
			}
		}
	}
	#endregion

	#region COMPRAR SOBRE PROMOCIONAL
	private void OnOpenEnvelopeFromStore(RSP.EnvelopInfo_smodel envelopInfo)
	{
		m_lastEnvelopeInfo = envelopInfo;

		// Without enough funds only the no-coins popup opens and no request is sent.
		if (CurrSession_persist.HaveEnoughFunds(m_lastEnvelopeInfo.gameEnvelopeInfo.purchaseCost)) 
		{
			// The envelope content is shown and filled before the server answers.
			// OnRequestOpenEnvelopComplete initializes it only on success.
			openEnvelopCtrl.ShowEnvelopContent();

			DDebug.Log("StoreCtrl: ID sobre gratis  " + m_lastEnvelopeInfo.userEnvelopeInfo.openId, LorbeNix.DColor.Brown_Chocolate);
			APIDataBase_Ctrl.EnvelopOpen_Req(m_lastEnvelopeInfo.userEnvelopeInfo.openId, Api4.EnvelopAction.Open, m_lastEnvelopeInfo.gameEnvelopeInfo.purchaseCost, OnRequestOpenEnvelopComplete);
			DDebug.Log("StoreCtrl: Comprando sobre...  ", LorbeNix.DColor.Brown_Chocolate);
			
			openEnvelopCtrl.SetEnvelopOpenedInfo(m_lastEnvelopeInfo);
		} 
		else 
		{
			noCoinsUI.Init();
		}
	}

	//Evento on response of open request API
	void OnRequestOpenEnvelopComplete(bool status, string message)
	{
		DDebug.Log("StoreCtrl: SobreAbierto: " + message, LorbeNix.DColor.Brown_Chocolate);
		
		if(status)
		{
			// On success the opened envelope is initialized and the home views are refreshed.
			openEnvelopCtrl.Init();
			home_ctrl.UpdateAllViews();
			RSPGameAnalytics_EventNames.NewDesignEventWithCategory(RSPGameAnalytics_EventNames.BTN_ENVELOPE_OPEN_FREE);
		}
		else
		{
			if (UI_persist.onAlertMessage != null) 
			{
				// The retry runs the whole purchase again with the stored envelope, funds check
				// included. With no alert subscriber, a failure shows nothing.
				UI_persist.onAlertMessage("Failed to connect to server. Verify your connection.", ()=>OnOpenEnvelopeFromStore(m_lastEnvelopeInfo));
			}
		}
	}
	#endregion

	#endregion
}
