/*
 * Runs the first-profile screen, where the user types a name, can pick a photo from the camera or
 * gallery, and then saves. Setting Name re-runs CheckUserName, which turns the save button on or
 * off. The photo callbacks store two things: a displayable ImageSource, and a base64 data-URI
 * string that is sent when the user saves. Saving validates the name, asks DataManager whether the
 * name is taken, and only then saves the changes and logs in.
 */
using System;
using System.IO;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Interfaces;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using RalsaTix.Library.Managers;
using RalsaTix.Library.Support;
using RalsaTix.Managers;
using RalsaTix.Resources;
using Xamarin.Forms;
using RalsaTix.Library.Interfaces;

namespace RalsaTix
{
    public class FirstProfilePageViewModel : BaseViewModel, IViewModel
    {
        /// <summary>
        /// Used for every user-facing string. The alert-sheet reply is matched against these same
        /// lookups, so button labels and comparisons must use identical keys.
        /// </summary>
        public LocalizedResources Resources { get; private set; }

        public FirstProfilePageViewModel()
        {
            Resources = BaseSingleton<LocalizedResources>.Instance;
        }
        public string TitlePage { get; set; }
        /// <summary>
        /// Every assignment re-runs CheckUserName, including the Trim in OnSaveProfileTapped.
        /// </summary>
        public string Name
        {
            get => GetValue<string>();
            set
            {
                SetValue(value);
                CheckUserName();
            }
        }

        public ImageSource Photo
        {
            get => GetValue<ImageSource>();
            set => SetValue(value);
        }

        /// <summary>
        /// Set only by the photo callbacks. If no photo is picked, SaveProfileChanges receives the
        /// property's unset value.
        /// </summary>
        public string NewProfileImage
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public bool IsSaveButtonEnabled
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public bool IsSavingData
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        /// <summary>
        /// The save button starts disabled until a non-blank name arrives. The bundled default
        /// image is shown only, never written to NewProfileImage.
        /// </summary>
        public void Load(BasePageArgs args = null)
        {
            IsLoading = true;

            IsSaveButtonEnabled = false;
            Photo = ImageSource.FromResource("default_profile_image.png");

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

        /// <summary>
        /// This tests blankness only. A name such as "ana maria" enables the button, but the save
        /// handler still rejects it through StringAnalyzer.HasWhiteSpace.
        /// </summary>
        void CheckUserName()
        {
            if (!string.IsNullOrWhiteSpace(Name))
                IsSaveButtonEnabled = true;
            else
                IsSaveButtonEnabled = false;
        }

        [CommandViewModel]
        public async void OnEditProfileImageTapped(object state)
        {
            // The second argument is the cancel label, and the chosen option comes back as its
            // displayed text.
            var result = await BaseSingleton<PageManager>.Instance.DisplayAlertSheet(null, Resources["first_profile_get_photo_cancel"], null, Resources["first_profile_get_photo_camera"],Resources["first_profile_get_photo_gallery"]);
            // The reply is matched by label text, so any other reply, such as cancel, falls
            // through and does nothing.
            if (result.Equals(Resources["first_profile_get_photo_camera"]))
            {
                DependencyService.Get<IPictureService>().TakePhoto((sender, e) =>
                   {
                       // The picture bytes arrive as the sender; the event args are unused.
                       byte[] imageBytes = (byte[])sender;



                       // The lambda handed to ImageSource makes a new stream each time it is
                       // called, so a reload reads the picture from its start.
                       Photo = ImageSource.FromStream(() => new MemoryStream(imageBytes));

                       // Builds the data URI sent on save. For example, bytes FF D8 become
                       // "data:image/jpg;base64,/9g=".
                       this.NewProfileImage = "data:image/jpg;base64," + Convert.ToBase64String(imageBytes);

                   });
            }
            else if (result.Equals(Resources["first_profile_get_photo_gallery"]))
            {
                DependencyService.Get<IPictureService>().ChoosePhotoFromGallery((sender, e) =>
               {
                   byte[] imageBytes = (byte[])sender;

                   // Same handling as the camera path: a fresh stream on each read, plus the data
                   // URI.
                   Photo = ImageSource.FromStream(() => new MemoryStream(imageBytes));

                   this.NewProfileImage = "data:image/jpg;base64," + Convert.ToBase64String(imageBytes);


               });
            }

        }

        [CommandViewModel]
        public async void OnSaveProfileTapped(object state)
        {
            // Cleared again on the early return for a taken name and after the try/catch, so the
            // flag drops on every path.
            IsSavingData = true;
            try
            {
                if (!string.IsNullOrWhiteSpace(Name) && !StringAnalyzer.HasWhiteSpace(Name))
                {
                    // Reassigning Name also re-runs CheckUserName.
                    Name = Name.Trim();

                    // A failed check stops the save; the catches below show the error.
                    var existUser = await BaseSingleton<DataManager>.Instance.VerifyUserName(Name);

                    if (existUser)
                    {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_user_exist"], Resources["title_error"], Resources["exception_accept_button_text"]);
                        IsSavingData = false;
                        return;
                    }

                    // Reached only when the name is not taken. A false result leaves the screen
                    // open with no alert.
                    if (await BaseSingleton<DataManager>.Instance.SaveProfileChanges(this.NewProfileImage, Name))
                    {
                        // Marked before DoLogin so the login flow sees the profile as complete.
                        BaseSingleton<DataManager>.Instance.HasProfile = true;
                        BaseSingleton<PageManager>.Instance.DoLogin(true);
                    }

                }
                else
                {
                  
                    // The whitespace check is tested first, so a name that fails both tests gets
                    // the whitespace alert rather than the empty-name alert.
                    if (StringAnalyzer.HasWhiteSpace(Name))
                    {           
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_profilenamewhitespace_alert_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);                                                                        
                    }
                    else
                    {
                        BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["settings_profilenameempty_alert_message"], Resources["settings_profilenameempty_alert_title"], Resources["exception_accept_button_text"]);
                    }
                }


            }
            catch (ServerException ex)
            {
                // Server errors show their own message; any other exception gets the generic text.
                BaseSingleton<AlertManager>.Instance.ShowAlert(ex.Message, Resources["exception_error_title"], Resources["exception_accept_button_text"]);

            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"], Resources["exception_accept_button_text"]);
            }

            IsSavingData = false;
        }

        [CommandViewModel]
        public void OnCloseSessionTapped(object state)
        {
            // Logs out with nothing saved; any edits on this screen are dropped.
            BaseSingleton<PageManager>.Instance.DoLogout();

        }

    }


}
