/*
 * Shows one offer item in a popup and carries out its purchase or redemption. ShowOffer fills the
 * image and the button text, copies the timer and button panel layout from the item, logs
 * analytics and, for expiring offers, starts a half-second UpdateTime loop that closes the popup
 * when time runs out. OnActionClicked runs one of two cloud-script chains, an in-app purchase with
 * server validation or an external-link offer. Each outcome pops the popup, and a success also
 * pushes the reward popup. The previous and next buttons call ShowOffer again on the same
 * instance, so the purchaseInProgress flag and the repeating invoke are state shared across
 * offers.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameEngineMenuOfferPopup : Menu {
	public Text labelButton;

	public Text labelTime;

	public Image imageOffer;

	public RectTransform panelTime;

	public RectTransform panelButton;

	public GameEngineOfferItem offerItem;

	/// <summary>
	/// Reset on every ShowOffer and set when the action button is pressed. While it is set,
	/// UpdateTime no longer closes the popup on expiry, so a countdown that ends mid-purchase
	/// leaves the popup open while the callbacks are pending.
	/// </summary>
	private bool purchaseInProgress;

	public Button buttonPrev;

	public Button buttonNext;

	/// <summary>
	/// The popup may already be open when this runs, for example through OnNextOfferClicked, so
	/// every panel, label and timer is reset here rather than only on first open.
	/// </summary>
	public void ShowOffer (GameEngineOfferItem offerItem_, bool requestedFromOfferButton)
	{
		string price = null;

		purchaseInProgress = false;

		offerItem = offerItem_;

		// Menu location data plus the button flag are passed to the item's OnOfferShow; the flag
		// also picks which analytics event is sent below.
		Dictionary<string, object> extras = new Dictionary<string, object>();
		GameEngineMenuManager.AddMenuLocationData(extras);
		extras.Add("RequestedFromOfferButton", requestedFromOfferButton);

		offerItem.OnOfferShow(extras);

		imageOffer.sprite = offerItem.spriteImage;

		if (requestedFromOfferButton) {
			GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Offer:PopupFromButton:" + offerItem.itemID);
		} else {
			GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Offer:PopupAutomatically:" + offerItem.itemID);
		}

		// Sent in both cases, on top of the source-specific event above.
		GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Offer:Popup:" + offerItem.itemID);

		// price

		if (!string.IsNullOrEmpty (offerItem._catalogItem.Container.KeyItemId)) {
			// The price comes from the store product named by the catalog container's key item id.
			// If there is no id or no product, price stays null and the #PRICE# placeholder is
			// left in the text.
			GameEngineInAppPurchaseProduct product = GameEngineSingleton<GameEngineInAppPurchase>.Instance.GetProductByIdentifier(offerItem._catalogItem.Container.KeyItemId);
			if (product != null) {
				price = product.formattedPrice;
			}
		}

		string text = offerItem.stringButtonTemplate;

		// Example: a template "BUY #PRICE#" with formattedPrice "$1.99" becomes "BUY $1.99".
		if (price != null) {
			text = text.Replace("#PRICE#", price);
		}

		labelButton.text = text;

		// time

		panelTime.anchorMin = offerItem.rectTime.anchorMin;
		// Anchors, pivot, position and colors come from the item's rectTime, so each offer places
		// its own timer panel.
		panelTime.anchorMax = offerItem.rectTime.anchorMax;
		panelTime.pivot = offerItem.rectTime.pivot;
		panelTime.anchoredPosition = offerItem.rectTime.position;

		panelTime.GetComponent<Image>().color = offerItem.rectTime.colorBackground;

		labelTime.color = offerItem.rectTime.colorText;

		// button

		panelButton.anchorMin = offerItem.rectButton.anchorMin;
		panelButton.anchorMax = offerItem.rectButton.anchorMax;
		panelButton.pivot = offerItem.rectButton.pivot;
		panelButton.anchoredPosition = offerItem.rectButton.position;

		panelButton.GetComponent<Image>().color = offerItem.rectButton.colorBackground;

		labelButton.color = offerItem.rectButton.colorText;

		// Re-enabled on every show; UpdateTime hides it again when the item sets hideTimer.
		labelTime.gameObject.SetActive(true);

		// Cancelling first keeps repeating invokes from stacking when the player switches between
		// offers.
		CancelInvoke("UpdateTime");
		if (offerItem.Expires()) {
			panelTime.gameObject.SetActive(true);
			
			InvokeRepeating("UpdateTime", 0, 0.5f);
			
			// The direct call fills the label right away instead of waiting for the first invoke.
			UpdateTime();
		} else {
			panelTime.gameObject.SetActive(false);
		}

		// Rebuilds both panels now so they size to the new texts in this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(panelButton);
		LayoutRebuilder.ForceRebuildLayoutImmediate(panelTime);

		int count = GameEngineSingleton<PlayerAccount>.Instance.GetCountOffers();
		
		// The previous and next buttons appear only when the player has at least two offers.
		buttonPrev.gameObject.SetActive(count > 1);
		buttonNext.gameObject.SetActive(count > 1);
	}

	public void UpdateTime ()
	{
		if (offerItem.hideTimer) {
			labelTime.gameObject.SetActive(false);
		} else {
			labelTime.gameObject.SetActive(true);
		}

		string text;
		// ExpireTimeLeft returns false once the offer has expired. If a purchase is in progress,
		// the method falls through and formats whatever text it produced.
		if (!offerItem.ExpireTimeLeft(out text) && !purchaseInProgress) {
			GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
			menuManager.PopMenu(false);
			labelTime.text = "EXPIRED";
			return;
		}

		labelTime.text = offerItem.stringTimeTemplate.Replace("#TIME#", text);
	}

	public override void OnMenuOpen ()
	{
		base.OnMenuOpen ();
	}
	
	public override void OnMenuOpened ()
	{
		base.OnMenuOpened ();
	}

	public override void UpdateAutoplay ()
	{
		base.UpdateAutoplay ();

		// Random.Range over ints excludes 100, so five of the hundred values (0 to 4) pass: a 5%
		// chance per call to dismiss the popup.
		if (Random.Range(0, 100) < 5) {
			OnBackClicked();
		}
	}

	public override void OnMenuClosed ()
	{		
		base.OnMenuClosed ();
	}
	
	public override void OnMenuClose ()
	{
		// Stops the countdown so UpdateTime cannot pop a menu after this one has closed.
		CancelInvoke("UpdateTime");
		
		base.OnMenuClose ();
	}

	public void OnBackClicked ()
	{
		// The item is told the offer was ignored before the popup is removed.
		offerItem.OnOfferIgnored();

		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		menuManager.PopMenu(false);
	}

	/// <summary>
	/// Either name may be null to skip that sink. Both sinks read unlockInAppItem, which is why
	/// this is only called from the in-app branch. Example: analytics "Purchased", item "A", in-app
	/// "B" gives the event "Offer:Purchased:A_B", valued at the purchase price.
	/// </summary>
	public void WriteOfferEvent (string analytics, string playfabEvent, Dictionary<string, object> additionalEntries = null)
	{
		if (analytics != null) {
			GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Offer:" + analytics + ":" + offerItem.itemID + "_" + offerItem.unlockInAppItem.itemID, offerItem.unlockInAppItem.catalogPrices.purchasePrice);
		}

		if (playfabEvent != null) {
			Dictionary<string, object> body = new Dictionary<string, object>();
			body.Add("ItemID", offerItem.itemID);
			body.Add("InApp", offerItem.unlockInAppItem.itemID);
			
			if (additionalEntries != null) {
				foreach (string key in additionalEntries.Keys) {
					var value = additionalEntries[key];
					// Values are stored as strings. A key equal to ItemID or InApp makes
					// Dictionary.Add throw.
					body.Add(key, value.ToString());
				}
			}
			
			GameEngineMenuManager.AddMenuLocationData(body);
			
			GameEngineSingleton<PlayerAccount>.Instance.WritePlayerEvent(playfabEvent, body);
		}
	}

	public void OnActionClicked ()
	{
		// Set before any other check so the expiry timer cannot close the popup during either
		// flow.
		purchaseInProgress = true;

		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);

		if (!offerItem.IsEligible()) {
			menuManager.PopMenu(true);
			return;
		}

		// Chain: PurchaseOffer cloud script, then the store purchase, then the PurchasedOffer
		// validation, then the reward popup. Each failure logs its own event, hides the spinner
		// and pops the popup.
		if (offerItem.unlockInAppItem != null) {		
			ShowSpinner(null, -1);
			
			WriteOfferEvent("PurchaseRequest", "player_offer_purchasing");
			
			GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("PurchaseOffer", new Dictionary<string, object>() { { "ItemId", offerItem.itemID }, { "InAppItem", offerItem.unlockInAppItem.itemID } },
			                                                               (purchaseRequestResult, purchaseRequestResultArguments) =>
			{		
				// The PurchaseOffer result is not inspected; any success callback goes straight to
				// the store purchase.
				GameEngineSingleton<PlayerAccount>.Instance.PurchaseItem(offerItem.unlockInAppItem, (result) => {
					WriteOfferEvent("Purchased", "player_offer_validating");

					panelSpinner.labelText.text = "VALIDATING PURCHASE...";

					GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("PurchasedOffer", new Dictionary<string, object>() { { "ItemId", offerItem.itemID } },
					                                                               (resultPurchasedOffer, resultArguments) =>
					{
						HideSpinner();
				
						// Popped before the result check, so the popup closes on both outcomes.
						menuManager.PopMenu(true);

						// Only an explicit false counts as failure; a missing Result key is
						// treated as redeemed. The value is parsed from its string form.
						if (resultArguments.ContainsKey("Result")) {
							if (!bool.Parse(resultArguments["Result"].ToString())) {
								WriteOfferEvent("RedeemFailed", "player_offer_validate_failed");
								return;
							}
						}

						WriteOfferEvent("Redeemed", "player_offer_validate_success");

						// The title and item are set after the push, on the reward popup now on
						// top.
						menuManager.PushMenu(menuManager.menuRewardPopup);
						menuManager.menuRewardPopup.labelTitle.text = "YOU GOT NEW STUFF!";
						
						menuManager.menuRewardPopup.ShowPurchasedItem(offerItem);
						
						GameEngineSingleton<PlayerAccount>.Instance.SpinUpdateConfigurations(() => {
						                                                                     }, (error) => {
						                                                                     });
					}, (error) => {
						WriteOfferEvent("RedeemFailed", "player_offer_validate_failed");

						HideSpinner();
				
						menuManager.PopMenu(true);
					});
				}, (error) => {
					// The body is built only when the error carries a message; otherwise null is
					// passed and no extra entries are logged.
					Dictionary<string, object> body = null;

					if (error != null && !string.IsNullOrEmpty(error.errorMessage)) {
						string errorMessage = error.errorMessage;
						body = new Dictionary<string, object>() {
							{ "ErrorMessage", errorMessage },
						};

						if (offerItem != null && offerItem.unlockInAppItem != null) {
							body.Add("UnlockInAppItem", offerItem.unlockInAppItem.itemID);
						} else {
							body.Add("UnlockInAppItem", "None");
						}
					}

					WriteOfferEvent("PurchaseFailed", "player_offer_purchasing_failed", body);

					menuManager.PopMenu(true);

					HideSpinner();
				});
			}, (errorRequest) => {
				WriteOfferEvent("PurchaseRequestFailed", "player_offer_purchase_request_failed");
				
				HideSpinner();
				
				menuManager.PopMenu(true);
			});
		} else if (!string.IsNullOrEmpty(offerItem.actionURL)) {
			ShowSpinner(null, -1);

			Debug.Log("IsOfferCompleted");
			GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("IsOfferCompleted", new Dictionary<string, object>() { { "ItemId", offerItem.itemID } },
			                                                               (resultCompleted, resultArgumentsCompleted) =>
			{
				bool completed = false;

				if (resultArgumentsCompleted != null && resultArgumentsCompleted.ContainsKey("Completed")) {
					// The value is unboxed directly, so it must be a boxed bool.
					completed = (bool)resultArgumentsCompleted["Completed"];
				}

				if (!completed) {
					Debug.Log("IsOfferCompleted: false");

					Application.OpenURL(GameEngineSingleton<GameEngine>.Instance.MakeAffiliateLink(offerItem.actionURL));

					HideSpinner();

					menuManager.PopMenu(true);
				} else {
					Debug.Log("IsOfferCompleted: true");

					Debug.Log("PerformOffer");

					GameEngineSingleton<PlayerAccount>.Instance.ExecuteCloudScript("PerformOffer", new Dictionary<string, object>() { { "ItemId", offerItem.itemID } },
					                                                               (result, resultArguments) =>
					{
						// Defaults to true, so a missing Result key counts as redeemed.
						bool redeemed = true;

						if (resultArguments != null && resultArguments.ContainsKey("Result")) {
							redeemed = (bool)resultArguments["Result"];
						}

						Debug.Log("PerformOffer: " + redeemed);

						if (redeemed) {
							GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Offer:Redeemed:" + offerItem.itemID);

							HideSpinner();
							
							menuManager.PopMenu(true);

							menuManager.PushMenu(menuManager.menuRewardPopup);
							
							menuManager.menuRewardPopup.ShowPurchasedItem(offerItem);
							
							GameEngineSingleton<PlayerAccount>.Instance.SpinUpdateConfigurations(() => {
															                                     }, (error) => {
															                                     });
						} else {
							HideSpinner();
							
							menuManager.PopMenu(true);
							
							GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Offer:RedeemFailed:" + offerItem.itemID);
						}
					}, (error) => {
						GameEngineSingleton<GameEngineAnalytics>.Instance.DesignEvent("Offer:RedeemFailed:" + offerItem.itemID);

						Debug.Log("PerformOffer: error");

						HideSpinner();
						
						menuManager.PopMenu(true);
					});
				}
			}, (error) => {
				Debug.Log("IsOfferCompleted: error");

				HideSpinner();
				
				menuManager.PopMenu(true);

			});
		} else {
			// An item with neither an in-app unlock nor a URL just closes the popup.
			menuManager.PopMenu(true);
		}
	}

	public void OnNextOfferClicked ()
	{
		GameEngineOfferItem nextItem = GameEngineSingleton<PlayerAccount>.Instance.GetNextOffer(offerItem);

		// Null means there is nothing to move to: no click sound and no change.
		if (nextItem == null) {
			return;
		}
		
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		// When the list wraps to the same item, the click still plays but the popup is not
		// rebuilt.
		if (nextItem != offerItem) {
			ShowOffer(nextItem, true);
		}
	}
	
	public void OnPrevOfferClicked ()
	{
		GameEngineOfferItem prevItem = GameEngineSingleton<PlayerAccount>.Instance.GetPrevOffer(offerItem);
		
		// Same rules as OnNextOfferClicked, moving the other way.
		if (prevItem == null) {
			return;
		}
		
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		
		if (prevItem != offerItem) {
			ShowOffer(prevItem, true);
		}
	}
}
