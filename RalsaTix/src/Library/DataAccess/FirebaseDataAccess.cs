/*
 * Builds small diagnostic records for purchases, notification registrations, errors and events.
 * Each record is stamped with the local time, the app version from DeviceService and the current
 * user from DataManager. Each method serializes its record to JSON inside a try whose catch
 * discards any failure. The methods are async void, so callers cannot await them or see when they
 * finish.
 */
namespace RalsaTix.Library.DataAccess
{
    using System;
    using System.Net.Http;
    using Newtonsoft.Json;
    using SilentiumApps.Xamarin.Base.Base;
    using SilentiumApps.Xamarin.Base.Services;
    using SilentiumApps.Xamarin.Base.Support;
    using RalsaTix.Library.Interfaces;
    using RalsaTix.Library.Managers;
    using RalsaTix.Library.Support;
    using Xamarin.Forms;

    public class FirebaseDataAccess : IFirebaseDataAccess
    {
        public FirebaseDataAccess()
        {      }

        /// <summary>
        /// The version and user are read while the record is built, before the try, so a failure in
        /// either is not covered by its catch.
        /// </summary>
        public async void AddInAppBilling(string tag, string purchaseJson)
        {
            var deviceInfo = new
            {
                Tag = tag,
                Date = DateTime.Now,
                PurchaseJson = purchaseJson,
                Version = BaseSingleton<DeviceService>.Instance.GetVersion(),
                UserEmail = BaseSingleton<DataManager>.Instance.User
            };

            try
            {
                var contentDeviceInfo = JsonConvert.SerializeObject(deviceInfo);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Same record shape as AddInAppBilling, with the request text in place of the tag and
        /// purchase JSON.
        /// </summary>
        public async void AddNotificationRegister(string request)
        {
            var deviceInfo = new
            {
                Date = DateTime.Now,
                Request = request,
                Version = BaseSingleton<DeviceService>.Instance.GetVersion(),
                UserEmail = BaseSingleton<DataManager>.Instance.User
            };

            try
            {
                var contentDeviceInfo = JsonConvert.SerializeObject(deviceInfo);
            }
            catch (Exception e)
            {
            }
        }

        public async void AddError(string tag, string error)
        {
            var deviceInfo = new
            {
                Date = DateTime.Now,
                Tag = tag,
                Error = error,
                Version = BaseSingleton<DeviceService>.Instance.GetVersion(),
                UserEmail = BaseSingleton<DataManager>.Instance.User
            };

            try
            {
                var contentDeviceInfo = JsonConvert.SerializeObject(deviceInfo);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The message is stored in the Error property, which gives event records the same shape as
        /// those from AddError.
        /// </summary>
        public async void AddEvent(string tag, string message)
        {
            var deviceInfo = new
            {
                Date = DateTime.Now,
                Tag = tag,
                Error = message,
                Version = BaseSingleton<DeviceService>.Instance.GetVersion(),
                UserEmail = BaseSingleton<DataManager>.Instance.User
            };

            try
            {
                var contentDeviceInfo = JsonConvert.SerializeObject(deviceInfo);
            }
            catch (Exception e)
            {
            }
        }
    }
}
