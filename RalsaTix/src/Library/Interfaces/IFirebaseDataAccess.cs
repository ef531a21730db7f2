/*
 * Declares write-only logging calls for purchases, notification registration requests, errors and
 * events, each taking a tag where one is given.
 */
namespace RalsaTix.Library.Interfaces
{
    public interface IFirebaseDataAccess
    {
        void AddInAppBilling(string tag, string purchaseJson);
        void AddNotificationRegister(string request);
        void AddError(string tag, string error);
        void AddEvent(string tag, string message);
    }
}
