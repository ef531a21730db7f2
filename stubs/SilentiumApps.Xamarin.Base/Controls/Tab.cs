// Stand-in for SilentiumApps.Xamarin.Base (the maker's base library, not served): a row of tab titles
// (ItemsSource of ViewItem); a tap selects the tab and runs Command with its index as an int.
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace SilentiumApps.Xamarin.Base.Controls
{
    public class Tab : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<ViewItem>), typeof(Tab), null,
            propertyChanged: (b, o, n) => ((Tab)b).Build());

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(Tab), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Tab)b).Paint());

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(Tab));

        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(Tab), Color.Default,
            propertyChanged: (b, o, n) => ((Tab)b).Paint());

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(Tab), Color.Default,
            propertyChanged: (b, o, n) => ((Tab)b).Paint());

        readonly Grid row = new Grid { ColumnSpacing = 0 };

        public Tab()
        {
            Content = row;
        }

        public IEnumerable<ViewItem> ItemsSource
        {
            get => (IEnumerable<ViewItem>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        void Build()
        {
            row.Children.Clear();
            row.ColumnDefinitions.Clear();
            var index = 0;
            foreach (var item in ItemsSource ?? new ViewItem[0])
            {
                var position = index++;
                var title = new Label { Text = item.Title, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
                title.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Select(position)) });
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                row.Children.Add(title, position, 0);
            }
            Paint();
        }

        void Paint()
        {
            for (var i = 0; i < row.Children.Count; i++)
            {
                var title = (Label)row.Children[i];
                title.TextColor = TextColor;
                title.BackgroundColor = i == SelectedIndex ? SelectedBackgroundColor : Color.Transparent;
            }
        }

        void Select(int position)
        {
            SelectedIndex = position;
            if (Command?.CanExecute(position) == true)
                Command.Execute(position);
        }
    }
}
