/*
 * Supplies shop screen layout data: layers for the shop, purchase, error, cancel and special offer
 * fragments, paths for four of them, and special offer ids.
 */
using System.Collections.Generic;

namespace CyvaNex.Common.ShopSystem
{
	public interface IShopManagerEnvironment
	{
		int GetShopFragmentLayer ();
		int GetPurchaseFragmentLayer ();
		int GetErrorFragmentLayer ();
		int GetCancelFragmentLayer ();
		int GetSpecialOfferFragmentLayer ();
		string GetErrorFragmentPath ();
		string GetCancelFragmentPath ();
		string GetPurchaseFragmentPath ();
		string GetSpecialOfferFragmentPath ();
		List<string> GetSpecialOfferListIds ();
	}
}
