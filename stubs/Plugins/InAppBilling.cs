// Stand-in for the Plugin.InAppBilling plug-in (not served here): answers unpaid. The store holds
// no purchases and a purchase attempt throws InAppBillingPurchaseException; only a test may add
// purchases to CrossInAppBilling.Current.Purchases (then listed, and bought again by product id).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(string message) : base(message)
        {
        }
    }

    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;

        public static InAppBillingImplementation Current { get; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation
    {
        /// <summary>Test hook: the store's purchases; the app never adds to it.</summary>
        public List<InAppBillingPurchase> Purchases { get; } = new List<InAppBillingPurchase>();

        public Task<bool> ConnectAsync()
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(Purchases.ToList());
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, string obfuscatedAccountId = null, string obfuscatedProfileId = null)
        {
            var purchase = Purchases.FirstOrDefault(p => p.ProductId == productId);
            if (purchase == null)
            {
                throw new InAppBillingPurchaseException("Purchase not completed: no store on this device.");
            }
            return Task.FromResult(purchase);
        }
    }
}
