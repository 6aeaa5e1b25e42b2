/*
 * Shows a popup announcing a randomly chosen gift and credits it when the popup closes. Opening
 * rolls the gift type, sets the icon and amount text, and keeps the type in giftType; closing pays
 * out that type, resets it to none, hides the frame and tells the ad manager the award is
 * finished. The proceed button only asks the popup manager to hide the popup, so payment happens
 * in OnClosed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvitor
{
public class GiftAwardedFrame : DialogBase
{
	private enum GiftType
	{
		ENone,
		ECoins,
		ECash
	};
	
	private GiftType giftType;
	
	/*
	 * UI components.
	 */
	private GameObject frame;
	private GameObject gift;
	
	public GiftAwardedFrame ()
	{
		frame = GameObject.Find("HUD/Canvas/Training/PopupRoot/GiftAwardedPopup");
	
		gift = frame.transform.FindChild("ProceedButton/Content").gameObject;
		GameObject proceedButton = frame.transform.FindChild("ProceedButton").gameObject;
		proceedButton.GetComponent<Button>().onClick.AddListener(() => OnProceedButton(proceedButton));
		
		// Hide frame by default.
		frame.SetActive(false);
	}
	
	private void OnProceedButton(GameObject button)
	{
		Debug.Log("OnProceedButton");
		
		// Hide frame.
		Game.Instance.PopupManager.SetVisible(PopupManager.PopupType.EGiftAwardedPopup, false);
	}
	
	protected override void OnOpened()
	{
		// Determine what gift was awarded.
		int amount = 1;
		// The integer overload excludes the maximum, so random is 0 to 8: values 3 to 8 (six of
		// nine) give 100 coins, and 0 to 2 give 1 cash.
		int random = UnityEngine.Random.RandomRange(0, 9);
		giftType = GiftType.ENone;
		if (random > 2)
		{
			giftType = GiftType.ECoins;
			amount = 100;
			gift.transform.FindChild("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/coins");
		}
		else
		{
			giftType = GiftType.ECash;
			gift.transform.FindChild("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/cash");
		}
		gift.transform.FindChild("Amount").GetComponent<Text>().text = amount.ToString() + " pcs";
		
		// Show frame.
		frame.SetActive(true);
	}
	
	protected override void OnClosed()
	{
		// Distribute gift.
		if (giftType == GiftType.ECoins)
		{
			Game.Instance.Player.AlterCoins(100);
		}
		else if (giftType == GiftType.ECash)
		{
			Game.Instance.Player.AlterCash(1);
		}
		giftType = GiftType.ENone;
		
		frame.SetActive(false);
		
		// Alert AdManager that we're done watching the video.
		Game.Instance.AdManager.HandlePostGiftAwardActions();
	}
	
	public void SetVisible(bool visible)
	{
	}
}
}
