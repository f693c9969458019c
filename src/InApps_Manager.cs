/*
 * Runs Google Play in-app billing through Prime31 for four coin packs and reports completed
 * purchases to GameAnalytics. A single instance survives scene loads, and Init starts billing.
 * Each success callback subscribes the handlers for the next stage, so inventory is queried only
 * once billing is supported, and purchase and consume handlers exist only after the inventory
 * query succeeds. Inventory prices and ownership are pushed to both the home store and the popup
 * store views. A purchase goes from inAppsPurchase to the purchase callback to
 * storeHome_ctrl.StartConsume, and a successful consume restores the product's button in both
 * views.
 */
using System;
using System.Collections.Generic;
using RSP;
using UnityEngine;
using Prime31;
using GameAnalyticsSDK;

public class InApps_Manager : MonoBehaviour  
{
    public  Home_Ctrl homeCtrl;
    public AnalyticsManager analyticsManager;
    public StoreHome_ctrl storeHome_ctrl;
    public UIPopupStore_view popUp_store_ctrl;
    public AppFocusManager appFocusManager;

    //test prime31

    private static string PRODUCT_ID_STORE_VIDEO =  "android.test.purchased" ; 
    private static string PRODUCT_ID_STORE_SMALL =  "com.welratra.readysetparty.coins.0" ;
    private static string PRODUCT_ID_STORE_MEDIUM =  "com.welratra.readysetparty.coins.1" ;
    private static string PRODUCT_ID_STORE_LARGE =  "com.welratra.readysetparty.coins.2" ;
    private static string PRODUCT_ID_STORE_PLUS =  "com.welratra.readysetparty.coins.3" ;

    private static string LICENSE_KEY =  "YOUR_GOOGLE_PLAY_LICENSE_KEY" ;

    /// <summary>
    /// Store product id requested by the latest inAppsPurchase call; it stays empty when the id
    /// matches none of the four packs.
    /// </summary>
    private string product_code=string.Empty;

    //bool de control del inAppsMAanager
    private bool canPurchase = true;


    /// <summary>
    /// Sku details from the last successful inventory query, read when a purchase completes to
    /// report its price and currency.
    /// </summary>
    private List<Prime31.GoogleSkuInfo> skusInfo;

	//agregado 24 noviembre el boton que inicia el proceso de compra
	private string btn_buy_source=string.Empty;


    public static InApps_Manager instance;

    public static InApps_Manager Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Keeps the first instance as the singleton and destroys the game object of any later copy
    /// before it looks anything up. The surviving object is kept across scenes, and its view and
    /// focus references are filled with the first object of each type found in the loaded scene.
    /// </summary>
    void Awake()
    {
        if(instance != null && instance != this )
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        DontDestroyOnLoad(gameObject);
        appFocusManager = (AppFocusManager)FindObjectOfType(typeof(AppFocusManager));
        popUp_store_ctrl = (UIPopupStore_view)FindObjectOfType(typeof(UIPopupStore_view));
        storeHome_ctrl = ( StoreHome_ctrl)FindObjectOfType(typeof( StoreHome_ctrl));
        homeCtrl = (Home_Ctrl)FindObjectOfType(typeof(Home_Ctrl));
    }

    // Use this for initialization
    public void Init()
    {
        // Removing each handler before adding it keeps a repeated Init from subscribing it twice;
        // the same pattern is used for every event below.
        Prime31.GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        Prime31.GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;

        Prime31.GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        Prime31.GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;

        Prime31.GoogleIAB.init( LICENSE_KEY );
    }

    void billingSupportedEvent()
    {


        Prime31.GoogleIABManager.queryInventorySucceededEvent -=queryInventorySucceededEvent;
        Prime31.GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;

        Prime31.GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        Prime31.GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;

        var productsQuery = new string[]
        {
            PRODUCT_ID_STORE_VIDEO,
            PRODUCT_ID_STORE_PLUS,
            PRODUCT_ID_STORE_SMALL,
            PRODUCT_ID_STORE_MEDIUM,
            PRODUCT_ID_STORE_LARGE
        };
        // The video product is queried along with the four coin packs, but only the coin packs are
        // passed to the store views on success.
        Prime31.GoogleIAB.queryInventory( productsQuery );
    }

    void billingNotSupportedEvent( string error )
    {
        DDebug.Log( "billingNotSupportedEvent: " + error, null );
    }

    void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
    {
        DDebug.Log(string.Format( "queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count ));
        Debug.Log(purchases);
        Debug.Log(skus);
        //SHOWING VALUES OBTAINED FROM SERVERS
        var orderedProd = new string[]
        {            
            PRODUCT_ID_STORE_PLUS,
            PRODUCT_ID_STORE_SMALL,
            PRODUCT_ID_STORE_MEDIUM,
            PRODUCT_ID_STORE_LARGE
        };
        skusInfo = skus;
        // orderedProd lists the packs in the same order as the inAppOne to inAppFour mapping used
        // by inAppsPurchase and Consume; both store views receive the same prices and ownership
        // state.
        storeHome_ctrl.ConfigureProductsPrices( orderedProd, skus );
        storeHome_ctrl.ConfigureProductState( orderedProd, purchases);

        popUp_store_ctrl.ConfigureProductsPrices( orderedProd, skus );
        popUp_store_ctrl.ConfigureProductState( orderedProd, purchases);

        // Purchase and consume handlers are attached only here, so a purchase started before a
        // successful inventory query gets no callback in this class.
        Prime31.GoogleIABManager.purchaseSucceededEvent -= inAppsPurchasedProduct;
        Prime31.GoogleIABManager.purchaseFailedEvent -= InAppsPurchasedProductFailed;

        Prime31.GoogleIABManager.purchaseSucceededEvent += inAppsPurchasedProduct;
        Prime31.GoogleIABManager.purchaseFailedEvent += InAppsPurchasedProductFailed;

        Prime31.GoogleIABManager.consumePurchaseSucceededEvent -= InAppsConsumedProductSuccess;
        Prime31.GoogleIABManager.consumePurchaseFailedEvent -= InAppsConsumedProductFailed;

        Prime31.GoogleIABManager.consumePurchaseSucceededEvent += InAppsConsumedProductSuccess;
        Prime31.GoogleIABManager.consumePurchaseFailedEvent += InAppsConsumedProductFailed;

    }

    void queryInventoryFailedEvent( string error )
    {
        DDebug.Log( "queryInventoryFailedEvent: " + error );
    }

    //METODO PARA LLAMADA DE TRANSACCION
    public void inAppsPurchase(InAppId id, string source)
    {


        btn_buy_source = source;

        product_code = string.Empty;



        // inAppOne to inAppFour map to the PLUS, SMALL, MEDIUM and LARGE packs; the reverse
        // mappings in the purchase and consume callbacks must stay in step with this one.
        if (id == InAppId.inAppOne)
        {
            product_code = PRODUCT_ID_STORE_PLUS;
        }
        else if(id == InAppId.inAppTwo)
        {
            product_code = PRODUCT_ID_STORE_SMALL;
        }
        else if(id == InAppId.inAppThree)
        {
            product_code = PRODUCT_ID_STORE_MEDIUM;
        }
        else if(id == InAppId.inAppFour)
        {
            product_code = PRODUCT_ID_STORE_LARGE;
        }

        // The focus flag is cleared before the Google Play purchase flow opens and the app loses
        // focus.
        appFocusManager.validOutOfFocus = false ;
        Prime31.GoogleIAB.purchaseProduct( product_code);

    }

    void inAppsPurchasedProduct( GooglePurchase product )
    {

        DDebug.Log( "purchased item " + product.productId );


        var productsQuery = new string[]
        {
            PRODUCT_ID_STORE_PLUS,
            PRODUCT_ID_STORE_SMALL,
            PRODUCT_ID_STORE_MEDIUM,
            PRODUCT_ID_STORE_LARGE
        };

        List<GooglePurchase> purchasesList = new List<GooglePurchase>();

        purchasesList.Add(product);

     
        // A product id outside the four packs leaves the id as Default, which is still passed on
        // to StartConsume.
        InAppId id= InAppId.Default;

        if (product.productId == PRODUCT_ID_STORE_PLUS)
        {
            id = InAppId.inAppOne;
        }
        else if( product.productId == PRODUCT_ID_STORE_SMALL)
        {
            id = InAppId.inAppTwo;
        }
        else if(product.productId == PRODUCT_ID_STORE_MEDIUM)
        {
            id = InAppId.inAppThree;
        }
        else if(product.productId == PRODUCT_ID_STORE_LARGE)
        {
            id = InAppId.inAppFour;
        }


        //AGREGADO EN NOVIEMBRE 24 PARA BUSINESS ANALYTICS
        //CON GAME ANALYTICS
        try
        {
            // Find throws if the inventory query never succeeded, since skusInfo is then null; the
            // catch lets the consume step below run anyway.
            GoogleSkuInfo prodInfo = skusInfo.Find(a => a.productId == product.productId);
            if (prodInfo != null)
            {
                // The price string is stripped of "$", spaces and "." and then "," becomes the
                // decimal point, so "$4,99" becomes "4.99". In a culture that reads "." as the
                // decimal point, this parses to 4.99 and rounds up to 5 for the business event.
                string simplePrice = prodInfo.price.Replace("$", string.Empty).Replace(" ", string.Empty).Replace(".", string.Empty).Replace(",", ".");
                float realPrice = float.Parse(simplePrice);
                int decimalPrice = Mathf.CeilToInt(realPrice);
                // The button source saved by inAppsPurchase is sent along with the order id and
                // signature of this purchase.
                GameAnalytics.NewBusinessEventGooglePlay(prodInfo.priceCurrencyCode, decimalPrice, "coins", prodInfo.productId, btn_buy_source,
                    product.orderId, product.signature);
            }
        }
        catch (Exception err)
        {
            DDebug.Log("EXCETION_INAPPMANAGER " + err);
        }


        DDebug.Log("GONNA_START_CONSUME");
        // Runs whether or not the analytics report succeeded.
        storeHome_ctrl.StartConsume(id);
    }


    void InAppsPurchasedProductFailed( string message, int response )
    {

        DDebug.Log( "InApps: Failed. " + message);

        // The alert is shown only if some listener has subscribed to UI_persist.onAlertMessage.
        if (UI_persist.onAlertMessage != null)
            UI_persist.onAlertMessage.Invoke("Failed to connect to server. Verify your connection.",null);

    }


    /// <summary>
    /// Maps the id back to its product id and asks Google Play to consume it; an id outside the
    /// four packs sends an empty product id.
    /// </summary>
    public void Consume(InAppId id)
    {
        string prod = string.Empty;

        if (id == InAppId.inAppOne)
        {
            prod = PRODUCT_ID_STORE_PLUS;
        }
        else if (id == InAppId.inAppTwo)
        {
            prod = PRODUCT_ID_STORE_SMALL;
        }
        else if (id == InAppId.inAppThree)
        {
            prod = PRODUCT_ID_STORE_MEDIUM;
        }
        else if (id == InAppId.inAppFour)
        {
            prod = PRODUCT_ID_STORE_LARGE;
        }
      
        Prime31.GoogleIAB.consumeProduct( prod );
    }

    void InAppsConsumedProductSuccess(GooglePurchase product)
    {
        InAppId id=InAppId.Default;

        DDebug.Log("producto consumido exitosamente");

        if (product.productId == PRODUCT_ID_STORE_PLUS)
        {
            id = InAppId.inAppOne;
        }
        else if (product.productId == PRODUCT_ID_STORE_SMALL)
        {
            id = InAppId.inAppTwo;
        }
        else if (product.productId == PRODUCT_ID_STORE_MEDIUM)
        {
            id = InAppId.inAppThree;

        }
        else if (product.productId == PRODUCT_ID_STORE_LARGE)
        {
            id = InAppId.inAppFour;
        }

        // Both store views get the restored button, matching the two views set up on inventory
        // success.
        storeHome_ctrl.RestoreButton(id);
        popUp_store_ctrl.RestoreButton(id);
    }

    void InAppsConsumedProductFailed(string message)
    {
        DDebug.Log("InApp: Consumed failed. " + message);

        // Shows the same alert as a failed purchase.
        if (UI_persist.onAlertMessage != null)
            UI_persist.onAlertMessage.Invoke("Failed to connect to server. Verify your connection.",null);
    }
}
