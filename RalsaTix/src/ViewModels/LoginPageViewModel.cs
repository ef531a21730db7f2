/*
 * Drives the login screen, which offers four ways in: a username/password popup, a registration
 * popup, Facebook and Sign in with Apple. Each way ends by handing a token or account to
 * DataManager. On success the login view is hidden, a welcome popup is shown when the user has no
 * profile yet, and then Start passes the profile state to PageManager. Two private flags stop the
 * login and registration popups from opening together or twice, and the shared close callback
 * clears both. Failures are reported through AlertManager with localized texts, and IsLoading
 * stays raised while each server login runs.
 */
using System;
using Plugin.FacebookClient;
using SilentiumApps.Xamarin.Base.Attributes;
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Managers;
using SilentiumApps.Xamarin.Base.Support;
using RalsaTix.Library.Interfaces;
using RalsaTix.Library.Managers;
using RalsaTix.Library.Supports;
using RalsaTix.Library.Support;
using RalsaTix.Managers;
using RalsaTix.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace RalsaTix.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        #region VARIABLES

        /// <summary>
        /// Set when a popup opens and cleared only in OnPopUpLoginClosed; while either flag is
        /// true, DoLogin and DoRegister do nothing.
        /// </summary>
        bool isPopUpLoginOpen;
        bool isPopUpRegistrationOpen;

        #endregion

        #region PROPERTIES

        public LocalizedResources Resources { get; private set; }

        public bool IsAppleSignInAvailable
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }

        public string UserName
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public string Password
        {
            get => GetValue<string>();
            set => SetValue(value);
        }

        public bool LoginIsVisible
        {
            get => GetValue<bool>();
            set => SetValue(value);
        }
        #endregion
        #region CONSTRUCTOR

        public LoginPageViewModel()
        {
            isPopUpLoginOpen = false;
            isPopUpRegistrationOpen = false;
            LoginIsVisible = true;

            Resources = BaseSingleton<LocalizedResources>.Instance;

            // Any exception while resolving or querying the Apple sign-in service, such as a
            // platform with no registered implementation, marks Apple sign-in unavailable.
            try
            {
                IsAppleSignInAvailable = DependencyService.Get<IAppleSignInService>().IsAvailable;
            }
            catch (Exception)
            {
                IsAppleSignInAvailable = false;
            }
        }

        #endregion

        #region METHODS

        [CommandViewModel]
        public void DoLogin(object state)
        {
            // IsLoading is raised only around the call that opens the popup; the popup's result
            // arrives later through OnPopUpLoginClosed.
            if(!isPopUpLoginOpen && !isPopUpRegistrationOpen)
            {
                IsLoading = true;
                isPopUpLoginOpen = true;

                BaseSingleton<PageManager>.Instance.OpenLoginPopUp(OnPopUpLoginClosed);

                IsLoading = false;
            }
        }

        [CommandViewModel]
        public async void DoFacebookLogin(object state)
        {
            try
            {
                IsLoading = true;
                var result = await CrossFacebookClient.Current.LoginAsync(ConfigValues.FacebookPermissions);

                // Only Completed continues, passing the active Facebook token to
                // DoLoginFacebookAction, which keeps IsLoading raised and clears it itself when
                // the server login ends. Every other status just clears IsLoading and shows no
                // alert.
                switch (result.Status)
                {
                    case FacebookActionStatus.Completed:
                        var token = LoadFacebookData();
                        DoLoginFacebookAction(token);
                        break;
                    case FacebookActionStatus.Canceled:
                        IsLoading = false;
                        break;
                    case FacebookActionStatus.Unauthorized:
                        IsLoading = false;
                        break;
                    case FacebookActionStatus.Error:
                        IsLoading = false;
                        break;
                }
            }
            catch(ServerException exception)
            {
                // These catches cover the Facebook dialog and the token read;
                // DoLoginFacebookAction is async void and reports its own errors through its own
                // catches.
                BaseSingleton<AlertManager>.Instance.ShowAlert(exception.Message, Resources["exception_error_title"],Resources["exception_accept_button_text"]);

                IsLoading = false;
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(Resources["exception_message"], Resources["exception_error_title"],Resources["exception_accept_button_text"]);

                IsLoading = false;
            }
        }

        [CommandViewModel]
        public async void DoAppleLogin(object state)
        {
            // A null account ends the command with no alert and no change to IsLoading.
            var account = await DependencyService.Get<IAppleSignInService>().SignInAsync();

            if (account != null)
            {
                // Once an Apple login has been stored, the stored id, name, last name and email
                // replace whatever the new sign-in returned before the server login runs.
                if (Preferences.Get("LoggedInKey", false))
                {
                    account.UserId = await SecureStorage.GetAsync("AppleUserIdKey");
                    account.Name = await SecureStorage.GetAsync("AppleNameKey");
                    account.LastName = await SecureStorage.GetAsync("AppleLastNameKey");
                    account.Email = await SecureStorage.GetAsync("AppleEmailKey");

                    DoLoginApple(account);
                }
                else if (!string.IsNullOrEmpty(account.Email))
                {
                    // First sign-in that returns an email: the preference is set and all four
                    // account fields are stored in SecureStorage so later sign-ins can reuse them.
                    Preferences.Set("LoggedInKey", true);

                    await SecureStorage.SetAsync("AppleUserIdKey", account.UserId);
                    await SecureStorage.SetAsync("AppleNameKey", account.Name);
                    await SecureStorage.SetAsync("AppleLastNameKey", account.LastName);
                    await SecureStorage.SetAsync("AppleEmailKey", account.Email);

                    DoLoginApple(account);
                }
                else
                {
                    // When nothing is stored and no email was returned, the login cannot proceed,
                    // so only an alert is shown.
                    BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["login_applelogin_error_text"], BaseSingleton<LocalizedResources>.Instance["exception_error_title"]
                        , BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"]);
                }
            }
        }

        [CommandViewModel]
        public void DoRegister(object state)
        {
            // Uses the same close callback as the login popup, so closing either popup clears both
            // flags, and a returned token goes through the same server login.
            if (!isPopUpRegistrationOpen && !isPopUpLoginOpen)
            {
                IsLoading = true;
                isPopUpRegistrationOpen = true;

                BaseSingleton<PageManager>.Instance.OpenRegistrationPopUp(OnPopUpLoginClosed);

                IsLoading = false;
            }
        }

        /// <summary>
        /// Resets the entered credentials to empty strings and clears IsLoading; the popup flags
        /// are left as they are.
        /// </summary>
        public void ClearData()
        {
            IsLoading = false;
            UserName = "";
            Password = "";
        }

        string LoadFacebookData()
        {
            return CrossFacebookClient.Current.ActiveToken;
        }
        #endregion
        #region EVENTS

        /// <summary>
        /// sender carries the popup's result. A null sender means the popup closed with no token,
        /// so only the flags are reset. Otherwise sender must be a string, and any other type
        /// throws InvalidCastException.
        /// </summary>
        void OnPopUpLoginClosed(object sender, EventArgs args)
        {
            isPopUpLoginOpen = false;
            isPopUpRegistrationOpen = false;

            if (sender != null)
            {
                string wordpressToken = (string)sender;
                // Because wordpressToken is typed string, overload resolution picks the private
                // DoLogin(string) server login rather than the DoLogin(object) command that opens
                // the popup.
                DoLogin(wordpressToken);
            }
        }
        #endregion
        #region PRIVATE METHODS

        /// <summary>
        /// Server login with a popup token. If DataManager.Login returns true, the login view is
        /// hidden and the flow continues to Start, passing through the welcome popup when
        /// HasProfile is false. A false result shows the login-failed alert, a ServerException
        /// shows its own message, and any other exception shows a generic one. IsLoading is cleared
        /// after every outcome.
        /// </summary>
        async void DoLogin(string code)
        {
            IsLoading = true;

            try
            {
                if (await BaseSingleton<DataManager>.Instance.Login(code))
                {
                    var hasProfile = BaseSingleton<DataManager>.Instance.HasProfile;
                    
                    // Hidden here for the time between a successful login and Start, which sets it
                    // back to true.
                    LoginIsVisible = false;

                    if (!hasProfile)
                    {
                        BaseSingleton<PageManager>.Instance.OpenWelcomePopUp((s, e) =>
                        {
                            Start();
                        });
                    }
                    else
                    {
                        Start();
                    }
                }
                else
                {
                    BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["login_failed_message_text"], BaseSingleton<LocalizedResources>.Instance["login_failed_message_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"]);
                }
            }
            catch (ServerException exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(exception.Message, BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"]);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["exception_message"], BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"]);
            }

            IsLoading = false;
        }

        /// <summary>
        /// Same flow as DoLogin(string), but the Facebook access token is sent through
        /// DataManager.LoginWithFacebook.
        /// </summary>
        async void DoLoginFacebookAction(string token)
        {
            IsLoading = true;

            try
            {
                if (await BaseSingleton<DataManager>.Instance.LoginWithFacebook(token))
                {
                    var hasProfile = BaseSingleton<DataManager>.Instance.HasProfile;

                    LoginIsVisible = false;

                    if (!hasProfile)
                    {
                        BaseSingleton<PageManager>.Instance.OpenWelcomePopUp((s, e) =>
                        {
                            Start();
                        });
                    }
                    else
                    {
                        Start();
                    }
                }
                else
                {
                    BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["login_failed_message_text"], BaseSingleton<LocalizedResources>.Instance["login_failed_message_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"]);
                }
            }
            catch (ServerException exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(exception.Message, BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"]);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["exception_message"], BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"]);
            }

            IsLoading = false;
        }

        /// <summary>
        /// Same flow as DoLogin(string), but the Apple account is sent through
        /// DataManager.LoginWithApple.
        /// </summary>
        async void DoLoginApple(AppleAccount account)
        {
            IsLoading = true;

            try
            {
                if (await BaseSingleton<DataManager>.Instance.LoginWithApple(account))
                {
                    var hasProfile = BaseSingleton<DataManager>.Instance.HasProfile;

                    LoginIsVisible = false;

                    if (!hasProfile)
                    {
                        BaseSingleton<PageManager>.Instance.OpenWelcomePopUp((s, e) =>
                        {
                            Start();
                        });
                    }
                    else
                    {
                        Start();
                    }
                }
                else
                {
                    BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["login_failed_message_text"], BaseSingleton<LocalizedResources>.Instance["login_failed_message_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"]);
                }
            }
            catch (ServerException exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(exception.Message, BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"]);
            }
            catch (Exception)
            {
                BaseSingleton<AlertManager>.Instance.ShowAlert(BaseSingleton<LocalizedResources>.Instance["exception_message"], BaseSingleton<LocalizedResources>.Instance["exception_error_title"], BaseSingleton<LocalizedResources>.Instance["exception_accept_button_text"]);
            }

            IsLoading = false;
        }

        /// <summary>
        /// Makes the login view visible again, then hands HasProfile to PageManager.DoLogin.
        /// HasProfile is read at the moment Start runs, so any change made while the welcome popup
        /// was open is what PageManager receives.
        /// </summary>
        void Start()
        {
            LoginIsVisible = true;

            IsLoading = true;

            BaseSingleton<PageManager>.Instance.DoLogin(BaseSingleton<DataManager>.Instance.HasProfile);

            IsLoading = false;
        }
        #endregion
    }
}
