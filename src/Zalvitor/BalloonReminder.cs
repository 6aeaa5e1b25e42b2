/*
 * Shows a speech bubble above the player's head suggesting an item to buy when energy or the
 * condition of the equipped trajectile or shoes drops past fixed levels. The hint and reset
 * methods only raise pending request flags. Update turns one of those flags into a visible bubble,
 * but only after the gap since the last bubble has elapsed and while the player is idle or
 * shooting. Showing and hiding run through the bubble's animation: its in and out events start the
 * visible timer and the gap timer. Both timers count down in one-second ticks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace Zalvitor
{
	public class BalloonReminder : MonoBehaviour
	{

		/// <summary>
		/// Both durations are counted in ticks of the one-second InvokeRepeating timers.
		/// </summary>
		private const int VISIBLE_DURATION = 5;
		private const int DELAY_BEFORE_NEXT_REMINDER = 30;

		/// <summary>
		/// used marks a level that has already been reported, so staying below it does not report
		/// it again.
		/// </summary>
		private class ConditionThreshold
		{
			public int value;
			public bool used;
			public ConditionThreshold(int value)
			{
				this.value = value;
			}
		}

		private int visibleDuration = VISIBLE_DURATION;

		private GameObject balloon;
		private Image icon;
		private Animator animator;
		/// <summary>
		/// Zero means the gap has passed; Update only shows a new reminder when this is zero.
		/// </summary>
		private int delayBeforeNextReminder;

		private List<ConditionThreshold> energyThresholds = new List<ConditionThreshold>();
		private List<ConditionThreshold> trajectileWearingThresholds = new List<ConditionThreshold>();
		private List<ConditionThreshold> shoesWearingThresholds = new List<ConditionThreshold>();

		/// <summary>
		/// Pending requests are set by the hint and reset methods and cleared by Update when it
		/// picks an item.
		/// </summary>
		private bool trajectileWornRequest;
		private bool shoesWornRequest;
		private bool energyRunningOutRequest;

		public ItemListDefinition currentItem;

		private GameObject inventory;
		private InventoryList inventoryList;

		private bool forcedEnergyReminder;

		// Use this for initialization
		void Start ()
		{
			energyThresholds.Add(new ConditionThreshold(50));
			energyThresholds.Add(new ConditionThreshold(30));
			energyThresholds.Add(new ConditionThreshold(20));
			energyThresholds.Add(new ConditionThreshold(5));
		
			trajectileWearingThresholds.Add(new ConditionThreshold(20));
			trajectileWearingThresholds.Add(new ConditionThreshold(10));
			trajectileWearingThresholds.Add(new ConditionThreshold(5));

			shoesWearingThresholds.Add(new ConditionThreshold(20));
			shoesWearingThresholds.Add(new ConditionThreshold(10));
			shoesWearingThresholds.Add(new ConditionThreshold(5));


			balloon = GameObject.Find("HUD/Canvas/Common/Bubble");
			balloon.GetComponent<Button>().onClick.AddListener(delegate { OnClick(balloon); });
			icon = balloon.transform.FindChild("Cloud/Icon").GetComponent<Image>();
			animator = balloon.GetComponent<Animator>();
			balloon.SetActive(false);
		}

		private void OnClick(GameObject balloon)
		{
			// Clicking opens the purchase popup for the suggested item, if one was found, and then
			// hides the bubble early.
			if (currentItem != null) {
				Game.Instance.PopupManager.PurchaseItemPopup.Populate(currentItem);
				Game.Instance.PopupManager.PurchaseItemPopup.SetVisible(true);
			}

			SetVisible(false);
			StopTimer();
		}

		private void StartBubbleTimer()
		{
			visibleDuration = VISIBLE_DURATION;
			// The first tick fires after 0.001s, so the counter reaches 0 on the fifth tick, about
			// four seconds after the bubble has appeared.
			InvokeRepeating("DurationTimer", 0.001F, 1F);
		}

		private void StopTimer()
		{
			visibleDuration = 0;
			CancelInvoke("DurationTimer");
		}

		private void StopDelayTimer()
		{
			delayBeforeNextReminder = 0;
			CancelInvoke("DelayTimer");
		}

		private void DelayTimer()
		{
			delayBeforeNextReminder--;
			if (delayBeforeNextReminder == 0) {
				StopDelayTimer();
			}
		}

		public void Disable() {
			ForcedHide();
			enabled = false;
		}

		public void Enable() {
			enabled = true;
			StartDelayTimer();
		}

		private void DurationTimer()
		{
			visibleDuration--;
			if (visibleDuration == 0) {
				StopTimer();
				SetVisible(false);
			}
		}

		private void StartDelayTimer()
		{
			// Thirty ticks with an almost immediate first one put the next reminder about 29
			// seconds after the bubble is gone.
			delayBeforeNextReminder = DELAY_BEFORE_NEXT_REMINDER;
			balloon.SetActive(false);
			InvokeRepeating("DelayTimer", 0.001F, 1F);
		}

		public void SetVisible(bool value)
		{
			Debug.Log("BalloonReminder.SetVisible: " + value);
			// Showing only activates the object, and the timers start from the animation events.
			// Hiding plays the HideBubble animation rather than deactivating the object directly.
			if (value) {
				delayBeforeNextReminder = DELAY_BEFORE_NEXT_REMINDER;
				balloon.SetActive(true);
			} else {
				animator.SetTrigger(Animator.StringToHash("HideBubble"));
			}
		}

		public void ForcedHide() {
			StopTimer();
			StopDelayTimer();
			balloon.SetActive(false);
		}

		/// <summary>
		/// Marks every level the current value already sits at or below as reported, so none of
		/// them fires again. A request is raised at once if any level is below, e.g. condition 8
		/// marks 10 and 5 but not 20.
		/// </summary>
		public void ResetTrajectileThresholds(ItemListDefinition trajectile)
		{
			trajectileWornRequest = false;

			foreach (ConditionThreshold threshold in trajectileWearingThresholds) {
				if (trajectile.Condition <= threshold.value) {
					threshold.used = true;
					trajectileWornRequest = true;
				} else {
					threshold.used = false;
				}
			}
		}

		public void ResetEnergyThresholds()
		{
			energyRunningOutRequest = false;

			foreach (ConditionThreshold threshold in energyThresholds) {
				if (Game.Instance.Player.Nrg <= threshold.value) {
					threshold.used = true;
					energyRunningOutRequest = true;
				} else {
					threshold.used = false;
				}
			}
		}

		public void ResetShoesThresholds(ItemListDefinition shoes)
		{
			shoesWornRequest = false;

			foreach (ConditionThreshold threshold in shoesWearingThresholds) {
				if (shoes.Condition <= threshold.value) {
					threshold.used = true;
					shoesWornRequest = true;
				} else {
					threshold.used = false;
				}
			}
		}

		public void TrajectileUsedHint(ItemListDefinition trajectile)
		{
			// While the forced energy reminder is on, or a request is already pending, the hint
			// does nothing.
			if (forcedEnergyReminder) {
				return;
			}

			if (trajectileWornRequest) {
				return;
			}

			foreach (ConditionThreshold threshold in trajectileWearingThresholds) {
				// Only the first newly reached level fires per call; a level that was used is
				// released once the value is back above it, so it can fire again after a refill.
				if (!threshold.used && trajectile.Condition <= threshold.value) {
					threshold.used = true;
					trajectileWornRequest = true;
					break;
				} else if (threshold.used && trajectile.Condition > threshold.value) {
					threshold.used = false;
				}
			}
		}

		public void ShoesUsedHint(ItemListDefinition shoes)
		{
			if (forcedEnergyReminder) {
				return;
			}

			if (shoesWornRequest) {
				return;
			}

			foreach (ConditionThreshold threshold in shoesWearingThresholds) {
				if (!threshold.used && shoes.Condition <= threshold.value) {
					threshold.used = true;
					shoesWornRequest = true;
					break;
				} else if (threshold.used && shoes.Condition > threshold.value) {
					threshold.used = false;
				}
			}
		}

		public void EnergyUsedHint(float energy)
		{
			if (forcedEnergyReminder) {
				return;
			}

			if (energyRunningOutRequest) {
				return;
			}

			// Levels are checked from highest to lowest. Energy dropping straight to 25 fires 50
			// on one call; once Update consumes that, the next call fires 30. A rise above a used
			// level releases it again.
			foreach (ConditionThreshold threshold in energyThresholds) {
				if (!threshold.used && energy <= threshold.value) {
					threshold.used = true;
					energyRunningOutRequest = true;
					break;
				} else if (threshold.used && energy > threshold.value) {
					threshold.used = false;
				}
			}
		}

		/// <summary>
		/// Prefers a random unlocked item that can be bought by watching ads. Otherwise it takes
		/// the first unlocked item the player can afford at the highest such price, and for energy
		/// falls back to the named bottle. It returns null when nothing matches.
		/// </summary>
		private ItemListDefinition GetObjectByCategory(Category.Type type)
		{
			Category category = Game.Instance.GetCategory(type);

			List<ItemListDefinition> adPurchasableItems =
				category.items.Where(x =>
				                           x.state == ItemListDefinition.ItemState.EUnlocked &&
				                           x.CanUseAdsToPurchase &&
				                           x.NumberOfAdsToWatchToPurchase > 0).ToList();

			if (adPurchasableItems.Count > 0) {
				int randomIndex = UnityEngine.Random.Range(0, adPurchasableItems.Count);
				return adPurchasableItems[randomIndex];
			} else {
				List<ItemListDefinition> affordableItems =
					category.items.Where(x =>
					                           x.state == ItemListDefinition.ItemState.EUnlocked &&
					                           x.PriceInCoins <= Game.Instance.Player.Coins).ToList();

				if (affordableItems.Count > 0) {
					ItemListDefinition itemWithMaxPrice = affordableItems.WhereMax(i => i.PriceInCoins);
					return affordableItems.First(x => x.PriceInCoins == itemWithMaxPrice.PriceInCoins);
				}

				if (type == Category.Type.EEnergy) {
					return category.GetItemByName("Water bottle");
				}
			}

			return null;
		}

		public void ForceEnergyReminder(bool enabled)
		{
			// Forced mode bypasses both the delay and the player-state check, and it keeps the
			// bubble tracking the head until it is turned off.
			forcedEnergyReminder = enabled;
			if (enabled) {
				currentItem = GetObjectByCategory(Category.Type.EEnergy);
				icon.sprite = Resources.Load<Sprite>("icons/" + currentItem.Image);

				if (!balloon.activeSelf) {
					SetVisible(true);
				}

				// The pending energy request is cleared so the bubble does not show again as soon
				// as forced mode ends.
				energyRunningOutRequest = false;
			} else {
				SetVisible(false);
			}
		}
		
		// Update is called once per frame
		void Update()
		{
			if (!enabled)
				return;

			if (forcedEnergyReminder) {
				SetBalloonViewportPoint();
				return;
			}

			if (balloon.activeSelf) {
				SetBalloonViewportPoint();
				return;
			} else if (delayBeforeNextReminder == 0) {
				// Requests are served one per bubble in priority order: energy, then balls, then
				// shoes. The chosen flag is cleared even when no item is found.
				if (Game.Instance.PlayerGameObject.GetComponent<Character>().ActiveState == Character.State.EIdle ||
				    Game.Instance.PlayerGameObject.GetComponent<Character>().ActiveState == Character.State.EShooting) {

					currentItem = null;
					if (energyRunningOutRequest) {
						currentItem = GetObjectByCategory(Category.Type.EEnergy);
						energyRunningOutRequest = false;
					} else if (trajectileWornRequest) {
						currentItem = GetObjectByCategory(Category.Type.EBalls);
						trajectileWornRequest = false;
					} else if (shoesWornRequest) {
						currentItem = GetObjectByCategory(Category.Type.EShoes);
						shoesWornRequest = false;
					}

					if (currentItem != null) {
						icon.sprite = Resources.Load<Sprite>("icons/" + currentItem.Image);
						SetVisible(true);
					}
				}
			}
		}

		private void SetBalloonViewportPoint()
		{
			//calculate position
			var mainCamera = GameObject.Find("Scene/Main Camera");
			// Viewport coordinates run from 0 to 1, and setting both anchors to the same point
			// pins the bubble over the head.
			Vector3 vpPos = 
				mainCamera.GetComponent<Camera>().WorldToViewportPoint(Game.Instance.PlayerGameObject.GetComponent<Character>().GetHeadTransform().position);
			balloon.GetComponent<RectTransform>().anchorMin = vpPos;
			balloon.GetComponent<RectTransform>().anchorMax = vpPos;
		}

		//event receiver method
		public void BubbleOutEvent()
		{
			// Reached after the hide animation; this starts the gap before the next reminder.
			StartDelayTimer();
		}

		//event receiver method
		public void BubbleInEvent()
		{
			StartBubbleTimer();
		}
	}
}
