// Stand-in for the Plugin.InAppBilling package (pre-4.0 API), which no registry here serves: only
// the members galsarex/Billing/InAppPurchaseManager.cs and the Android head call. No store exists
// on this machine, so it answers unpaid: it connects, has no purchase history, and a purchase does
// not complete (null, as the real plugin returns when a purchase fails). Only a test may change
// that, by setting CrossInAppBilling.Current to its own IInAppBilling.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; set; } = new InAppBillingImplementation();
    }

    public class InAppBillingImplementation : IInAppBilling
    {
        public Task<bool> ConnectAsync()
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
        {
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            return Task.FromResult(Enumerable.Empty<InAppBillingPurchase>());
        }

        // Called by the Android head's MainActivity.OnActivityResult; no store result to hand on.
        public static void HandleActivityResult(int requestCode, object resultCode, object data)
        {
        }
    }
}

namespace Plugin.InAppBilling.Abstractions
{
    public interface IInAppBilling
    {
        Task<bool> ConnectAsync();
        Task DisconnectAsync();
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
    }

    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        Canceled
    }

    public class InAppBillingPurchase
    {
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public string Payload { get; set; }
        public System.DateTime TransactionDateUtc { get; set; }
        public PurchaseState State { get; set; }
    }
}
