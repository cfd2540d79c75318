// Stand-in for the app store's in-app billing (Google Play through Unity IAP): a purchase answers unpaid unless a test's own
// call pays for it; the game server validates receipts here.
using System.Collections.Generic;
using UnityEngine;

public static class BillingStore
{
    static readonly HashSet<string> paid = new HashSet<string>();
    static readonly HashSet<string> receipts = new HashSet<string>();

    static BillingStore() { EngineHost.Resetting += () => { lock (receipts) { paid.Clear(); receipts.Clear(); } }; }

    // a test's own call: the next purchase of this product is paid
    public static void Pay(string productId) { lock (receipts) paid.Add(productId); }

    // the receipt of a paid purchase, or null (unpaid)
    public static string Purchase(string productId)
    {
        lock (receipts)
        {
            if (!paid.Remove(productId)) return null;
            string receipt = "receipt-" + receipts.Count + "-" + productId;
            receipts.Add(receipt);
            return receipt;
        }
    }

    public static bool Validate(string receipt) { lock (receipts) return receipts.Contains(receipt); }
}
