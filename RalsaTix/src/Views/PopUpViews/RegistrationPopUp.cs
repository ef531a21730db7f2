using RalsaTix.Library.Support;

namespace RalsaTix.Views.PopUpViews
{
    /// <summary>
    /// The web service's registration page, handled as LoginPopUp handles the sign-in page.
    /// </summary>
    public class RegistrationPopUp : LoginPopUp
    {
        public RegistrationPopUp() : base(ConfigValues.RegistrationUrl)
        {
        }
    }
}
