using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace RalsaTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DisciplinesDetailView : ContentView
	{
        public DisciplinesDetailView()
        {
            // Builds the compiled XAML layout; named elements are null before this call.
            InitializeComponent();
        }
    }
}
