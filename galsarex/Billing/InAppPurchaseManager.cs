/*
 * Drives subscription purchases through the CrossInAppBilling plugin and reports them to the
 * backend through HttpSubscriptionUpload, keeping a few flags and values in Xamarin.Forms
 * Application.Current.Properties between calls. AttemptPurchase connects and buys. On iPhone it
 * tells a user abort from a completed purchase by comparing the App Store receipt taken before and
 * after, then hands the result to the platform-specific transfer. Each transfer sets the
 * missed-by-backend flag first and clears it only after a successful upload, so
 * SendPotentialSubscriptionInfoToBackend can retry on a later call. On iPhone a ReceiptCollector
 * must be assigned before purchasing or transferring, and a later retry reuses the email that a
 * transfer saved.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using common.Core;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using galsarex.Storage;
using Xamarin.Forms;

namespace galsarex.Billing
{
    /// <summary>
    /// A lazily created singleton reached through Instance(). The receipt collector assigned to it
    /// is shared by every purchase and transfer.
    /// </summary>
    class InAppPurchaseManager
    {
        /// <summary>
        /// The outcome that AttemptPurchase reports to its caller.
        /// </summary>
        public enum PurchaseResult
        {
            Success, 
            UnknownError,
            AlreadyPurchased,
            AbortedByUser
        }

        /// <summary>
        /// The answer from HasPreviousPurchases. CannotConnect also covers any exception thrown
        /// while reading the history, not only a failed connect.
        /// </summary>
        public enum PurchaseHistoryStatus
        {
            HasHistory,
            NoHistory,
            CannotConnect
        }
    
        /// <summary>
        /// The shared instance, created on the first Instance() call and then kept in this static
        /// field.
        /// </summary>
        private static InAppPurchaseManager instance;
        
        /// <summary>
        /// Key of a flag whose presence means a transfer to the backend was started but no upload
        /// has succeeded yet. Only the key's presence matters; the stored value is never read.
        /// </summary>
        private readonly string subscriptionInfoMissedByBackend = "daltavio.subscriptionInfoMissedByBackend";
        /// <summary>
        /// Key whose presence records that the Android purchase history has been scanned once.
        /// </summary>
        private readonly string scannedForPreviousPurchases = "daltavio.scannedForPreviousPurchases";
        /// <summary>
        /// Key holding the email used by the last iOS transfer, so a retry without a fresh email
        /// can reuse it.
        /// </summary>
        private readonly string subscriptionEmailKey = "daltavio.subscriptionEmailKey";
        /// <summary>
        /// Key for the backend subscription type string, written by SaveSubscriptionType and read
        /// by LoadSubscriptionType.
        /// </summary>
        private readonly string subscriptionTypeKey = "daltavio.subscriptionTypeKey";

        /// <summary>
        /// Platform hook that returns the current App Store receipt. It is required on iPhone,
        /// where a null collector makes both purchase and transfer stop early.
        /// </summary>
        private ReceiptCollector receiptCollector;

        public static InAppPurchaseManager Instance()
        {
            if (instance == null)
            {
                instance = new InAppPurchaseManager();
            }
            return instance;
        }

        /// <summary>
        /// Implemented on the platform side. CollectReceipt returns the receipt as a string, and an
        /// unchanged string before and after a purchase is read as a user abort.
        /// </summary>
        public abstract class ReceiptCollector
        {
            public abstract string CollectReceipt();
        }

        /// <summary>
        /// Must be called before AttemptPurchase on iPhone. It replaces any earlier collector.
        /// </summary>
        public void AssignReceiptCollector(ReceiptCollector receiptCollector)
        {
            this.receiptCollector = receiptCollector;
        }

        /// <summary>
        /// Returns Success once the platform transfer has been awaited. A failed backend upload
        /// inside the transfer still yields Success, but it leaves the missed-by-backend flag set
        /// for a later retry. Any exception becomes UnknownError, and the finally block closes the
        /// billing connection on every path, including the early returns.
        /// </summary>
        public async Task<PurchaseResult> AttemptPurchase(string subscriptionMail, string productId)
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync();

                if (!connected)
                {
                    Console.WriteLine("InAppPurchaseManager - >> ERROR << - Cannot connect to CrossInAppBilling");
                    return PurchaseResult.UnknownError;
                }

                // The subscription email travels as the developer payload. On Android,
                // TransferPurchaseAndroid later reads it back from purchase.Payload and sends it
                // to the backend.
                string developerPayload = subscriptionMail;
                string previousReceipt = "";

                // Takes a snapshot of the receipt before buying so it can be compared afterwards.
                if (Phone.Instance.type == common.CurrentDevice.Type.iPhone)
                {
                    if (receiptCollector == null)
                    {
                        Console.WriteLine("InAppPurchaseManager - ERROR - ReceiptCollector is null. Aborting purchase");
                        return PurchaseResult.UnknownError;
                    }
                    previousReceipt = receiptCollector.CollectReceipt();
                }
                
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.Subscription, developerPayload);

                if (Phone.Instance.type == common.CurrentDevice.Type.iPhone)
                {
                    // The collector is known to be non-null here because of the earlier check. If
                    // both calls return the same string, the purchase object is ignored and
                    // AbortedByUser is returned. This test runs before the null check, so on
                    // iPhone an unchanged receipt wins over a null purchase. A null receipt throws
                    // and ends as UnknownError through the catch.
                    var receipt = receiptCollector.CollectReceipt();
                    Console.WriteLine("InAppPurchaseManager - Receipt is " + receipt);
                    
                    if (receipt.Equals(previousReceipt))
                    {
                        Console.WriteLine("InAppPurchaseManager - The new receipt is equal to the old receipt. This indicates that the user aborted the purchase");
                        return PurchaseResult.AbortedByUser;
                    }
                }
                
                // A null purchase means the plugin gave back no result.
                if (purchase == null)
                {
                    Console.WriteLine("InAppPurchaseManager - >> ERROR << - Not Purchased for unknown reasons");
                    return PurchaseResult.UnknownError;
                }

                if (purchase.State == PurchaseState.Canceled)
                {
                    Console.WriteLine("InAppPurchaseManager - Purchase state is canceled. Purchase was aborted by user");
                    return PurchaseResult.AbortedByUser;
                }

                // The iOS upload uses the receipt and the email passed in, not the purchase
                // object.
                if (Phone.Instance.type == common.CurrentDevice.Type.iPhone)
                {
                    await TransferPurchaseIOS(subscriptionMail);
                }
                
                // The Android upload uses the purchase's token, product id and payload.
                if (Phone.Instance.type == common.CurrentDevice.Type.Android)
                {
                    await TransferPurchaseAndroid(purchase);
                }

                return PurchaseResult.Success;
            }
            catch (Exception e)
            {
                Console.WriteLine("InAppPurchaseManager - Failed purchase with exception " + e);
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
            // Reached only after an exception was caught.
            return PurchaseResult.UnknownError;
        }
        
        /// <summary>
        /// Runs its work on Task.Run without awaiting it, so the caller learns nothing about the
        /// outcome. It exits at once unless the missed-by-backend flag is set or the scanned key is
        /// absent. Only the Android path stores the scanned key, so on iPhone the history check
        /// runs on each call unless that key was already present.
        /// </summary>
        public void SendPotentialSubscriptionInfoToBackend()
        {
            /*  - Attempts to send info for potential subscriptions to the backend if it weren't sent earlier
             *  - For Android this is only relevant the very first time the app updates and starts scanning for previous purchases
             *  - For iPhone this happens when the app has a purchase history
             */
            if (!SubscriptionInfoMissedByBackend() && ScannedForPreviousPurchases())
            {
                return;
            }
            
            if (Phone.Instance.IsAndroid())
            {
                Task.Run(async () =>
                {
                    await TransferLastestPurchaseAndroid();
                });
            }
            
            if (Phone.Instance.IsIPhone())
            {
                Task.Run(async () =>
                {
                    // Only a HasHistory answer leads to a transfer. NoHistory and CannotConnect
                    // leave the flag as it was for the next call.
                    var purchaseHistoryStatus = await HasPreviousPurchases();
                    if (purchaseHistoryStatus == PurchaseHistoryStatus.HasHistory)
                    {
                        await TransferPurchaseIOS();
                    }
                });
            }
        }
        
        /// <summary>
        /// Uploads only the subscription with the latest TransactionDateUtc among those the store
        /// returns. The scanned key is saved once the list has been read, so later calls skip this
        /// scan unless the missed flag is still set. An empty list clears the missed flag.
        /// </summary>
        private async Task TransferLastestPurchaseAndroid()
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync();

                if (!connected)
                {
                    Console.WriteLine("InAppPurchaseManager - >> ERROR << - Cannot connect to cross in app billing");
                }
                
                var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);

                // Identify the latest purchase 
                InAppBillingPurchase latestPurchase = null;
                foreach (var purchase in purchases)
                {
                    // The strict less-than keeps the earliest-seen purchase when timestamps tie.
                    // For example, times 10, 30 and 30 select the first entry with 30.
                    if (latestPurchase == null || latestPurchase.TransactionDateUtc < purchase.TransactionDateUtc)
                    {
                        latestPurchase = purchase;
                    }
                }
                
                SaveScannedForPreviousPurchases();
                
                if (latestPurchase == null)
                {
                    RemoveSubscriptionInfoMissedByBackend();
                    return;
                }

                await TransferPurchaseAndroid(latestPurchase);

            }
            catch (Exception e)
            {
                Console.WriteLine("InAppPurchaseManager - TransferPurchases failed with exception " + e);
            }
        }

        /// <summary>
        /// Sets the missed flag before any work and clears it only when UpdateBackend reports
        /// success. An unrecognised product id returns with the flag still set. This method has no
        /// catch of its own, so exceptions reach the caller's catch.
        /// </summary>
        private async Task TransferPurchaseAndroid(InAppBillingPurchase purchase)
        {
            SaveSubscriptionInfoMissedByBackend();
            
            var purchaseToken = purchase.PurchaseToken;
            // Null for any product id other than the two mapped ones.
            var backendSubscriptionType = PurchaseIdToBackendSubscriptionType(purchase.ProductId);
            if (backendSubscriptionType == null)
            {
                Console.WriteLine("InAppPurchaseManager - Failed to transfer purchase info as the subscription type couldn't be recognized for product id " + purchase.ProductId);
                return;
            }

            Console.WriteLine("payload is " + purchase.Payload);
            // The payload carries the email that AttemptPurchase passed as the developer payload.
            var updateBackendResult = await HttpSubscriptionUpload.UpdateBackend(purchase.Payload, purchaseToken, backendSubscriptionType);
            
            if (updateBackendResult)
            {
                RemoveSubscriptionInfoMissedByBackend();
            }
            else
            {
                Console.WriteLine("InAppPurchaseManager - Failed to update the backend with the latest subscription info");
            }
        }

        /// <summary>
        /// Retry form for use without a fresh email. It reuses the email stored by an earlier
        /// transfer and does nothing if none or an empty one was saved.
        /// </summary>
        private async Task TransferPurchaseIOS()
        {
            var subscriptionEmail = LoadSubscriptionEmail();
            if (string.IsNullOrEmpty(subscriptionEmail))
            {
                Console.WriteLine("InAppPurchaseManager - Aborted transferPurchaseIOS called as email is undefined");
                return;
            }

            await TransferPurchaseIOS(subscriptionEmail);
        }
        
        /// <summary>
        /// Stores the flag and the email before checking the collector and receipt, so even an
        /// early return leaves a later retry possible with this email. Unlike the Android path, it
        /// uploads the whole receipt through UpdateBackendPersistently.
        /// </summary>
        private async Task TransferPurchaseIOS(string email)
        {
            SaveSubscriptionInfoMissedByBackend();
            SaveSubscriptionEmail(email);

            if (receiptCollector == null)
            {
                Console.WriteLine("InAppPurchaseManager - ERROR - ReceiptCollector is null. Aborting purchase");
                return;
            }
            var receipt = receiptCollector.CollectReceipt();
            if (receipt == null || receipt.Equals(""))
            {
                Console.WriteLine("InAppPurchaseManager - ERROR - Cannot transfer purchase as receipt is missing");
                return;
            }
            
            // Every iOS upload carries this one type, whatever product was bought.
            string backendSubscriptionType = "Apple.1.month";;

            var updateBackendResult = await HttpSubscriptionUpload.UpdateBackendPersistently(email, receipt, backendSubscriptionType);
            
            if (updateBackendResult)
            {
                RemoveSubscriptionInfoMissedByBackend();
            }
            else
            {
                Console.WriteLine("InAppPurchaseManager - Failed to update the backend with the latest subscription info");
            }
        }
        
        /// <summary>
        /// Maps store product ids to backend type names by exact, case-sensitive match, and returns
        /// null for any other id. A null purchaseId throws on the Equals call.
        /// </summary>
        private string PurchaseIdToBackendSubscriptionType(string purchaseId)
        {
            if (purchaseId.Equals("daltavio.renewing.one.month.with.trial.id"))
            {
                return "Apple.1.month";
            }
            if (purchaseId.Equals("daltavio.renewing.one.month.with.trial"))
            {
                return "Google.1.month";
            }
            return null;
        }

        /// <summary>
        /// True once the scanned key exists.
        /// </summary>
        private bool ScannedForPreviousPurchases()
        {
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(scannedForPreviousPurchases))
            {
                return true;
            }
            Console.WriteLine("InAppPurchaseManager - The app has not been scanned for previous purchases. Scanning now");
            return false;
        }
        
        /// <summary>
        /// Properties.Add throws on an existing key, so the method checks for the key first.
        /// </summary>
        private void SaveScannedForPreviousPurchases()
        {
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(scannedForPreviousPurchases))
            {
                return;
            }
            Console.WriteLine("InAppPurchaseManager - Saving that the app has scanned or previous purchases");
            Xamarin.Forms.Application.Current.Properties.Add(scannedForPreviousPurchases, "default");
        }

        private bool SubscriptionInfoMissedByBackend()
        {
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(subscriptionInfoMissedByBackend))
            {
                Console.WriteLine("InAppPurchaseManager - >> Attention << - Subcription info missed by backed detected. Attempting to send subscription info to the backend");
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Adding the key twice would throw, so a second call returns after logging.
        /// </summary>
        public void SaveSubscriptionInfoMissedByBackend()
        {
            Console.WriteLine("InAppPurchaseManager - Saving that subscription info is missed by backend");
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(subscriptionInfoMissedByBackend))
            {
                return;
            }
            Xamarin.Forms.Application.Current.Properties.Add(subscriptionInfoMissedByBackend, "default");
        }
        
        private void RemoveSubscriptionInfoMissedByBackend()
        {
            Console.WriteLine("InAppPurchaseManager - Saving that subscription info is no longer missed by backend");
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(subscriptionInfoMissedByBackend))
            {
                Xamarin.Forms.Application.Current.Properties.Remove(subscriptionInfoMissedByBackend);
            }
        }

        /// <summary>
        /// Replaces any stored email. Removing before adding avoids the exception that Add throws
        /// on a duplicate key.
        /// </summary>
        public void SaveSubscriptionEmail(string subscriptionEmail)
        {
            Console.WriteLine("InAppPurchaseManager - Saving subscription email " + subscriptionEmail);
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(subscriptionEmailKey))
            {
                Xamarin.Forms.Application.Current.Properties.Remove(subscriptionEmailKey);
            }
            Xamarin.Forms.Application.Current.Properties.Add(subscriptionEmailKey, subscriptionEmail);
        }
        
        /// <summary>
        /// Returns null both when no email was stored and when the stored value is not a string.
        /// </summary>
        public string LoadSubscriptionEmail()
        {
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(subscriptionEmailKey))
            {
                var email = Xamarin.Forms.Application.Current.Properties[subscriptionEmailKey] as string;
                Console.WriteLine("InAppPurchaseManager - Loading following subscription email " + email);
                return email;
            }
            
            Console.WriteLine("InAppPurchaseManager - No subscription email was stored");
            return null;
        }

        /// <summary>
        /// Same replace pattern as SaveSubscriptionEmail, for the type key.
        /// </summary>
        private void SaveSubscriptionType(string subscriptionBackendType)
        {
            Console.WriteLine("InAppPurchaseManager - Saving subscripion type id " + subscriptionBackendType);
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(subscriptionTypeKey))
            {
                Xamarin.Forms.Application.Current.Properties.Remove(subscriptionTypeKey);
            }
            Xamarin.Forms.Application.Current.Properties.Add(subscriptionTypeKey, subscriptionBackendType);
        }
        
        private string LoadSubscriptionType()
        {
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(subscriptionTypeKey))
            {
                var subscriptionType = Xamarin.Forms.Application.Current.Properties[subscriptionTypeKey] as string;
                Console.WriteLine("InAppPurchaseManager - Loading following subscription type " + subscriptionType);
                return subscriptionType;
            }
            
            Console.WriteLine("InAppPurchaseManager - >> ERROR << - No subscription type was stored");
            return null;
        }

        /// <summary>
        /// Counts any subscription returned by the store as history and logs each one. A failed
        /// connect and an exception both report CannotConnect, and the connection is closed in the
        /// finally block on all paths.
        /// </summary>
        public async Task<PurchaseHistoryStatus> HasPreviousPurchases()
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync();

                if (!connected)
                {
                    Console.WriteLine("InAppPurchaseManager - >> ERROR << - Cannot connect to cross in app billing");
                    return PurchaseHistoryStatus.CannotConnect;
                }
                
                var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);

                if (purchases.Count() > 0)
                {
                    Console.WriteLine("InAppPurchaseManager - Apple ID has a purchase history with previous " + purchases.Count() + " purchases");
                    foreach (var purchase in purchases)
                    {
                        PrintPurchase(purchase);
                    }
                    return PurchaseHistoryStatus.HasHistory;
                }
                Console.WriteLine("InAppPurchaseManager - User has no previous purchase history");
                return PurchaseHistoryStatus.NoHistory;
            }
            catch (Exception e)
            {
                Console.WriteLine("InAppPurchaseManager - Failed to identify previous pruchases with exception " + e);
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
            return PurchaseHistoryStatus.CannotConnect;
        }
        
        /// <summary>
        /// Diagnostic dump of the stored subscriptions to the console. A failed connect is only
        /// logged before the query is attempted, and any exception is caught.
        /// </summary>
        public async Task PrintAllPreviousPurchases()
        {
            try
            {
                var connected = await CrossInAppBilling.Current.ConnectAsync();

                if (!connected)
                {
                    Console.WriteLine("InAppPurchaseManager - >> ERROR << - Cannot connect to cross in app billing");
                }
                
                var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);

                Console.WriteLine("InAppPurchaseManager - Printing " + purchases.Count() + " previous purchases");
                foreach (var purchase in purchases)
                {
                    PrintPurchase(purchase);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("InAppPurchaseManager - Failed to print purchases with exception " + e);
            }
            finally
            {
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }
        
        /// <summary>
        /// Logs one line with id, token, payload and transaction time.
        /// </summary>
        private void PrintPurchase(InAppBillingPurchase purchase)
        {
            Console.WriteLine("Printing purchase - id " + purchase.Id + " - token " + purchase.PurchaseToken + " - payload " + purchase.Payload + " purchase date " + purchase.TransactionDateUtc);
        }
    }
}
