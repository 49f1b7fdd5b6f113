// Stand-in for the Simple IAP System kit (billing): it answers unpaid. No purchase completes and
// nothing is restored; only a test's own call to DBManager.SetPurchased marks a product bought.
using System.Collections.Generic;
using UnityEngine;

namespace SIS
{
    public static class IAPManager
    {
        public static void PurchaseNonconsumableProduct(string id) => Debug.Log("Billing: the purchase of " + id + " was not completed");

        public static void RestoreTransactions() => Debug.Log("Billing: no purchases to restore");
    }

    public static class DBManager
    {
        private static readonly HashSet<string> _purchased = new HashSet<string>();

        public static bool isPurchased(string id) => _purchased.Contains(id);

        /// <summary>For tests only.</summary>
        public static void SetPurchased(string id, bool purchased)
        {
            if (purchased)
            {
                _purchased.Add(id);
            }
            else
            {
                _purchased.Remove(id);
            }
        }
    }
}
