// Stand-in for the store and billing SDK (not rebuilt). No market takes payment here: a market
// purchase is cancelled unless a test sets SoomlaStore.MarketPays. Balances are kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store
{
	public interface IStoreAssets
	{
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public abstract class VirtualItem
	{
		public string Name;
		public string Description;
		public string ItemId;

		protected VirtualItem(string name, string description, string itemId)
		{
			Name = name;
			Description = description;
			ItemId = itemId;
		}
	}

	public class VirtualCurrency : VirtualItem
	{
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId)
		{
		}
	}

	public class PurchaseWithMarket
	{
		public string ProductId;
		public double Price;

		public PurchaseWithMarket(string productId, double price)
		{
			ProductId = productId;
			Price = price;
		}
	}

	public abstract class PurchasableVirtualItem : VirtualItem
	{
		public PurchaseWithMarket PurchaseType;

		protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseWithMarket purchaseType) : base(name, description, itemId)
		{
			PurchaseType = purchaseType;
		}
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem
	{
		public int CurrencyAmount;
		public string CurrencyItemId;

		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseWithMarket purchaseType) : base(name, description, itemId, purchaseType)
		{
			CurrencyAmount = currencyAmount;
			CurrencyItemId = currencyItemId;
		}
	}

	public abstract class VirtualGood : PurchasableVirtualItem
	{
		protected VirtualGood(string name, string description, string itemId, PurchaseWithMarket purchaseType) : base(name, description, itemId, purchaseType)
		{
		}
	}

	public abstract class EquippableVG : VirtualGood
	{
		protected EquippableVG(string name, string description, string itemId, PurchaseWithMarket purchaseType) : base(name, description, itemId, purchaseType)
		{
		}
	}

	public abstract class UpgradeVG : VirtualGood
	{
		protected UpgradeVG(string name, string description, string itemId, PurchaseWithMarket purchaseType) : base(name, description, itemId, purchaseType)
		{
		}
	}

	public class VirtualCategory
	{
	}

	public static class StoreEvents
	{
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
		public static Action<PurchasableVirtualItem> OnMarketRefund;
		public static Action<PurchasableVirtualItem, string> OnItemPurchased;
		public static Action<EquippableVG> OnGoodEquipped;
		public static Action<EquippableVG> OnGoodUnEquipped;
		public static Action<VirtualGood, UpgradeVG> OnGoodUpgrade;
		public static Action OnBillingSupported;
		public static Action OnBillingNotSupported;
		public static Action<PurchasableVirtualItem> OnMarketPurchaseStarted;
		public static Action<PurchasableVirtualItem> OnItemPurchaseStarted;
		public static Action<string> OnUnexpectedErrorInStore;
		public static Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;
		public static Action<VirtualGood, int, int> OnGoodBalanceChanged;
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static Action OnRestoreTransactionsStarted;
		public static Action<bool> OnRestoreTransactionsFinished;
		public static Action OnIabServiceStarted;
		public static Action OnIabServiceStopped;
	}

	public static class SoomlaStore
	{
		private static IStoreAssets assets;

		/// <summary>
		/// Whether the market answers a purchase as paid; false unless a test sets it.
		/// </summary>
		public static bool MarketPays;

		public static void Initialize(IStoreAssets storeAssets)
		{
			assets = storeAssets;
		}

		public static void BuyMarketItem(string itemId, string payload)
		{
			// A paid purchase here only raises OnMarketPurchase: the pack's CurrencyAmount is
			// never added to StoreInventory and OnItemPurchased is never raised, whereas the real
			// store credits the pack and raises both.
			VirtualCurrencyPack pack = assets.GetCurrencyPacks().First(p => p.ItemId == itemId);
			StoreEvents.OnMarketPurchaseStarted?.Invoke(pack);
			if (MarketPays)
			{
				StoreEvents.OnMarketPurchase?.Invoke(pack, payload, new Dictionary<string, string>());
			}
			else
			{
				StoreEvents.OnMarketPurchaseCancelled?.Invoke(pack);
			}
		}
	}

	public static class StoreInventory
	{
		private static readonly Dictionary<string, int> balances = new Dictionary<string, int>();

		public static int GetItemBalance(string itemId)
		{
			int balance;
			return balances.TryGetValue(itemId, out balance) ? balance : 0;
		}

		public static void GiveItem(string itemId, int amount)
		{
			// No balance-changed event is raised here, and an unknown item id simply starts from
			// zero. The real StoreInventory raises OnCurrencyBalanceChanged or
			// OnGoodBalanceChanged and rejects ids it does not know.
			balances[itemId] = GetItemBalance(itemId) + amount;
		}

		public static void TakeItem(string itemId, int amount)
		{
			balances[itemId] = GetItemBalance(itemId) - amount;
		}
	}
}
