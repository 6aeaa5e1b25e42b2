using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
public class ItemListDefinition
{
	/// <summary>
	/// Upper bound for Condition; new definitions start at full condition.
	/// </summary>
	public const float MAX_CONDITION = 100.0f;
	
    public string Name;
	public string Image;
    public string Text;
    public string ClassName;
    public string Prefab;
	public string Type = String.Empty;
	/// <summary>
	/// Kept as a string; "-1" is the default count.
	/// </summary>
	public string ObjectCount = "-1";
	public int Units;
	public string Material = String.Empty;
    public string TargetNode = String.Empty;
	public string Description = String.Empty;
    public float WearingPercentange;
	public int PriceInCoins;
	public int PriceInCash;
	public int UnlockPriceInCash;
	public int SortOrder;
    public bool Removable;
    public bool Wearable;
	public bool Purchasable;
	public float Condition = MAX_CONDITION;
	public string Level = String.Empty;
	public float EnergyIncrease;
	public float EnergyDecrease;
	public string UseSound = String.Empty;
	
	// Bonus settings.
	public int trainingRewardInCoins;
	public float powerGain;
	public float accuracyGain;
	
	// Cloning settings.
	public bool Cloneable;
	
	// Visibility settings.
	public bool Hidden;
	
	// Progress calculation settings.
	public float skillUpgrade;
	public float powerUpgrade;
	
	// Tutorial settings.
	public bool HasCardReward;
	
	/*
	 * Ad settings.
	 */
	// Setting to control if this item can be purchased using ads.
	public bool CanUseAdsToPurchase;
	// How many ads to watch for successful shopping experience.
	public int NumberOfAdsToWatchToPurchase;
	
	/// <summary>
	/// -1 is the default when no unlock level is set.
	/// </summary>
	public int LevelNeededToUnlock = -1;
	public ItemState state = ItemState.ELocked;
	public Category.Type category;
	public Category.ListType ListType;
	public bool IsLocked;
	public GameObject gameObject;

	/// <summary>
	/// Lifecycle of an item in a list: ELocked needs an unlock, EUnlocked (non-free) needs a
	/// purchase, EAvailable can be equipped, EInUse is equipped.
	/// </summary>
	public enum ItemState
	{
		EInUse,
		EAvailable,
		EUnlocked,
		ELocked
	}
	
	public ItemListDefinition()
    {
    }
	
	public bool IsFree
	{
		get
		{
			// Free only when both prices are zero; an item with either price set counts as paid.
			return PriceInCash == 0 && PriceInCoins == 0;
		}
	}
	
	/// <summary>
	/// Equips, swaps or removes this item on the player according to its category and updates the
	/// UI of both the old and the new item. Returns whether a button should be created, which every
	/// path leaves false.
	/// </summary>
	public bool ItemSelected()
	{
		Debug.Log("ItemDefinition.ItemSelected: " + Name);

        bool createButton = false;
        bool wearingChanged = false;
		GameObject player = Game.Instance.PlayerGameObject;
		Character character = player.GetComponent<Character>();

		if (category == Category.Type.EUniforms)
		{
			// Uniforms only switch from an available item, and the current uniform is read without
			// a null check, so a uniform must always be selected.
			if (state == ItemState.EAvailable)
			{
				// Set existing item to be available (still).
				Game.Instance.Player.SelectedUniform.state = ItemState.EAvailable;
				Game.Instance.Player.SelectedUniform.ApplyStateToUI();
				
				// Set new item.
				state = ItemState.EInUse;
				Game.Instance.Player.SelectedUniform = this;

				Game.Instance.Player.ApplyUniform(character.gameObject, Material);

                wearingChanged = true;
                createButton = false;
            }
		}
		else if (category == Category.Type.EHats && (state == ItemState.EAvailable || state == ItemState.EInUse))
		{
			// As with the other wearables, only an available hat, or the one in use, is selected.
			// Remove existing hat.
			if (Game.Instance.Player.SelectedHat != null)
			{
				Game.Instance.Player.SelectedHat.state = ItemState.EAvailable;
				Game.Instance.Player.SelectedHat.ApplyStateToUI();
			}
			
			// No hat set? If we're unselecting our existing hat => Remove it.
			if (Game.Instance.Player.SelectedHat == this)
			{
				Game.Instance.Player.ApplyHat(character.gameObject, String.Empty, String.Empty);
				Game.Instance.Player.SelectedHat = null;
			}
			// Set selected hat.
			else
			{
				// Set new item.
				state = ItemState.EInUse;
				Game.Instance.Player.SelectedHat = this;
				
				Game.Instance.Player.ApplyHat(character.gameObject, Prefab, Material);
			}

            wearingChanged = true;
            createButton = false;
        }
		else if (category == Category.Type.EShoes)
		{
			Debug.Log(state);
			Debug.Log(Condition);
			// Shoes with zero condition cannot be equipped, and then nothing changes.
			if (state == ItemState.EAvailable && Condition > 0.0f)
			{
				// Set existing item to be available (still).
				Game.Instance.Player.SelectedShoes.state = ItemState.EAvailable;
				Game.Instance.Player.SelectedShoes.ApplyStateToUI();
				
				// Set new item a selected.
				state = ItemState.EInUse;
				Game.Instance.Player.SelectedShoes = this;
				Game.Instance.Player.SelectedShoes.ApplyStateToUI();
				
				Game.Instance.Player.ApplyShoes(character.gameObject, Material, TargetNode);

				// Reset thresholds based on selected shoe.
				Game.Instance.BalloonReminder.ResetShoesThresholds(this);

				GameMode.UpdateWearingUI();

				wearingChanged = true;
			}
            createButton = false;
		}
		else if (category == Category.Type.EBalls)
		{			
			// Reselecting the ball in use is accepted: the previous-ball reset runs on this same
			// item first, and it ends up in use again.
			if (state == ItemState.EAvailable || state == ItemState.EInUse)
			{
				// Set existing item to be available (still).
				Game.Instance.Player.SelectedTrajectile.state = ItemState.EAvailable;
				Game.Instance.Player.SelectedTrajectile.ApplyStateToUI();
				
				// Set new item a selected.
				state = ItemState.EInUse;
				Game.Instance.Player.SelectedTrajectile = this;
				Game.Instance.Player.SelectedTrajectile.ApplyStateToUI();
				
				// Reset thresholds based on selected Trajectile.
				Game.Instance.BalloonReminder.ResetTrajectileThresholds(this);
				
				// Do not destroy the items from our list.
				createButton = false;

                GameMode.UpdateWearingUI();
			}
		}
		else if (category == Category.Type.EGeneric)
		{
			// Generic gear toggles independently; several pieces can be in use at once.
			if (state == ItemState.EInUse)
			{
				Game.Instance.Player.RemoveGenericGear(character.gameObject, Prefab, TargetNode);
				state = ItemState.EAvailable;
			}
			else
			{
				Game.Instance.Player.ApplyGenericGear(character.gameObject, Prefab, TargetNode);
				state = ItemState.EInUse;

				Game.Instance.SoundHandler.play(UseSound, 1.0f, false, false);
			}
			
			// Do not destroy the items from our list.
			createButton = false;
		}
		
		// Refreshes this item's button after its state changed; buttons of other items are
		// refreshed in their own branches.
		ApplyStateToUI();
		
		if (wearingChanged)
		{
			Game.Instance.SoundHandler.play(UseSound, 1.0f, false, false);
			character.PlayGearUpAnimation();
		}

		return createButton;
	}
	
	/// <summary>
	/// Rebuilds the button's visuals from state: every overlay is reset first, then one branch
	/// switches on what applies. Does nothing when the item has no button.
	/// </summary>
	public void ApplyStateToUI()
	{
		Debug.Log("Applying to UI: " + state);
		Debug.Log("GameObject: " + gameObject);
		
		if (gameObject == null)
		{
			Debug.Log("GameObject is null");
			return;
		}
		
		GameObject lockFrame = gameObject.transform.FindChild("Lock").gameObject;
		GameObject lockImage = lockFrame.transform.FindChild("Image").gameObject;

		GameObject image = gameObject.transform.FindChild("Image").gameObject;
		GameObject progress = gameObject.transform.FindChild("Progress").gameObject;
		progress.SetActive(false);
		
		// Handle pricing?
		GameObject priceFrame = gameObject.transform.FindChild("Price").gameObject;
		GameObject hint = gameObject.transform.FindChild("Hint").gameObject;
		priceFrame.SetActive(false);
		hint.SetActive(false);
		
		// Handle visual states (reset).
		image.SetActive(true);
		lockImage.SetActive(false);
		lockFrame.SetActive(true);
		
		if (state == ItemState.ELocked)
		{
			image.SetActive(false);
			lockImage.SetActive(true);
			
			// Show unlock hint.
			hint.SetActive(true);
			hint.transform.FindChild("Value").GetComponent<Text>().text = "Unlock";
			
			// Handle pricing.
			gameObject.transform.FindChild("Price/Value").GetComponent<Text>().text = UnlockPriceInCash.ToString();
			priceFrame.SetActive(true);
		}
		else if (state == ItemState.EUnlocked && !IsFree)
		{
			image.SetActive(true);
			lockImage.SetActive(false);
			
			// If it's an energy item, we show buy hint because we don't use the click to buy..
			if (category == Category.Type.EEnergy)
			{
				hint.SetActive(false);
				priceFrame.SetActive(true);
				
				gameObject.transform.FindChild("Price/Value").GetComponent<Text>().text = PriceInCoins.ToString();
			}
			// else => Must be cash item => Show buy hint.
			else
			{
				hint.SetActive(true);
				hint.transform.FindChild("Value").GetComponent<Text>().text = "Buy";
			}
			
			GameObject levelFrame = gameObject.transform.FindChild("Level").gameObject;
			levelFrame.SetActive(false);
		}
		else if (state == ItemState.EAvailable)
		{
			GameObject levelFrame = gameObject.transform.FindChild("Level").gameObject;				
			levelFrame.SetActive(false);
			hint.SetActive(false);

			// Shoes and Balloons need a proper level value.
			if (category == Category.Type.EBalls || category == Category.Type.EShoes)
			{
				// Condition percentage shows only for items that wear, i.e. with a non-zero
				// WearingPercentange.
				if (!Mathf.Approximately(WearingPercentange, 0.0f))
				{
					progress.SetActive(true);
					progress.transform.FindChild("Value").GetComponent<Text>().text = Condition.ToString("F0") + " %";
				}
			}
			// We don't show levels for uniform and hats.
			else if (category == Category.Type.EUniforms || 
			         category == Category.Type.EHats)
			{
			}
			else if (category == Category.Type.EEnergy)
			{
				priceFrame.SetActive(true);
				priceFrame.transform.FindChild("Value").GetComponent<Text>().text = PriceInCoins.ToString();
			}

			gameObject.transform.FindChild("InUse").gameObject.SetActive(false);
			lockFrame.SetActive(false);
			image.SetActive(true);
			
			// If item can be unselected/removed - Hide "Used" text.
			if (Removable)
			{
				GameObject removeButton = gameObject.transform.FindChild("Used").gameObject;
				removeButton.SetActive(false);
			}
		}
		else if (state == ItemState.EInUse)
		{
			gameObject.transform.FindChild("InUse").gameObject.SetActive(true);
			
			// Shoes and balloons need a 'Condition' value.
			if (category == Category.Type.EBalls || category == Category.Type.EShoes)
			{
				if (!Mathf.Approximately(WearingPercentange, 0.0f))
				{
					progress.SetActive(true);
					progress.transform.FindChild("Value").GetComponent<Text>().text = Condition.ToString("F0") + " %";
				}
			}

			// If item can be unselected/removed - Show "Used" text.
			if (Removable)
			{
				GameObject removeButton = gameObject.transform.FindChild("Used").gameObject;
				removeButton.SetActive(true);
			}
		}
	}
}
}
