/*
 * Routes purchase calls from shared code to a platform purchase implementation and stores the
 * email used for a subscription. Platform code assigns CurrentPurchaseManager; until it does,
 * InitiatePurchase and TransferPotentialPreviousPurchase log an error and do nothing, and
 * GetCurrentPurchaseStatus returns a fresh PurchaseStatus whose status is Unknown. The email is
 * kept in Xamarin.Forms Application.Current.Properties under a fixed key.
 */
using System;
using System.Collections.Generic;

namespace galsarex.Billing
{
    public class InAppPurchaseManagerIOS
    {
        private static InAppPurchaseManagerIOS instance = null;

        static readonly string subscriptionEmailKey = "daltavio.h813f.subscriptionEmailKey";

        public interface NativePurchaseManager
        {
            void InitiatePurchase(string email);
            void TransferPotentialPreviousPurchase();
            PurchaseStatus GetCurrentPurchaseStatus();
        }

        /// <summary>
        /// Static and shared by every caller; the singleton itself holds no state of its own.
        /// </summary>
        public static NativePurchaseManager CurrentPurchaseManager = null;

        public static void SaveSubscriptionEmail(string email)
        {
            // Removing first is needed because Add on the properties dictionary throws when the
            // key already exists; this way a second save replaces the first.
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(subscriptionEmailKey))
            {
                Xamarin.Forms.Application.Current.Properties.Remove(subscriptionEmailKey);
            }

            Xamarin.Forms.Application.Current.Properties.Add(subscriptionEmailKey, email);
        }

        public static string LoadSubscriptionEmail()
        {
            if (Xamarin.Forms.Application.Current.Properties.ContainsKey(subscriptionEmailKey) == false)
            {
                return null;
            }

            // Returns null both when the key is missing and when the stored value is not a string.
            return Xamarin.Forms.Application.Current.Properties[subscriptionEmailKey] as string;
        }

        public static InAppPurchaseManagerIOS Instance()
        {
            if (instance == null)
            {
                instance = new InAppPurchaseManagerIOS();
            }

            return instance;
        }

        private bool NativePurchaseManagerNotInitialized()
        {
            if(CurrentPurchaseManager == null)
            {
                Console.WriteLine("InappPurchaseManagerIOS - >> ERROR << - Native Purchase Manager  was not initialized!");
                return true;
            }

            return false;
        }

        public void InitiatePurchase(string email)
        {
            if(NativePurchaseManagerNotInitialized() == true)
            {
                return;
            }

            CurrentPurchaseManager.InitiatePurchase(email);
        }

        public void TransferPotentialPreviousPurchase()
        {
            if (NativePurchaseManagerNotInitialized() == true)
            {
                return;
            }

            CurrentPurchaseManager.TransferPotentialPreviousPurchase();
        }

        public PurchaseStatus GetCurrentPurchaseStatus()
        {
            if (NativePurchaseManagerNotInitialized() == true)
            {
                return new PurchaseStatus();
            }

            return  CurrentPurchaseManager.GetCurrentPurchaseStatus();
        }
    }
}
