// Stand-in for Mono.Android's views and widgets: the native controls the renderers hold.
using System;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        /// <summary>
        /// Every view here starts with a drawable background and a padding of 8 on each side; in
        /// Android a plain View starts with a null background and zero padding, and a widget's
        /// defaults come from its theme style.
        /// </summary>
        public Drawable Background { get; set; } = new Drawable();
        public int PaddingLeft { get; private set; } = 8;
        public int PaddingTop { get; private set; } = 8;
        public int PaddingRight { get; private set; } = 8;
        public int PaddingBottom { get; private set; } = 8;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public float LineSpacingExtra { get; private set; }
        public float LineSpacingMultiplier { get; private set; } = 1;

        public void SetLineSpacing(float add, float mult)
        {
            LineSpacingExtra = add;
            LineSpacingMultiplier = mult;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class CompoundButton : Views.View
    {
        private bool isChecked;

        public CompoundButton(Context context) : base(context)
        {
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        /// <summary>
        /// Raises CheckedChange when the value changes, as a tap does.
        /// </summary>
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }

        public Drawable ThumbDrawable { get; } = new Drawable();
        public Drawable TrackDrawable { get; } = new Drawable();
    }
}
