// Stand-in for the billing service: it takes no payment and the player owns nothing; only a test
// may set it to pay (paid) or give the player a product (owned).
using System;
using System.Collections.Generic;

public class PurchaseEventArgs : EventArgs
{
    public string productId;
}

public static class Billing
{
    public static bool paid;
    public static List<string> owned = new List<string>();
    public static event EventHandler<EventArgs> purchaseComplete;

    public static void purchase(string productId)
    {
        if (!paid)
        {
            UnityEngine.Debug.Log("Billing: " + productId + " not paid");
            return;
        }
        purchaseComplete?.Invoke(null, new PurchaseEventArgs { productId = productId });
    }

    // Completes each asked product that the player owns.
    public static void restore(string[] productIds)
    {
        foreach (var productId in productIds)
        {
            if (owned.Contains(productId))
            {
                purchaseComplete?.Invoke(null, new PurchaseEventArgs { productId = productId });
            }
        }
    }
}
