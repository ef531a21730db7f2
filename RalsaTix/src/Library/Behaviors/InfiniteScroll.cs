/*
 * Runs the list view model's load-more command when the list's last item comes into view.
 * OnAttachedTo stores the list, copies its binding context and subscribes to two list events;
 * OnDetachingFrom removes both handlers before clearing the stored list. The command is bound
 * against the list's view model, so the binding context is copied again each time the list's
 * context changes.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace RalsaTix.Library.Behaviors
{
    /// <summary>
    /// Runs LoadMoreCommand when the list's last item appears. The behaviour takes the list's
    /// binding context so that its command binding resolves against the list's view model.
    /// </summary>
    public class InfiniteScroll : Behavior<ListView>
    {
        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteScroll));

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        ListView List;

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            List = bindable;
            // A behavior does not take the list's binding context on its own; without this copy,
            // LoadMoreCommand would have no binding source.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListBindingContextChanged;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.BindingContextChanged -= OnListBindingContextChanged;
            bindable.ItemAppearing -= OnItemAppearing;
            List = null;
            base.OnDetachingFrom(bindable);
        }

        void OnListBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = List.BindingContext;
        }

        void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Only the last item of an IList source triggers a load. For example, with 20 items
            // only the item at index 19 does. An empty list or a source that is not an IList never
            // triggers one, and CanExecute lets the command turn a call down.
            if (List.ItemsSource is IList items && items.Count > 0 && Equals(e.Item, items[items.Count - 1]) && LoadMoreCommand != null && LoadMoreCommand.CanExecute(null))
            {
                LoadMoreCommand.Execute(null);
            }
        }
    }
}
