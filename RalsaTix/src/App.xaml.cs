/*
 * Boots the app by loading localized resources in the stored language, setting up the page manager
 * and then choosing a start route from the saved session. With a usable session, the stored token
 * goes to the network singleton before navigation, and notification arguments replace the default
 * signed-in start. Sleeping marks the next return as a new session.
 */
using SilentiumApps.Xamarin.Base.Base;
using SilentiumApps.Xamarin.Base.Support;
using RalsaTix.Library.Managers;
using RalsaTix.Managers;
using RalsaTix.Resources;
using RalsaTix.Support;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App(PageArgs args = null)
        {
            InitializeComponent();

            BaseSingleton<LocalizedResources>.Instance.Init(BaseSingleton<DataManager>.Instance.AppLanguage);

            BaseSingleton<PageManager>.Instance.Init();

            Session session = BaseSingleton<DataManager>.Instance.Session;
            // A missing session, a null token or a user id of 0 each fall through to the
            // signed-out start.
            if (session != null && session.Token != null && session.UserId != 0)
            {
                BaseSingleton<Network>.Instance.Token = BaseSingleton<DataManager>.Instance.Session.Token;
                if (args == null)
                {
                    BaseSingleton<PageManager>.Instance.InitWithSession();
                }
                else
                {
                    BaseSingleton<PageManager>.Instance.OpenFromNotification(args);
                }
            }
            else
            {
                BaseSingleton<PageManager>.Instance.InitWithoutSession();
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
            BaseSingleton<DataManager>.Instance.IsNewSession = true;
        }

        protected override void OnResume()
        {
            // Resuming on iOS sets a black status bar style again.
            if (Device.RuntimePlatform == Device.iOS)
            {
                DependencyService.Get<Library.Interfaces.IPageService>()
                    .SetStatusBarStyleToBlack();
            }
        }
    }
}
