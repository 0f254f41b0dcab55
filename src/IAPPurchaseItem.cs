/// <summary>
/// Store item with read-only store and product ids and a settable price string.
/// </summary>
public interface IAPPurchaseItem
{
	int StoreItemID { get; }
	string IAPProductID{ get; }
	string IAPPurchasePrice{get;set;}
}
