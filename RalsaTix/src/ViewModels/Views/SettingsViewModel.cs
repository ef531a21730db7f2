/*
 * Shows and edits the member's settings: display name, profile photo, and the push and email
 * notification choices, along with links to help, legal pages, about, contact and logout. Load
 * reads the profile and the two notification flags from DataManager and keeps the profile and the
 * loaded flags in fields as a baseline. OnEditProfileImageTapped fills Photo for preview and
 * NewProfileImage for upload. OnSaveChanges checks the name, saves the name and image, sends only
 * the notification switches that differ from the baseline, and then calls Load again so the
 * baseline matches the server.
 */
using System;
using RalsaTix.Managers;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Attributes;
using Xamarin.Forms;
using RalsaTix.Library.Managers;
using RalsaTix.Resources;
using System.IO;
using RalsaTix.Library.Interfaces;
using RalsaTix.Models;
using SilentiumApps.Xamarin.Base.Support;
using RalsaTix.Library.Support;

namespace RalsaTix.ViewModels.Views
{
	public class SettingsViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// Set by Load. OnSaveChanges reads its ProfileName to tell whether the name changed, so a
        /// save before any load ends in the generic error alert.
        /// </summary>
        ProfileModel profile;
        /// <summary>
        /// These hold the server values from the last Load; on save, the bound HasPushNotification
        /// and HasEmailNotification switches are compared against them.
        /// </summary>
        bool currentSettingPushNotification;
        bool currentSettingEmailNotification;

		public LocalizedResources Resources { get; private set; }

		public SettingsViewModel()
		{
			Resources = BaseSingleton<LocalizedResources>.Instance;
		}

        public string TitlePage { get; set; }

		public string ProfileName
		{
			get => GetValue<string>(nameof(ProfileName));
			set => SetValue(value, nameof(ProfileName));
		}

		public string NewProfileImage
		{
			get => GetValue<string>(nameof(NewProfileImage));
			set => SetValue(value, nameof(NewProfileImage));
		}

		public ImageSource Photo
		{
			get => GetValue<ImageSource>(nameof(Photo));
			set => SetValue(value, nameof(Photo));
		}

        public bool HasPushNotification
        {
            get => GetValue<bool>(nameof(HasPushNotification));
            set => SetValue(value, nameof(HasPushNotification));
        }

        public bool HasEmailNotification
        {
            get => GetValue<bool>(nameof(HasEmailNotification));
            set => SetValue(value, nameof(HasEmailNotification));
        }

        public bool IsSavingData
		{
			get => GetValue<bool>(nameof(IsSavingData));
			set => SetValue(value, nameof(IsSavingData));
		}

        /// <summary>
        /// IsSavingData is also reset here, so the reload that OnSaveChanges starts after a save
        /// clears the saving state too.
        /// </summary>
        public async void Load(BasePageArgs args = null)
        {
            IsLoading = true;
            IsSavingData = false;

            TitlePage = Resources["settings_title_text"];
            try
			{
				profile = await BaseSingleton<DataManager>.Instance.GetProfile(false);

				ProfileName = profile.Name;
				Photo = profile.Photo;

				// The two flags are read one after the other and copied to the bound switches only
				// after both arrive, so a failure in either leaves both switches unchanged.
				currentSettingPushNotification = await BaseSingleton<DataManager>.Instance.HasMobileNotification();
                currentSettingEmailNotification = await BaseSingleton<DataManager>.Instance.HasEmailNotification();

                HasPushNotification = currentSettingPushNotification;
                HasEmailNotification = currentSettingEmailNotification;
			}
			catch(ServerException)
			{
				BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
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
        public async void OnEditProfileImageTapped(object state)
        {
            try
			{
                // The sheet returns the text of the chosen button, which is matched against the
                // same localized labels. Cancel matches neither branch, and any exception from the
                // sheet or the picture service is dropped silently.
                var action = await BaseSingleton<PageManager>.Instance.DisplayAlertSheet(null, 
                                                                      Resources["first_profile_get_photo_cancel"], 
                                                                      null, 
                                                                      Resources["first_profile_get_photo_camera"],
                                                                      Resources["first_profile_get_photo_gallery"]);
                if (action.Equals(Resources["first_profile_get_photo_camera"]))
				{
					DependencyService.Get<IPictureService>().TakePhoto((s, e) =>
					{
                        byte[] payload = (byte[])s;

						// The factory makes a new stream on each call, so a reload reads the
						// picture from its start.
						Photo = ImageSource.FromStream(() => new MemoryStream(payload));
						// The upload value is a data URI: the fixed jpg prefix followed by Base64
						// of all the bytes. Base64 uses four characters for every three bytes, so
						// a 3,000-byte picture adds 4,000 characters.
						NewProfileImage = "data:image/jpg;base64," + Convert.ToBase64String(payload, 0, payload.Length);

                    });
				}
                else if (action.Equals(Resources["first_profile_get_photo_gallery"]))
				{
                    DependencyService.Get<IPictureService>().ChoosePhotoFromGallery((s, e) =>
                    {
                        byte[] payload = (byte[])s;

                        Photo = ImageSource.FromStream(() => new MemoryStream(payload));
                        NewProfileImage = "data:image/jpg;base64," + Convert.ToBase64String(payload, 0, payload.Length);

                    });
				}
			}
            catch (Exception) { }
        }

        [CommandViewModel]
        public void OnAboutTapped(object state)
        {
            BaseSingleton<PageManager>.Instance.GoAboutPage(null, false);
        }

        [CommandViewModel]
        public void OnHelpTapped(object state)
        {
            // Each link passes a ConfigValues address to new Uri, which throws if the value is not
            // an absolute URI.
            Device.OpenUri(new Uri(ConfigValues.HelpUrl));
        }

        [CommandViewModel]
        public void OnContactTapped(object state)
        {
            BaseSingleton<PageManager>.Instance.GoContactPage(null, false);
        }

        [CommandViewModel]
		public void OnPrivacyPolicyTapped(object state)
        {
            Device.OpenUri(new Uri(ConfigValues.PrivacyPolicyUrl));
        }

        [CommandViewModel]
		public void OnTermsOfServiceTapped(object state)
        {
            Device.OpenUri(new Uri(ConfigValues.TermsOfServiceUrl));
        }

        [CommandViewModel]
        public async void OnSaveChanges(object state)
        {
			IsSavingData = true;

            try
            {
                // The name must be non-blank and StringAnalyzer.HasWhiteSpace must return false
                // for it. Otherwise the else branch shows either the whitespace alert or the
                // empty-name alert, and nothing is saved.
                if (!string.IsNullOrWhiteSpace(ProfileName) && !StringAnalyzer.HasWhiteSpace(ProfileName))
                {
                    // The uniqueness check runs only when the entered name differs from the loaded
                    // ProfileName. If the check itself throws, that error is dropped and saving
                    // goes on.
                    if(!ProfileName.Equals(profile.ProfileName))
					{
						try{
							var exist = await BaseSingleton<DataManager>.Instance.VerifyUserName(ProfileName);

						    if(exist)
						    {
						        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_user_exist"], Resources["title_error"], Resources["exception_accept_button_text"]);
								IsSavingData = false;
								return;
						    }
						}catch{}
					}

                    // A false result shows the generic error and skips both the notification
                    // changes and the reload. NewProfileImage is sent as it stands, holding
                    // whatever the last picked photo set.
                    if (await BaseSingleton<DataManager>.Instance.SaveProfileChanges(NewProfileImage, ProfileName))
                    {
						BaseSingleton<PageManager>.Instance.ChangeTitle(Resources["settings_title_text"]);

                        try
                        {
                            // Only a switch that moved since Load makes a call: loaded on and now
                            // off deletes, loaded off and now on creates, and an unchanged switch
                            // sends no request. A failure here shows its own error alert, but the
                            // profile save has already gone through and Load still runs.
                            if(currentSettingPushNotification != HasPushNotification)
                            {
                                if(HasPushNotification)
                                    await BaseSingleton<DataManager>.Instance.CreateMobilePushNotification();
                                else
                                    await BaseSingleton<DataManager>.Instance.DeleteMobilePushNotification();
                            }

                            if (currentSettingEmailNotification != HasEmailNotification)
							{
                                if(HasEmailNotification)
                                    await BaseSingleton<DataManager>.Instance.CreateEmailNotification();
								else
                                    await BaseSingleton<DataManager>.Instance.DeleteEmailNotification();
							}

                            BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_succesmessage_message_text"], Resources["settings_succesmessage_title_text"], Resources["exception_accept_button_text"]);
                        }
                        catch (Exception)
                        {
                            BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["message_error"], Resources["title_error"], Resources["exception_accept_button_text"]);
                        }

						// Load is not awaited here; it refreshes the baseline fields, so a second
						// save compares against the server's current values.
						Load();
                    }
                    else
                    {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                    }
                }
                else
                {
                    if(StringAnalyzer.HasWhiteSpace(ProfileName))
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_profilenamewhitespace_alert_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
                    else
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_profilenameempty_alert_message"], Resources["settings_profilenameempty_alert_title"], Resources["exception_accept_button_text"]);
                }
            }
            catch (ServerException ex)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(ex.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }

            // Reached on every path except the early return after a taken name, which clears the
            // saving flag itself.
            IsSavingData = false;
        }

        [CommandViewModel]
		public void OnLogoutTapped(object state)
        {
            BaseSingleton<PageManager>.Instance.DoLogout();
        }

		#endregion
	}
}
