/*
 * Gives the shop system a layer and a scene path for its error, cancel, purchase and special offer
 * fragments, a layer for the shop fragment, and the one special offer list id it uses.
 */
using System.Collections.Generic;
using CyvaNex.Common.ShopSystem;

namespace Robot.Layer4.Common
{
	public class ShopManagerEnvironment : IShopManagerEnvironment
	{
		/// <summary>
		/// All five layer getters return 50, each on its own, so changing one leaves the others as
		/// they are.
		/// </summary>
		int IShopManagerEnvironment.GetErrorFragmentLayer() { return 50; }
		int IShopManagerEnvironment.GetPurchaseFragmentLayer() { return 50; }
		int IShopManagerEnvironment.GetCancelFragmentLayer() { return 50; }
		public int GetSpecialOfferFragmentLayer() { return 50; }
		int IShopManagerEnvironment.GetShopFragmentLayer() { return 50; }

		string IShopManagerEnvironment.GetErrorFragmentPath() => "Group_Shop/Assets_Fragments/Scenes/FragmentErrorReward";
		string IShopManagerEnvironment.GetCancelFragmentPath() => "Group_Shop/Assets_Fragments/Scenes/FragmentCancelReward";
		string IShopManagerEnvironment.GetPurchaseFragmentPath() => "Group_Shop/Assets_Fragments/Scenes/FragmentPurchaseReward";
		public string GetSpecialOfferFragmentPath() => "Group_Shop/Assets_Fragments/Scenes/FragmentSpecialOfferReward";


		/// <summary>
		/// A new list is built on every call, so a caller that edits it does not change later
		/// results.
		/// </summary>
		public List<string> GetSpecialOfferListIds() => new List<string>() { "SpecialOfferCards" };
	}
}
