/*
 * Shows the member's subscription state and runs the purchase, cancel and link actions of the
 * subscription page. Load fetches the profile and logs out when there is none. Otherwise it works
 * out whether a valid subscription exists, whether the payment buttons show, whether the
 * subscription is handled in-app, and a localized reminder text. The monthly and yearly purchase
 * commands share one flow: buy through PurchaseManager, thank the member, verify the receipt,
 * switch the app to subscribed mode, reload, then turn on push and email notifications. The cancel
 * command relies on IsMobileSubscription and Profile as set by the last Load.
 */
using System;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using RalsaTix.Managers;
using SilentiumApps.Xamarin.Base.Attributes;
using Xamarin.Forms;
using RalsaTix.Library.Managers;
using RalsaTix.Resources;
using RalsaTix.Library.Interfaces;
using SilentiumApps.Xamarin.Base.Support;
using RalsaTix.Models;
using Plugin.InAppBilling;
using RalsaTix.Library.Enums;
using RalsaTix.Library.Support;

namespace RalsaTix.ViewModels.Views
{
	public class SubscriptionsViewModel : BaseViewModel, IViewModel
	{
		public LocalizedResources Resources { get; private set; }

		public SubscriptionsViewModel()
		{
			Resources = BaseSingleton<LocalizedResources>.Instance;
		}

        public SubscriptionModel Subscription
        {
            get => GetValue<SubscriptionModel>(nameof(Subscription));
            set => SetValue(value, nameof(Subscription));
        }

        public string SubscriptionLengthReminder
        {
            get => GetValue<string>(nameof(SubscriptionLengthReminder));
            set => SetValue(value, nameof(SubscriptionLengthReminder));
        }

        public bool HasSubscription
        {
            get => GetValue<bool>(nameof(HasSubscription));
            set => SetValue(value, nameof(HasSubscription));
        }

        public bool ShowPaymentsButtons
        {
            get => GetValue<bool>(nameof(ShowPaymentsButtons));
            set => SetValue(value, nameof(ShowPaymentsButtons));
        }

        public bool IsMobileSubscription
        {
			get => GetValue<bool>(nameof(IsMobileSubscription));
            set => SetValue(value, nameof(IsMobileSubscription));
        }

        public bool EmptyData
		{
			get => GetValue<bool>(nameof(EmptyData));
			set => SetValue(value, nameof(EmptyData));
		}

        public string TitlePage { get; set; }

		/// <summary>
		/// Kept from the last successful Load; the cancel command reads its Id and
		/// ValidSubscription to build the management link.
		/// </summary>
		ProfileModel Profile { get; set; }

        public async void Load(BasePageArgs args = null)
        {
			TitlePage = Resources["subscription_page_title"];

			IsLoading = true;
			try
			{
				var profile = await BaseSingleton<DataManager>.Instance.GetProfile(true);

				if(profile != null)
				{
					Profile = profile;

                    BaseSingleton<PageManager>.Instance.ChangeSubscriptedMode(Profile.HasSubcriptions, false);
				}
				else
				{
                    // A null profile logs the member out, and nothing more is read from it.
                    BaseSingleton<PageManager>.Instance.DoLogout();
                    return;
				}

                var subs = Profile.ValidSubscription;
                HasSubscription = (subs != null);

                // Payment buttons show when there is no valid subscription or it is a trial. No
                // subscription gives true, a trial gives true, and a paid subscription gives
                // false.
                ShowPaymentsButtons = ((subs != null && subs.IsTrial) || !HasSubscription);

				if (subs != null)
				{
                    // Decides how cancel works: through PurchaseManager when true, otherwise
                    // through the web link.
                    IsMobileSubscription = subs.MobileSubscription;
					Subscription = subs;

                    if (Subscription.IsTrial)
					{
						// A trial's text names only its end date. The date is lower-cased and then
						// title-cased, so a month name such as marzo shows as Marzo.
						SubscriptionLengthReminder = string.Format(Resources["subscription_description_trial_text"], System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Subscription.Until.ToString("MMMM dd, yyyy").ToLower()));
					}
					else
					{
                        var interval = "";
                        // An interval outside the three cases leaves the interval text empty
                        // rather than failing.
                        switch (Subscription.Interval)
                        {
                            case SubscriptionInterval.Yearly:
                                interval = Resources["subscription_interval_yearly"];
                                break;
                            case SubscriptionInterval.Monthly:
                                interval = Resources["subscription_interval_monthly"];
                                break;
                            case SubscriptionInterval.Weekly:
                                interval = Resources["subscription_interval_weekly"];
                                break;
                        }
                        var willExpires = "";

                        // Auto-renewing subscriptions get the renew sentence and others get the
                        // expiry sentence, both built from Until. The outer text then takes the
                        // interval as its first argument and this sentence as its second.
                        if(Subscription.AutoRenew)
                        {
                            willExpires = string.Format(Resources["subscription_subscription_renew_label_text"], System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Subscription.Until.ToString("MMMM dd, yyyy").ToLower()));
                        }
                        else
						{
                            willExpires = string.Format(Resources["subscription_subscription_expiredate_label_text"], System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Subscription.Until.ToString("MMMM dd, yyyy").ToLower()));
						}

                        SubscriptionLengthReminder = string.Format(Resources["subscription_subscriptions_label_text"], interval, willExpires);
					}
                }

				// Reached only with a profile, since a null one returned above, so this clears any
				// empty state.
				EmptyData = (Profile == null);
			}
			catch(ServerException ex)
			{
				// A ServerException shows the server's own message; any other failure shows a
				// generic one.
				BaseSingleton<AlertManager>.Instance.ShowAlert(ex.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
			}
			catch (Exception)
			{
				BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
			}
			Device.BeginInvokeOnMainThread(() => { IsLoading = false; });
        }

        public void OnBackAction()
        {
        }

        public void OnNotificationReceived()
        {
        }

        public void OnResume()
        {
        }

        public void Refresh(BasePageArgs args = null)
        {
        }

		#region Commands

        [CommandViewModel]
        public async void OnSubscriptionMonthlyTapped(object state)
        {
            // The event is logged before the purchase, so each tap is recorded whether or not the
            // purchase completes.
            IsLoading = true;
            BaseSingleton<DataManager>.Instance.AddEvent("OnSubscriptionMonthlyTapped", "Tapped SubscriptionMonthly");

            try
            {
                // A null billing result skips the thanks, verification and notification steps and
                // only ends the loading state.
                var billing = await BaseSingleton<PurchaseManager>.Instance.PurchaseSubsriptionMonthly();

                try
                {
                    if (billing != null)
					{
						// The thanks alert shows before the receipt is verified, so it appears
						// even if verification then fails.
						BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["subscription_thanks"], "", Resources["exception_accept_button_text"]);

                        try
                        {
                            // If verification throws, the subscribed-mode switch and the reload
                            // are skipped, but the notification steps below still run.
                            await BaseSingleton<DataManager>.Instance.VerifyReceipt(billing);

                            BaseSingleton<PageManager>.Instance.ChangeSubscriptedMode(true, true);

							// Load is not awaited here; it rereads the profile, so the page shows
							// the new subscription and recomputes the payment buttons.
							Load();
                        }
                        catch { }

						try
                        {
                            // Push and email notifications sit in separate try blocks, so a
                            // failure in one doesn't stop the other, and neither failure is
                            // reported.
                            await BaseSingleton<DataManager>.Instance.CreateMobilePushNotification();
                        }
                        catch { }

                        try
                        {
                            await BaseSingleton<DataManager>.Instance.CreateEmailNotification();
                        }
                        catch { }
					}

                    Device.BeginInvokeOnMainThread(() => { IsLoading = false; });
                }
                catch (Exception ex)
                {
                    IsLoading = false;
                    // Errors after the purchase call are logged with a "1" tag and show no alert.
                    // Errors from the purchase call itself land in the outer catch, where they are
                    // logged with "2" and shown to the member.
                    BaseSingleton<DataManager>.Instance.AddError("OnSubscriptionMonthlyTapped 1", ex.Message);
                }
            }
            catch (Exception ex)
			{
                IsLoading = false;
                BaseSingleton<DataManager>.Instance.AddError("OnSubscriptionMonthlyTapped 2", ex.Message);

                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }

            // Runs on every path, after whichever catch or queued reset came first.
            IsLoading = false;
        }

        [CommandViewModel]
        public async void OnSubscriptionYearlyTapped(object state)
        {
            IsLoading = true;
            BaseSingleton<DataManager>.Instance.AddEvent("OnSubscriptionYearlyTapped", "Tapped SubscriptionYearly");

			try
            {
                // Same flow as the monthly command; only the purchase call and the logged names
                // differ.
                var billing = await BaseSingleton<PurchaseManager>.Instance.PurchaseSubsriptionYearly();

                try
                {
					if (billing != null)
					{
						BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["subscription_thanks"], "", Resources["exception_accept_button_text"]);

                        try
                        {
                            await BaseSingleton<DataManager>.Instance.VerifyReceipt(billing);

                            BaseSingleton<PageManager>.Instance.ChangeSubscriptedMode(true, true);

                            Load();
                        }
                        catch { }

                        try
                        {
                            await BaseSingleton<DataManager>.Instance.CreateMobilePushNotification();
                        }
                        catch { }

						try
                        {
                            await BaseSingleton<DataManager>.Instance.CreateEmailNotification();
                        }
                        catch { }
					}

                    Device.BeginInvokeOnMainThread(() => { IsLoading = false; });
                }
                catch (Exception ex)
                {
                    IsLoading = false;
					BaseSingleton<DataManager>.Instance.AddError("OnSubscriptionYearlyTapped 1", ex.Message);
                }
            }
            catch (Exception ex)
			{
                IsLoading = false;
                BaseSingleton<DataManager>.Instance.AddError("OnSubscriptionYearlyTapped 2", ex.Message);

                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }

            IsLoading = false;
        }

        [CommandViewModel]
        public void OnSubscriptionCancelTapped(object state)
        {
            BaseSingleton<DataManager>.Instance.AddEvent("OnSubscriptionCancelTapped", "Tapped in Subscription cancel");

            // In-app subscriptions cancel through PurchaseManager. Others open the management
            // address, filled with the profile id and then the subscription id. With no profile or
            // valid subscription loaded, nothing opens.
            if(IsMobileSubscription)
            {
                BaseSingleton<PurchaseManager>.Instance.CancelSubscription();
            }
            else
            {
                if (Profile != null && Profile.ValidSubscription != null)
                    Device.OpenUri(new Uri(string.Format(ConfigValues.ManagerSubscriptionIosUrl, Profile.Id, Profile.ValidSubscription.Id)));
            }

			IsLoading = false;
        }

		[CommandViewModel]
		public void OnContactTapped(object state)
		{
			BaseSingleton<PageManager>.Instance.GoContactPage(null, false);
		}

        [CommandViewModel]
        public void OnTermOfUseTapped(object state)
        {
            Device.OpenUri(new Uri(ConfigValues.TermOfUseUrl));
        }

        [CommandViewModel]
        public void OnPrivacyTapped(object state)
        {
            Device.OpenUri(new Uri(ConfigValues.PrivacyPolicyUrl));
        }

        [CommandViewModel]
		public void OnCallTapped(object state)
		{
            // ConfigValues.Number goes straight to new Uri, so it must hold an absolute URI string
            // or the constructor throws.
            Device.OpenUri(new Uri(ConfigValues.Number));
		}

		#endregion
	}
}
