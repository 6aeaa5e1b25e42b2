using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Zalvitor;

// Cash packs and the item economy, as the popups drive them (the popups themselves need their scene).
public class EconomyTests : GameTest
{
	Player player;

	// A first start without a save, as MainMenu does it, with the scene objects the item code finds by
	// name: AdManager, the bubble control and the character.
	void StartGame()
	{
		new GameObject { name = "BubbleControl" }.AddComponent<BalloonReminder>();
		new GameObject { name = "Character" };
		InitializeGame();
		Game.Instance.CreatePlayer();
		Game.Instance.Data.DoNotAllowSave = false;
		player = Game.Instance.Player;
	}

	string SavePath
	{
		get { return Path.Combine(DataPath, Game.Instance.LatestUserInfo.UserId + "_wts.xml"); }
	}

	XmlElement Saved(string xpath)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(SavePath);
		return (XmlElement)doc.SelectSingleNode(xpath);
	}

	[Fact]
	public void PackBoughtUnpaidGivesNothingAndPaidGivesItsCash()
	{
		StoreStandIn.AddProduct("cash_pack_small", "Cash Pack (Football)", "0,99 €");
		StoreStandIn.AddProduct("cash_pack_large", "Cash Chest (Football)", "3,99 €");
		StoreStandIn.AddProduct("coins_pack_small", "Coin Bag (Football)", "0,99 €");
		StoreStandIn.AddProduct("coins_pack_large", "Coin Chest (Football)", "3,99 €");
		StartGame();
		IAPManager iap = Game.Instance.IAPManager;

		// What PurchasePacksPopup lists: every store product, with its pack's icon.
		Product[] products = iap.GetProducts().all;
		Assert.Equal(new[] { "cash_pack_small", "cash_pack_large", "coins_pack_small", "coins_pack_large" },
			products.Select(p => p.definition.id));
		Assert.Equal(new[] { "cash", "cash", "coins", "coins" },
			products.Select(p => iap.GetCorrespondingIAPItem(p.definition.id).icon));

		int cashChanges = 0;
		player.CashChanged += (s, e) => cashChanges++;
		iap.BuyProductID("cash_pack_small");
		Assert.Equal(2, player.Cash);
		Assert.Equal(0, cashChanges);
		Assert.False(File.Exists(SavePath));

		StoreStandIn.PayNextPurchase();
		iap.BuyProductID("cash_pack_small");
		Assert.Equal(12, player.Cash);
		Assert.Equal(1000, player.Coins);
		Assert.Equal(1, cashChanges);
		Assert.Equal("12", Saved("/GameData/Player").GetAttribute("Cash"));
	}

	[Fact]
	public void NothingIsBoughtBeforeTheStoreHasInitialized()
	{
		StartGame();
		Assert.Null(Game.Instance.IAPManager.GetProducts());

		StoreStandIn.PayNextPurchase();
		Game.Instance.IAPManager.BuyProductID("cash_pack_small");
		Assert.Equal(2, player.Cash);
	}

	[Fact]
	public void PurchasedAndUnlockedItemsAreOwnedInTheirStateAndSaved()
	{
		StartGame();
		ItemListDefinition bottle = Game.Instance.GetItemByName("Water bottle");
		ItemListDefinition uniform = Game.Instance.GetItemByName("Uniform 1");

		// PurchaseItemPopup's coins button: pay, then PurchaseItem.
		player.Nrg = 50f;
		player.AlterCoins(-bottle.PriceInCoins);
		PurchaseItemPopup.PurchaseItem(bottle, true);
		Assert.Equal(75f, player.Nrg);
		Assert.Equal(980, player.Coins);
		Assert.True(player.IsItemOwned("Water bottle"));
		Assert.Equal(ItemListDefinition.ItemState.EUnlocked, bottle.state);

		// UnlockItemPopup's cash button, and a challenge reward, unlock through UnlockItem.
		Assert.False(player.IsItemOwned("Uniform 1"));
		UnlockItemPopup.UnlockItem(uniform);
		Assert.True(player.IsItemOwned("Uniform 1"));
		Assert.Equal(ItemListDefinition.ItemState.EAvailable, uniform.state);

		Assert.Equal("75", Saved("/GameData/Player").GetAttribute("Energy"));
		Assert.Equal("980", Saved("/GameData/Player").GetAttribute("Coins"));
		Assert.Equal(((int)ItemListDefinition.ItemState.EUnlocked).ToString(), Saved("//Gear[@Name='Water bottle']").GetAttribute("State"));
		Assert.Equal(((int)ItemListDefinition.ItemState.EAvailable).ToString(), Saved("//Gear[@Name='Uniform 1']").GetAttribute("State"));
	}

	[Fact]
	public void DayUnlockItemUnlocksOnlyLockedItems()
	{
		StartGame();
		ItemListDefinition slalom = Game.Instance.GetItemByName("Slalom");
		ItemListDefinition oldBall = Game.Instance.GetItemByName("Old Football");
		ItemListDefinition bottle = Game.Instance.GetItemByName("Water bottle");

		Day.UnlockItem(slalom);
		Assert.Equal(ItemListDefinition.ItemState.EAvailable, slalom.state);
		Assert.True(player.IsItemOwned("Slalom"));

		Day.UnlockItem(oldBall);
		Assert.Equal(ItemListDefinition.ItemState.EInUse, oldBall.state);

		// A locked energy item is unlocked for sale, not made available: each one is bought.
		bottle.state = ItemListDefinition.ItemState.ELocked;
		Day.UnlockItem(bottle);
		Assert.Equal(ItemListDefinition.ItemState.EUnlocked, bottle.state);
		Assert.True(player.IsItemOwned("Water bottle"));
	}

	[Fact]
	public void EnergyStaysFullWhileConsumptionIsOffAndComesBackAfter()
	{
		StartGame();
		player.Nrg = 40f;

		// The tutorial turns consumption off and back on with the energy it had.
		player.DisableEnergyConsumption();
		Assert.Equal(100f, player.Nrg);
		player.AddEnergy(-10f);
		Assert.Equal(100f, player.Nrg);

		player.EnableEnergyConsumption(40f);
		Assert.Equal(40f, player.Nrg);
		player.AddEnergy(-50f);
		Assert.Equal(0f, player.Nrg);
		player.AddEnergy(150f);
		Assert.Equal(100f, player.Nrg);
	}

	[Fact]
	public void WornBallGoesBackOnSaleAndTheOldFootballReturns()
	{
		StartGame();
		ItemListDefinition leather = Game.Instance.GetItemByName("Leather Football");
		UnlockItemPopup.UnlockItem(leather);
		// Selected as a loaded save selects it (choosing it in the item menu needs the HUD).
		leather.state = ItemListDefinition.ItemState.EInUse;
		player.SelectedTrajectile = leather;
		Assert.Equal(0.1f, player.EffectiveSkill, 3);

		for (int kick = 0; kick < 19; kick++)
			player.UseTrajectileAndShoes();
		Assert.Equal(5f, leather.Condition);
		Assert.Same(leather, player.SelectedTrajectile);

		player.UseTrajectileAndShoes();
		Assert.Equal(100f, leather.Condition);
		Assert.Equal(ItemListDefinition.ItemState.EUnlocked, leather.state);
		Assert.Equal("Old Football", player.SelectedTrajectile.Name);
		Assert.Equal(0f, player.EffectiveSkill, 3);
	}
}
