/*
 * Lists the billing periods a subscription can have.
 */
namespace RalsaTix.Library.Enums
{
    public enum SubscriptionInterval
    {
        Weekly,
        Monthly,
        Yearly
    }
}
