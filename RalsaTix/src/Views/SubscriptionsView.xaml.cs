/*
 * Compiled-XAML content view that creates its own subscriptions view model rather than receiving
 * one from a parent.
 */
using RalsaTix.ViewModels.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionsView : ContentView
    {
        public SubscriptionsView()
        {
            // The binding context is set before the XAML loads, so bindings find this view model
            // as elements are created.
            this.BindingContext = new SubscriptionsViewModel();   
            this.InitializeComponent();
        }
    }
}
