/*
 * Loads the member's profile when the page appears and turns it into bound display values: the
 * name, the photo and, when a valid subscription exists, a localized reminder of when it began and
 * when it renews or expires. Each property except TitlePage and Resources goes through the base
 * GetValue/SetValue store, so the view updates as Load assigns them. OnEditProfile only opens the
 * settings page.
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
	public class ProfileViewModel : BaseViewModel, IViewModel
	{
		public LocalizedResources Resources { get; private set; }

		public ProfileViewModel()
		{
			Resources = BaseSingleton<LocalizedResources>.Instance;
		}

		public string TitlePage { get; set; }

		public bool EmptyData
		{
			get => GetValue<bool>(nameof(EmptyData));
			set => SetValue(value, nameof(EmptyData));
		}

		public string Name
		{
			get => GetValue<string>(nameof(Name));
			set => SetValue(value, nameof(Name));
		}
		public string Photo
		{
			get => GetValue<string>(nameof(Photo));
			set => SetValue(value, nameof(Photo));
		}

        public SubscriptionModel Subscription
        {
            get => GetValue<SubscriptionModel>(nameof(Subscription));
            set => SetValue(value, nameof(Subscription));
        }
        public bool HasSubscription
        {
            get => GetValue<bool>(nameof(HasSubscription));
            set => SetValue(value, nameof(HasSubscription));
        }

        public string SubscriptionLengthReminder
        {
            get => GetValue<string>(nameof(SubscriptionLengthReminder));
            set => SetValue(value, nameof(SubscriptionLengthReminder));
        }


		/// <summary>
		/// Load is async void, so callers can't await it. IsLoading brackets the whole load and is
		/// cleared on each path, including the early return for a missing profile and after either
		/// alert.
		/// </summary>
		public async void Load(BasePageArgs args = null)
		{
			TitlePage = Resources["profile_title"];
			IsLoading = true;
			try
			{
				var profile = await BaseSingleton<DataManager>.Instance.GetProfile(false);

				// Set before the profile is read, so no profile shows the empty state.
				EmptyData = (profile == null);
				if (EmptyData)
				{
					IsLoading = false;
					return;
				}

                // The profile's subscription flag is handed to PageManager before any field is
                // filled, so the app's subscribed mode follows the latest server answer.
                BaseSingleton<PageManager>.Instance.ChangeSubscriptedMode(profile.HasSubcriptions, false);

				Name = profile.Name;
				Photo = profile.Photo;

                // HasSubscription comes from ValidSubscription alone, so a profile whose
                // subscription flag is set but which has no valid subscription shows no
                // subscription block.
                var subs = profile.ValidSubscription;
                HasSubscription = (subs != null);

                if (subs != null)
				{
					Subscription = subs;

					string willExpires = "";
                    // Only a paid subscription that auto-renews gets the renew wording; a trial,
                    // or one that won't renew, gets the expiry wording. The date is lower-cased
                    // and then title-cased, so a month name such as marzo shows as Marzo.
                    if (Subscription.AutoRenew && !Subscription.IsTrial)
                    {
                        willExpires = string.Format(Resources["profile_subscription_renew_label_text"], System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Subscription.Until.ToString("MMMM dd, yyyy").ToLower()));
                    }
                    else{
                        willExpires = string.Format(Resources["profile_subscription_expiredate_label_text"], System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Subscription.Until.ToString("MMMM dd, yyyy").ToLower()));
                    }

                    // Both reminder texts take the start month and year as their first argument
                    // and the renew or expiry sentence as their second; only the resource key
                    // differs.
                    if(Subscription.IsTrial)
					{
                        SubscriptionLengthReminder = string.Format(Resources["profile_trialsubscriptions_label_text"], 
                                                                             System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Subscription.Since.ToString("MMMM yyyy").ToLower()), 
                                                                             willExpires);
					}
					else
					{
						SubscriptionLengthReminder = string.Format(Resources["profile_subscriptions_label_text"], 
                                                                   System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Subscription.Since.ToString("MMMM yyyy").ToLower()), 
                                                                   willExpires);
					}
				}
			}
			catch(ServerException ex)
			{
				// A ServerException shows its own message; any other failure shows a generic
				// message.
				BaseSingleton<AlertManager>.Instance.ShowAlert(ex.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
			}
			catch (Exception)
			{
				BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
			}
			IsLoading = false;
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
        public void OnEditProfile(object state)
        {
            BaseSingleton<PageManager>.Instance.GoSettingsPage(null, true);
        }

		#endregion
	}
}
