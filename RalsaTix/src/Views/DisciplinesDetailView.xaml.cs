/*
 * Builds the detail view for a discipline and the code-built cell template for its comments list.
 * The constructor hands the optional discipline to a new DisciplinesDetailViewModel that serves as
 * the binding context. It then loads the XAML and sets the list's template. CreateCommentCell
 * builds each comment row: a round avatar, a bold user name, the comment body and a bottom
 * separator. Those controls bind to the Image, UserName and Body properties of whatever item the
 * list assigns to the cell.
 */
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using RalsaTix.Models;
using RalsaTix.ViewModels;
using RalsaTix.ViewModels.Views;

namespace RalsaTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DisciplinesDetailView : ContentView
	{
        public DisciplinesDetailView(DisciplineModel discipline = null)
        {
            // Setting the binding context before InitializeComponent means the elements the XAML
            // creates inherit the view model as soon as they are added to the tree.
            this.BindingContext = new DisciplinesDetailViewModel(discipline);
            InitializeComponent();
            BackgroundColor = (Color)Application.Current.Resources["ColorGray"];
            // commentsList comes from the XAML, so this must run after InitializeComponent. The
            // DataTemplate calls CreateCommentCell each time the list needs a new cell, so no
            // controls are shared between rows.
            commentsList.ItemTemplate = new DataTemplate(CreateCommentCell);
        }

        /// <summary>
        /// Every resource key used here must exist in the application resources with the cast type.
        /// A missing key makes the dictionary indexer throw, and a wrong stored type makes the cast
        /// throw.
        /// </summary>
        private static ViewCell CreateCommentCell()
        {
            var resources = Application.Current.Resources;

            var grid = new Grid
            {
                MinimumHeightRequest = 60,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 10, 0, 0)
            };
            // Column 0 is a fixed 40 units for the avatar, and column 1 takes the remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // Rows are 20, 20, auto and 10 units high, so the 40-unit avatar spanning rows 0 and 1
            // exactly fills them.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });

            var image = new CachedImage
            {
                BackgroundColor = (Color)resources["ColorGray"],
                ErrorPlaceholder = "default_profile_image",
                LoadingPlaceholder = "default_profile_image",
                HeightRequest = 40,
                WidthRequest = 40,
                Aspect = Aspect.AspectFill
            };
            // While the image is loading, or if it fails, the default_profile_image placeholder is
            // shown instead.
            image.SetBinding(CachedImage.SourceProperty, "Image");

            // A corner radius of 20 is half the 40-unit size, so clipping the image to the frame
            // makes the avatar a circle.
            var imageFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 20,
                BackgroundColor = Color.Transparent,
                HeightRequest = 40,
                WidthRequest = 40,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                HasShadow = false,
                IsClippedToBounds = true,
                Content = image
            };
            Grid.SetColumn(imageFrame, 0);
            Grid.SetRow(imageFrame, 0);
            Grid.SetRowSpan(imageFrame, 2);
            grid.Children.Add(imageFrame);

            var userNameLabel = new Label
            {
                FontSize = (double)resources["xSmall"],
                TextColor = (Color)resources["ColorBlack"],
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            userNameLabel.SetBinding(Label.TextProperty, "UserName");
            Grid.SetColumn(userNameLabel, 1);
            Grid.SetRow(userNameLabel, 0);
            grid.Children.Add(userNameLabel);

            var bodyLabel = new Label
            {
                FontSize = (double)resources["xSmall"],
                TextColor = (Color)resources["ColorGray"],
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            bodyLabel.SetBinding(Label.TextProperty, "Body");
            Grid.SetColumn(bodyLabel, 1);
            Grid.SetRow(bodyLabel, 1);
            // Spanning into the auto row lets a long body push the cell taller instead of being
            // cut off at 20 units.
            Grid.SetRowSpan(bodyLabel, 2);
            grid.Children.Add(bodyLabel);

            // The negative 25-unit horizontal margins stretch the line past both edges of the
            // grid.
            var separator = new BoxView
            {
                HeightRequest = 1,
                Margin = new Thickness(-25, 0, -25, 0),
                BackgroundColor = (Color)resources["HorizontalLineColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetColumn(separator, 0);
            // Row 3 is the fixed 10-unit bottom row, and the separator spans both columns so it
            // runs under the avatar as well.
            Grid.SetRow(separator, 3);
            Grid.SetColumnSpan(separator, 2);
            grid.Children.Add(separator);

            return new ViewCell { View = grid };
        }
    }
}

