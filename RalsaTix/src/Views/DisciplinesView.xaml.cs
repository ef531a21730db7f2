/*
 * Wires a discipline list to its view model: the model gets a callback that scrolls the list to an
 * item, the search entry's return key runs the model's search command, and the search field gets
 * focus whenever its frame becomes visible.
 */
using System;
using RalsaTix.ViewModels.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisciplinesView : ContentView
    {
        public DisciplinesView()
        {
            BindingContext = new DisciplinesViewModel(SetScrollPositionList);
            InitializeComponent();
            // Runs after InitializeComponent, which creates searchEntry.
            searchEntry.ReturnCommand = (BindingContext as DisciplinesViewModel)["OnSearch"];
            searchFrame.PropertyChanged += SearchFrame_PropertyChanged;
            
        }

        private void SearchFrame_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsVisible")){
                if (searchFrame.IsVisible){
                    searchEntry.SetFocus();
                    return;
                }
            }
        }

        public void SetScrollPositionList(object sender, EventArgs args)
        {
            // A sender that isn't a DisciplineModel throws InvalidCastException.
            var model = (RalsaTix.Models.DisciplineModel)sender;
            disciplinesList.ScrollTo(model, ScrollToPosition.MakeVisible, false);
        }
    }
}
