/*
 * Shows one shop item and sells it for coins, for cash or for a number of watched ads. Populate
 * must run before the popup is used, because every button handler reads the item it stores.
 * SetVisible subscribes the ad-loaded handler while the popup is open and removes it on close.
 * Coin and cash purchases either open the packs popup when funds fall short or pay and then call
 * the static PurchaseItem, which grants the item and saves. The ad path subscribes to the
 * ad-closed event on each click and counts down the ads still owed until the item is granted.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace Zalvitor
{
		public class PurchaseItemPopup
		{
				GameObject frame;
				MainLogic mainLogic;
				private Text title;
				private Image contentImage;
				private Text description;
				private Text coins;
				private Text cash;
				private Button coinsButton;
				private Button cashButton;
				private Button adButton;
			
				/// <summary>
				/// The item currently shown, set by Populate. Its NumberOfAdsToWatchToPurchase is
				/// decremented directly as ads finish.
				/// </summary>
				private ItemListDefinition data;
				private GameObject adButtonObject;
				private GameObject skill;

				private GameObject energy;
				private GameObject earn;

				public PurchaseItemPopup (MainLogic ml)
				{
						mainLogic = ml;
						frame = GameObject.Find ("HUD/Canvas/Purchase/PurchaseItemPopup");
						skill = frame.transform.FindChild ("Frame/ContentArea/Layout/Skill").gameObject;
						skill.SetActive (false);
			
						energy = frame.transform.FindChild ("Frame/ContentArea/Layout/Energy").gameObject;
						energy.SetActive (false);

						earn = frame.transform.FindChild ("Frame/ContentArea/Layout/Coins").gameObject;
						earn.SetActive (false);

						GameObject close = frame.transform.FindChild ("Frame/Close").gameObject;
						close.GetComponent<Button> ().onClick.AddListener (() => {
								OnClose (close);
						});

						GameObject coinsObject = frame.transform.FindChild ("Frame/ButtonLayout/Coins").gameObject;
						coinsButton = coinsObject.GetComponent<Button> ();
						coinsButton.onClick.AddListener (() => {
								OnCoinsButtonClicked (coinsObject);
						});

						GameObject cashObject = frame.transform.FindChild ("Frame/ButtonLayout/Cash").gameObject;
						cashButton = cashObject.GetComponent<Button> ();
						cashButton.GetComponent<Button> ().onClick.AddListener (() => {
								OnCashButtonClicked (cashObject);
						});
						
						adButtonObject = frame.transform.FindChild ("Frame/ButtonLayout/Ad").gameObject;
						adButton = adButtonObject.GetComponent<Button> ();
						adButton.GetComponent<Button> ().onClick.AddListener (() => {
								OnAdButtonClicked (adButtonObject);
						});

						title = frame.transform.FindChild ("Frame/Title/Name").GetComponent<Text> ();
						contentImage = frame.transform.FindChild ("Frame/ContentArea/Image").GetComponent<Image> ();
						description = frame.transform.FindChild ("Frame/Description").GetComponent<Text> ();
						coins = frame.transform.FindChild ("Frame/ButtonLayout/Coins/Price/Description").GetComponent<Text> ();
						cash = frame.transform.FindChild ("Frame/ButtonLayout/Cash/Price/Description").GetComponent<Text> ();

						frame.SetActive (false);
				}

				/// <summary>
				/// Subscribes before showing the ad so the close callback is not missed;
				/// PurchaseAdClosed removes this subscription when it runs.
				/// </summary>
				private void OnAdButtonClicked (GameObject button)
				{
						Game.Instance.AdManager.purchaseAdClosedListener += PurchaseAdClosed;
						Game.Instance.AdManager.ShowPurchaseAd ();
				}



				/// <summary>
				/// Runs only while the popup is visible, because SetVisible adds and removes this
				/// handler. When an ad has loaded, it enables the ad button to match current
				/// availability, or hides the button if no ads are still owed.
				/// </summary>
				private void PurchaseAdLoaded (object sender, EventArgs e)
				{
						Debug.Log ("PurchaseItemPopup.PurchaseAdLoaded: " + data.NumberOfAdsToWatchToPurchase);
						if (data.NumberOfAdsToWatchToPurchase > 0) {
								Util.SetButtonEnabled (adButtonObject, Game.Instance.AdManager.PurchaseAdAvailability ());
								adButtonObject.transform.FindChild ("Price/Description").GetComponent<Text> ().text = data.NumberOfAdsToWatchToPurchase.ToString ();
						} else {
								Debug.Log ("Hiding ad button, NumberOfAdsToWatchToPurchase is zero");
								adButtonObject.SetActive (false);
						}
			
				}

				private void PurchaseAdClosed (object sender, EventArgs e)
				{
						Debug.Log ("PurchaseAdClosed: " + data.Name);


						// Each closed ad counts as one watched ad. For example, with 2 owed, the
						// first close leaves 1 and updates the label. The second close reaches 0,
						// which hides the button, grants and selects the item, and closes the
						// popup. If the count is already 0, nothing is granted.
						if (data.NumberOfAdsToWatchToPurchase > 0) {
								data.NumberOfAdsToWatchToPurchase--;
								Debug.Log ("NumberOfAdsToWatchToPurchase: " + data.NumberOfAdsToWatchToPurchase);
								adButtonObject.transform.FindChild ("Price/Description").GetComponent<Text> ().text = data.NumberOfAdsToWatchToPurchase.ToString ();
								if (data.NumberOfAdsToWatchToPurchase == 0) {
										Debug.Log ("Hiding ad button, no more ads to watch");
										adButtonObject.SetActive (false);
										PurchaseItem (data, true);
										SetVisible (false);
								} else {
										Util.SetButtonEnabled (adButtonObject, Game.Instance.AdManager.PurchaseAdAvailability ());
								}
						}

						// Removes the subscription added by OnAdButtonClicked, whichever branch
						// ran above.
						Game.Instance.AdManager.purchaseAdClosedListener -= PurchaseAdClosed;
				}

				private void OnCoinsButtonClicked (GameObject button)
				{
						// If funds are short of the price, the packs popup opens and this popup
						// stays open. Otherwise the price is deducted first and the item is
						// granted. For example, 40 coins against a price of 50 opens the packs
						// popup; 50 against 50 pays and leaves 0.
						if (Game.Instance.Player.Coins < data.PriceInCoins) {
								Game.Instance.PopupManager.PurchasePacksPopup.SetVisible (true);
						} else {
								Game.Instance.Player.AlterCoins (-data.PriceInCoins);
								PurchaseItem (data, true);
								SetVisible (false);
						}
				}

				/// <summary>
				/// Static, so other code can grant an item without going through this popup.
				/// Ownership is added only when the item is not already owned, so buying again does
				/// not duplicate it, and condition is reset to 100 either way. Energy items keep
				/// their state; their sound plays and EnergyIncrease is added only while energy is
				/// below 100. The game is saved on every call.
				/// </summary>
				public static void PurchaseItem (ItemListDefinition data, bool select)
				{
						if (!Game.Instance.Player.IsItemOwned (data.Name)) {
								Game.Instance.Player.AddOwnedItem (data);
						}
						data.Condition = 100f;
						if (data.state != ItemListDefinition.ItemState.EInUse && data.category != Category.Type.EEnergy)
								data.state = ItemListDefinition.ItemState.EAvailable;
						if (data.category == Category.Type.EEnergy && Game.Instance.Player.Nrg < 100f) {
								Game.Instance.SoundHandler.play (data.UseSound, 1, false, false);
								Game.Instance.Player.AddEnergy (data.EnergyIncrease);	
								Game.Instance.BalloonReminder.ResetEnergyThresholds();
						}
						if (select) {
								
							data.ItemSelected ();
						}
						Game.Instance.SaveGameData ();
				}


				private void OnCashButtonClicked (GameObject button)
				{
						// Same flow as the coins button, checked and charged against the player's
						// cash and PriceInCash.
						if (Game.Instance.Player.Cash < data.PriceInCash) {
								Game.Instance.PopupManager.PurchasePacksPopup.SetVisible (true);
						} else {
								Game.Instance.Player.AlterCash (-data.PriceInCash);
								PurchaseItem (data, true);
								SetVisible (false);
						}
				}

				/// <summary>
				/// Rebinds every label and button to the given item. It does not activate the
				/// frame, so SetVisible(true) is still needed to show it.
				/// </summary>
				public void Populate (ItemListDefinition data)
				{
						this.data = data;
						this.title.text = data.Name;
						this.description.text = data.Description;
						this.coins.text = data.PriceInCoins.ToString ();
						this.cash.text = data.PriceInCash.ToString ();
						this.contentImage.sprite = Resources.Load<Sprite>("icons/" + data.Image);

						// A price of 0 hides that payment button; an item priced only in coins
						// shows no cash option.
						if (data.PriceInCoins > 0)
								coinsButton.gameObject.SetActive (true);
						else
								coinsButton.gameObject.SetActive (false);

						if (data.PriceInCash > 0)
								cashButton.gameObject.SetActive (true);
						else
								cashButton.gameObject.SetActive (false);

			
						skill.SetActive (false);
						energy.SetActive (false);
						skill.SetActive (true);

						// skillUpgrade is a fraction shown as a percentage, so 0.15 becomes "+15
						// %". EnergyIncrease below is shown as it is, so 20 becomes "+20 %".
						skill.transform.FindChild ("Value").GetComponent<Text> ().text = "+" + Convert.ToInt32 (data.skillUpgrade*100).ToString ()+" %";
			
						energy.SetActive (true);

						energy.transform.FindChild ("Value").GetComponent<Text> ().text = "+" + Convert.ToInt32 (data.EnergyIncrease).ToString ()+" %";

						earn.SetActive (true);
						
						earn.transform.FindChild ("Value").GetComponent<Text> ().text = "+" + Convert.ToInt32 (data.trainingRewardInCoins).ToString ();

						Debug.Log ("NumberOfAdsToWatchToPurchase: " + data.NumberOfAdsToWatchToPurchase);
						adButtonObject.transform.FindChild ("Price/Description").GetComponent<Text> ().text = data.NumberOfAdsToWatchToPurchase.ToString ();
						// The ad option appears only when ads are still owed and the cloud service
						// reports online. If no purchase ad is loaded, one is requested, and
						// PurchaseAdLoaded updates the button when it arrives.
						if (data.NumberOfAdsToWatchToPurchase == 0) {
								adButton.gameObject.SetActive (false);
						} else if (Game.Instance.CloudService.currentNetworkState == CloudService.NetworkState.EOnline) {
								adButton.gameObject.SetActive (true);
								bool adAvailability = Game.Instance.AdManager.PurchaseAdAvailability ();
								Util.SetButtonEnabled (adButton.gameObject, adAvailability);
								if (!Game.Instance.AdManager.purchaseAd.IsLoaded ()) {
										Game.Instance.AdManager.RequestPurchaseAd ();
								}
						} else {
								adButton.gameObject.SetActive (false);
						}

				}

				private void OnClose (GameObject button)
				{
						SetVisible (false);
				}

				/// <summary>
				/// Hiding removes the ad-loaded handler, so a load that arrives after closing does
				/// not run PurchaseAdLoaded; showing adds the handler again.
				/// </summary>
				public void SetVisible (bool value)
				{
						if (!value) {
								Game.Instance.AdManager.purchaseAdLoadedListener -= PurchaseAdLoaded;
						} else {
								Game.Instance.AdManager.purchaseAdLoadedListener += PurchaseAdLoaded;
						}
						frame.SetActive (value);
				}



		}


}
