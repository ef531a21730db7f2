/*
 * Implements IDbDataAccess with only an empty parameterless constructor, holding no fields and no
 * state.
 */
namespace RalsaTix.Library.DataAccess
{
    using Newtonsoft.Json.Linq;
    using SilentiumApps.Xamarin.Base.Base;
    using SilentiumApps.Xamarin.Base.Support;
    using RalsaTix.Library.Interfaces;
    using RalsaTix.Library.Supports;
    using RalsaTix.Models;
    using SilentiumApps.Xamarin.Base.Services;
    using RalsaTix.Library.Managers;
    using Xamarin.Forms;
    using Plugin.InAppBilling;

    public class DbDataAccess : IDbDataAccess
    {
        public DbDataAccess()
        {
        }
    }
}
