/*
 * Runs subscription billing through the cross-platform in-app billing plugin, picking Google or
 * Apple product ids and payloads from ConfigValues by the running platform. Both purchase methods
 * go through one private helper that connects, buys and then disconnects. That helper returns null
 * when billing is unsupported, the connection fails, an exception is thrown or another purchase is
 * already running. HasSubscriptions opens its own connection, reads existing subscription
 * purchases and records the last one through DataManager. Cancelling only opens a
 * platform-specific URL and never calls the billing service.
 */
using Plugin.InAppBilling;
using SilentiumApps.Xamarin.Base.Base;
using System;
using System.Linq;
using System.Threading.Tasks;
using RalsaTix.Library.Support;
using Xamarin.Forms;
namespace RalsaTix.Library.Managers
{
    public class PurchaseManager : BaseSingleton<PurchaseManager>
    {
        /// <summary>
        /// Allows one purchase at a time; it is a plain property with no lock, so it only turns
        /// away calls that start while an earlier purchase is still awaiting.
        /// </summary>
        private bool Busy { get; set; } 
        public static string PayloadMonthly = "subs:com.devoapp.thesolbemex.monthly";
        public static string PayloadYearly = "subs:com.devoapp.thesolbemex.yearly";
        private PurchaseManager() 
        {
        }
        public async Task<InAppBillingPurchase> PurchaseSubsriptionMonthly()
        {
            // Any platform other than Android, iOS included, gets the Apple id and the Apple
            // payload.
            var productId = Device.RuntimePlatform == Device.Android ? ConfigValues.SubscriptionMonthlyGoogleId : ConfigValues.SubscriptionMonthlyAppleId;
            var payload = Device.RuntimePlatform == Device.Android ? ConfigValues.DeveloperPayloadMonthlyGoogle : ConfigValues.DeveloperPayloadMonthlyApple;
            return await PurchaseSubsciption(productId,payload);
        }
        public async Task<InAppBillingPurchase> PurchaseSubsriptionYearly()
        {
            var productId = Device.RuntimePlatform == Device.Android ? ConfigValues.SubscriptionYearlyGoogleId : ConfigValues.SubscriptionYearlyAppleId;
            var payload = Device.RuntimePlatform == Device.Android ? ConfigValues.DeveloperPayloadYearlyGoogle : ConfigValues.DeveloperPayloadYearlyApple;
            return await PurchaseSubsciption(productId, payload);
        }
        private async Task<InAppBillingPurchase> PurchaseSubsciption( string productId, string payload)
        {

            
            if (CrossInAppBilling.IsSupported)
            {

                InAppBillingPurchase inAppBillingPurchase = null;
                // A purchase started while another is pending skips the whole block and returns
                // null without connecting to billing.
                if (!Busy)
                {
                    Busy = true;
                    var billing = CrossInAppBilling.Current;
                    
                    try
                    {
                        // Returning from inside the try still runs the finally block, so Busy is
                        // cleared and the connection closed on every exit path.
                        var connected = await billing.ConnectAsync();
                        //Try our best to connect:
                        if (!connected)
                        {
                            //Couldn't connect to billing, could be offline
                            return null;
                        }

                        //purchase:
                        inAppBillingPurchase = await billing.PurchaseAsync(productId, ItemType.Subscription, payload,null,null);
                        
                        
                    }
                    catch (InAppBillingPurchaseException)
                    {
                    }   
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Busy is cleared before the disconnect is awaited, so a new purchase can
                        // begin while the old connection is still closing.
                        Busy = false;
                        await billing.DisconnectAsync();
                    }
                }

                // Null here can mean a failed connection, a swallowed exception or a refused busy
                // call, and callers cannot tell these apart.
                return inAppBillingPurchase;
            }

            return null;
        }
        /// <summary>
        /// Not guarded by Busy, so it can run while a purchase is in progress.
        /// </summary>
        public async Task<InAppBillingPurchase> HasSubscriptions()
        {
            InAppBillingPurchase inAppBillingPurchase = null;
            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync();
                //Try our best to connect:
                if (!connected)
                {
                    //Couldn't connect to billing, could be offline
                    return null;
                }

                var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);
                
                //purchased
                if(purchases != null && purchases.Count()>0)
                {
                    try
                    {
                        var ids = purchases.ToList();
                        
                        // Takes the last purchase in the order the plugin returns them; with two
                        // subscriptions listed, only the second is returned and stored.
                        inAppBillingPurchase = purchases.LastOrDefault();
                        if (inAppBillingPurchase != null)
                        {
                            // The purchase is assigned before it is serialized, so if storing it
                            // throws, the inner catch swallows the error and the purchase is still
                            // returned.
                            DataManager.Instance.AddInAppBilling("HasSubscriptions", Newtonsoft.Json.JsonConvert.SerializeObject(inAppBillingPurchase));
                        }
                    }
                    catch
                    {

                    }
                }

            }
            catch (InAppBillingPurchaseException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return inAppBillingPurchase;
        }
        public void CancelSubscription()
        {
            // Any platform other than Android opens the iOS cancellation URL.
            if (Device.RuntimePlatform == Device.Android)
            {
                Device.OpenUri(new Uri(ConfigValues.CancelSubscriptionAndroidUrl));
            }
            else
            {
                Device.OpenUri(new Uri(ConfigValues.CancelSubscriptionIosUrl));
            }
        }
    }
}
