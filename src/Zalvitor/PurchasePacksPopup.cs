/*
 * Lists the store's in-app products as tappable pack entries and starts a purchase for the one
 * tapped. The list is rebuilt from IAPManager every time the popup is shown. The Closed event
 * fires only when the close button is used, not on other calls to SetVisible(false).
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using System;

namespace Zalvitor
{
		public class PurchasePacksPopup
	{
		public event EventHandler Closed;

		GameObject frame;
		
		public PurchasePacksPopup ()
		{
				this.frame = GameObject.Find( "HUD/Canvas/Purchase/PurchasePacksPopup") ;

				GameObject close = frame.transform.FindChild( "Frame/Close" ).gameObject ;
				close.GetComponent<Button>().onClick.AddListener(() => {OnClose( close ) ;} ) ;

				SetVisible( false ) ;
		}

		public void SetVisible( bool value )
		{
				frame.SetActive( value ) ;
				if (value) {
						Populate ();
				}
		}

		private void OnClose( GameObject button )
		{
			SetVisible( false ) ;
			if (Closed != null) {
					Closed (this, EventArgs.Empty);
			}
		}

		private void Populate( )
		{
				// Old entries are destroyed before new ones are added. Object.Destroy takes effect
				// at the end of the frame, so childCount and GetChild stay valid during this loop.
				Transform contentArea = this.frame.transform.FindChild( "Frame/PackList/ContentArea" ) ;
		    	for (int i = 0; i < contentArea.childCount; i++) 
				{
					Transform t = contentArea.GetChild(i);
		        	UnityEngine.Object.Destroy(t.gameObject);
		    	}

				ProductCollection products = Game.Instance.IAPManager.GetProducts();
				foreach (Product p in products.all) {
						GameObject go = UnityEngine.Object.Instantiate(Resources.Load( "UI/Packitem" )) as GameObject ;
						string title = p.metadata.localizedTitle;
						// Cuts the title before its first parenthesis, together with the character
						// just before it. For example, "Gold Pack (Game)" has "(" at index 10 and
						// becomes "Gold Pack". A parenthesis at index 0 or 1, or none at all,
						// keeps the whole title.
						int indexOfParentheses = title.IndexOf("(");
						if (indexOfParentheses > 1) {
								title = title.Substring(0, indexOfParentheses-1);
						}
						go.transform.FindChild( "Description/Title" ).GetComponent<Text>().text = title;
					IAPManager.IAPItem iapItem = Game.Instance.IAPManager.GetCorrespondingIAPItem(p.definition.id);
						GameObject iapImage = go.transform.FindChild( "Image" ).gameObject ;
					iapImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("icons/" + iapItem.icon);
					go.transform.FindChild( "Description/Image/Text" ).GetComponent<Text>().text = p.metadata.localizedPriceString ;
						
						// The product id is stored on the entry so that OnPurchase can read it
						// back from the clicked object.
						PurchaseItemContainer item = go.AddComponent<PurchaseItemContainer>();
						item.id = p.definition.id;
						
						go.GetComponent<Button>().onClick.AddListener(() => {OnPurchase( go ) ;} ) ;
						
						go.transform.SetParent( contentArea, false ) ;
				}
		}

		private void OnPurchase( GameObject go )
		{
			PurchaseItemContainer c = go.GetComponent<PurchaseItemContainer>();
			if (c != null) {
				Game.Instance.IAPManager.BuyProductID(c.id);
			}
		}
}
}
