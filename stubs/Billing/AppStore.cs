// Stand-in for the app store's billing service (the in-app purchase SDK behind IAPManager), a
// billing service that is not rebuilt: it lists the gold products with their localized prices, and
// every purchase answers unpaid. Only a test's own call (ApproveNextPurchase) makes one purchase pay.
using System;
using System.Collections.Generic;

namespace Billing
{
	public static class AppStore
	{
		private static readonly Dictionary<string, string> prices = new Dictionary<string, string> { { "gold.100", "$0.99" }, { "gold.500", "$3.99" } };
		private static bool approved;

		public static Dictionary<string, string> Products() { return new Dictionary<string, string>(prices); }

		public static void Purchase(string productId, Action<string> paid, Action<string> failed)
		{
			if (!prices.ContainsKey(productId)) { failed("Unknown product " + productId); return; }
			if (!approved) { failed("The payment was not completed."); return; }
			approved = false;
			paid("receipt-" + productId + "-" + Guid.NewGuid().ToString("N"));
		}

		/// <summary>Test side only: the next purchase is paid.</summary>
		public static void ApproveNextPurchase() { approved = true; }
	}
}
