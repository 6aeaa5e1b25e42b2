using UnityEngine;

namespace Zalvitor
{
		/// <summary>
		/// Holds the store product id on a pack button so the click handler can find which product
		/// to buy.
		/// </summary>
		public class PurchaseItemContainer : MonoBehaviour
		{

				public string id;
			
				// Use this for initialization
				void Start ()
				{
			
				}
			
				// Update is called once per frame
				void Update ()
				{
			
				}
		}
}
