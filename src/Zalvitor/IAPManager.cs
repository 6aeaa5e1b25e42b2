using UnityEngine;
using UnityEngine.Purchasing;

namespace Zalvitor
{
	/// <summary>
	/// The currency packs sold in the store, shown by PurchasePacksPopup when the player is short of
	/// coins or cash. Only a purchase the store reports as paid (ProcessPurchase) credits the
	/// player.
	/// </summary>
	public class IAPManager : IStoreListener
	{
		/// <summary>
		/// One pack: its store id, its icon under "icons/", and the coins and cash it gives.
		/// </summary>
		public class IAPItem
		{
			public string id;
			public string icon;
			public int coins;
			public int cash;

			public IAPItem(string id, string icon, int coins, int cash)
			{
				this.id = id;
				this.icon = icon;
				this.coins = coins;
				this.cash = cash;
			}
		}

		private static readonly IAPItem[] items = {
			new IAPItem("cash_pack_small", "cash", 0, 10),
			new IAPItem("cash_pack_large", "cash", 0, 50),
			new IAPItem("coins_pack_small", "coins", 1000, 0),
			new IAPItem("coins_pack_large", "coins", 5000, 0)
		};

		private IStoreController controller = null;

		public void Initialize()
		{
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (IAPItem item in items)
			{
				builder.AddProduct(item.id, ProductType.Consumable);
			}
			UnityPurchasing.Initialize(this, builder);
		}

		/// <summary>
		/// Null until the store has initialized.
		/// </summary>
		public ProductCollection GetProducts()
		{
			return controller != null ? controller.products : null;
		}

		/// <summary>
		/// Returns null for an id that is no pack of the game.
		/// </summary>
		public IAPItem GetCorrespondingIAPItem(string id)
		{
			foreach (IAPItem item in items)
			{
				if (item.id == id)
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// The store answers through ProcessPurchase or OnPurchaseFailed. Nothing is bought before
		/// the store has initialized.
		/// </summary>
		public void BuyProductID(string id)
		{
			if (controller == null)
			{
				Debug.Log("IAPManager.BuyProductID: store not initialized");
				return;
			}
			controller.InitiatePurchase(id);
		}

		// - IStoreListener -
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			this.controller = controller;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log("IAPManager.OnInitializeFailed: " + error);
		}

		/// <summary>
		/// A paid purchase: the pack's coins and cash go to the player, and the game is saved.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			IAPItem item = GetCorrespondingIAPItem(e.purchasedProduct.definition.id);
			if (item == null)
			{
				Debug.Log("IAPManager.ProcessPurchase: unknown product " + e.purchasedProduct.definition.id);
				return PurchaseProcessingResult.Complete;
			}

			if (item.coins > 0)
			{
				Game.Instance.Player.AlterCoins(item.coins);
			}
			if (item.cash > 0)
			{
				Game.Instance.Player.AlterCash(item.cash);
			}
			Game.Instance.SaveGameData();

			return PurchaseProcessingResult.Complete;
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			Debug.Log("IAPManager.OnPurchaseFailed: " + product.definition.id + " " + reason);
		}
	}
}
