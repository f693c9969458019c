/*
 * Sends Unity Analytics custom events for the game's pages, button choices and coin or category
 * metrics. Event names live in public string fields hidden from the Inspector.
 * MarkEventWithCategory sends any of them with the player's current category from
 * CurrSession_persist attached. The bet and coin helpers pick which name to send and then call it.
 * InAppSpecialPromo is a separate serializable holder that groups store products under one title.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Serializable so Unity can store it and show it in the Inspector; it pairs a category title with
/// the RSP.InApp_smodel products listed under it.
/// </summary>
[System.Serializable]
public class InAppSpecialPromo{

	public string titleCategory;
	public List<RSP.InApp_smodel> inApps;

}


public class AnalyticsManager : MonoBehaviour {

	//EVENTOS PARA ANALYTICS
	//PAGEVIEWS
	[HideInInspector]
	public string EVENT_PAGE_LOGIN = "rsp.page.login";
	[HideInInspector]
	public string EVENT_PAGE_REGISTER = "rsp.page.register";

	[HideInInspector]
	public string EVENT_PAGE_HOME = "rsp.page.home";
	[HideInInspector]
	public string EVENT_PAGE_BETPANEL = "rsp.page.bet";
	[HideInInspector]
	public string EVENT_PAGE_STOREPANEL = "rsp.page.store";
	[HideInInspector]
	public string EVENT_PAGE_GAMEPLAY = "rsp.page.gameplay";
	[HideInInspector]
	public string EVENT_PAGE_INFOCATEGORY = "rsp.page.infocategory";
	[HideInInspector]
	public string EVENT_PAGE_SUMMARY_RESULT_WIN = "rsp.page.summary.result.win";
	[HideInInspector]
	public string EVENT_PAGE_SUMMARY_COINS_WIN = "rsp.page.summary.coins.win";
	[HideInInspector]
	public string EVENT_PAGE_SUMMARY_EXP_WIN = "rsp.page.summary.exp.win";
	[HideInInspector]
	public string EVENT_PAGE_SUMMARY_RESULT_LOSE = "rsp.page.summary.result.lose";
	[HideInInspector]
	public string EVENT_PAGE_SUMMARY_COINS_LOSE = "rsp.page.summary.coins.lose";
	[HideInInspector]
	public string EVENT_PAGE_SUMMARY_EXP_LOSE = "rsp.page.summary.exp.lose";

	//BTN_SELECTIONS
	[HideInInspector]
	public string EVENT_BTN_STORE_OPTION_SUCCESS_VIDEO = "rsp.btn.store.option.success.video";
	[HideInInspector]
	public string EVENT_BTN_STORE_OPTION_SUCCESS_1 = "rsp.btn.store.option.success.1";
	[HideInInspector]
	public string EVENT_BTN_STORE_OPTION_SUCCESS_2 = "rsp.btn.store.option.success.2";
	[HideInInspector]
	public string EVENT_BTN_STORE_OPTION_SUCCESS_3 = "rsp.btn.store.option.success.3";
	[HideInInspector]
	public string EVENT_BTN_STORE_OPTION_FAIL_VIDEO = "rsp.btn.store.option.fail.video";
	[HideInInspector]
	public string EVENT_BTN_STORE_OPTION_FAIL_1 = "rsp.btn.store.option.fail.1";
	[HideInInspector]
	public string EVENT_BTN_STORE_OPTION_FAIL_2 = "rsp.btn.store.option.fail.2";
	[HideInInspector]
	public string EVENT_BTN_STORE_OPTION_FAIL_3 = "rsp.btn.store.option.fail.3";
	[HideInInspector]
	public string EVENT_BTN_BET_OPTION_FREE = "rsp.btn.bet.option.free";
	[HideInInspector]
	public string EVENT_BTN_BET_OPTION_2 = "rsp.btn.bet.option.2";
	[HideInInspector]
	public string EVENT_BTN_BET_OPTION_3 = "rsp.btn.bet.option.3";
	[HideInInspector]
	public string EVENT_BTN_BET_OPTION_4 = "rsp.btn.bet.option.4";
	[HideInInspector]
	public string EVENT_BTN_BET_NOMONEY = "rsp.btn.bet.notmoney";

	//METRICS EVENTS
	[HideInInspector]
	public string EVENT_COINS_50 = "rsp.coins.50";
	[HideInInspector]
	public string  EVENT_COINS_1000 = "rsp.coins.1000";
	[HideInInspector]
	public string EVENT_CATEGORY_CHANGE_UP = "rsp.category.up";
	[HideInInspector]
	public string EVENT_CATEGORY_CHANGE_DOWN = "rsp.category.down";


	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Sends eventName as a custom event with one parameter, "category", whose value is the literal
	/// prefix "category" joined to the session's categoryName, so a category named Gold is sent as
	/// "categoryGold". It reads CurrSession_persist.userData.status on every call, so that session
	/// data must be loaded first.
	/// </summary>
	public void MarkEventWithCategory(string eventName) {

		string currEvent = eventName;

		Dictionary<string,object> eventMarker = new Dictionary<string, object> ();
		eventMarker.Add ("category","category"+CurrSession_persist.userData.status.categoryName);
	
		Analytics.CustomEvent(currEvent, eventMarker);

	}

	public void MarkEventBetSelected(int bet) {

		// Bets 1 to 4 map to the free, second, third and fourth bet-option events; any other value
		// sends nothing.
		switch (bet) {

		case 1:
			MarkEventWithCategory (EVENT_BTN_BET_OPTION_FREE);
			break;
		case 2:
			MarkEventWithCategory (EVENT_BTN_BET_OPTION_2);
			break;
		case 3:
			MarkEventWithCategory (EVENT_BTN_BET_OPTION_3);
			break;
		case 4:
			MarkEventWithCategory (EVENT_BTN_BET_OPTION_4);
			break;
		}

	}

	public void MarkEventCoinsChange() {

		int currCoins = CurrSession_persist.userData.status.totalCoins;

		// Only the two ends of the range are reported: 50 coins or fewer sends the low event, 1000
		// or more sends the high one, and a balance such as 300 sends nothing.
		if (currCoins <= 50) {
			MarkEventWithCategory (EVENT_COINS_50);
		} else if (currCoins >= 1000) {
			MarkEventWithCategory (EVENT_COINS_1000);
		}

	}
		

}
