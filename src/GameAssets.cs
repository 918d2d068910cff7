/*
 * Describes the store economy handed to Soomla through IStoreAssets: one coin currency, five coin
 * packs bought with real money, and no goods or categories. Each getter wraps shared static
 * instances in a fresh array, so every call hands out the same currency and pack objects. Packs
 * link to the currency through COIN_CURRENCY_ITEM_ID. Each pack's market product ID reuses the
 * constant that also serves as its item ID.
 */
using Soomla.Store;

public class GameAssets : IStoreAssets {

public int GetVersion() {
          return 0;
      }
 
      public VirtualCurrency[] GetCurrencies() {
          return new VirtualCurrency[]{COIN_CURRENCY};
      }
  
      /// <summary>
      /// Returns an empty array rather than null, so callers looping over goods simply get no
      /// iterations.
      /// </summary>
      public VirtualGood[] GetGoods() {
          return new VirtualGood[0];
      }
  
      public VirtualCurrencyPack[] GetCurrencyPacks() {
          // Prices grow linearly at 0.99 per 50 coins: 400 coins is 8 × 0.99 = 7.92, so the larger
          // packs carry no discount.
          return new VirtualCurrencyPack[] {FIFTY_COIN_PACK, 
              HUND_COIN_PACK, 
              ONEFIFTY_COIN_PACK,
              TWOHUND_COIN_PACK,
              FOURHUND_COIN_PACK};
      }
  
      public VirtualCategory[] GetCategories() {
          return new VirtualCategory[]{};
      }

      /// <summary>
      /// The IDs are const, so the static field initializers below can use them no matter where the
      /// fields sit in the class.
      /// </summary>
      public const string COIN_CURRENCY_ITEM_ID 		= "bb_coin_currency_id";
      public const string FIFTY_COIN_PACK_PRODUCT_ID = "bb_coins_50_id";
	  public const string HUND_COIN_PACK_PRODUCT_ID = "bb_coins_100_id";
	  public const string ONEFIFTY_COIN_PACK_PRODUCT_ID = "bb_coins_150_id";
	  public const string TWOHUND_COIN_PACK_PRODUCT_ID = "bb_coins_200_id";
	  public const string FOURHUND_COIN_PACK_PRODUCT_ID = "bb_coins_400_id";


      // The currencies of the Economy
      public static VirtualCurrency COIN_CURRENCY = new VirtualCurrency(
          "Coin",
          "Coin currency",
          COIN_CURRENCY_ITEM_ID
      );
      
      // Packs for the currency (Bundles of currencies)
      public static VirtualCurrencyPack FIFTY_COIN_PACK = new VirtualCurrencyPack(
          "50 Coins",     
          "50 coin currency units",                
          FIFTY_COIN_PACK_PRODUCT_ID,       
          50,                       
          COIN_CURRENCY_ITEM_ID,        
          new PurchaseWithMarket(FIFTY_COIN_PACK_PRODUCT_ID, .99)
      );

	/// <summary>
	/// The product ID is passed twice: once as the pack's own item ID and once to
	/// PurchaseWithMarket, which pairs it with the price.
	/// </summary>
	public static VirtualCurrencyPack HUND_COIN_PACK = new VirtualCurrencyPack(
		"100 Coins",     
		"100 coin currency units",                
		HUND_COIN_PACK_PRODUCT_ID,       
		100,                       
		COIN_CURRENCY_ITEM_ID,        
		new PurchaseWithMarket(HUND_COIN_PACK_PRODUCT_ID, 1.98)
	);

	public static VirtualCurrencyPack ONEFIFTY_COIN_PACK = new VirtualCurrencyPack(
		"150 Coins",     
		"150 coin currency units",                
		ONEFIFTY_COIN_PACK_PRODUCT_ID,       
		150,                       
		COIN_CURRENCY_ITEM_ID,        
		new PurchaseWithMarket(ONEFIFTY_COIN_PACK_PRODUCT_ID, 2.97)
	);

	public static VirtualCurrencyPack TWOHUND_COIN_PACK = new VirtualCurrencyPack(
		"200 Coins",     
		"200 coin currency units",                
		TWOHUND_COIN_PACK_PRODUCT_ID,       
		200,                       
		COIN_CURRENCY_ITEM_ID,        
		new PurchaseWithMarket(TWOHUND_COIN_PACK_PRODUCT_ID, 3.96)
	);

	public static VirtualCurrencyPack FOURHUND_COIN_PACK = new VirtualCurrencyPack(
		"400 Coins",     
		"400 coin currency units",                
		FOURHUND_COIN_PACK_PRODUCT_ID,       
		400,                       
		COIN_CURRENCY_ITEM_ID,        
		new PurchaseWithMarket(FOURHUND_COIN_PACK_PRODUCT_ID, 7.92)
	);
}
