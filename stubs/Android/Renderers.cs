// Stand-in for Xamarin.Forms.Platform.Android's renderers and activity: FormsAppCompatActivity
// runs the app and, as Android's platform does, creates for each element on screen the renderer
// registered for its type and hands it the element.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            TView oldElement = Element;
            Element = (TView)element;
            // Creates the native control itself from the renderer's context; Xamarin.Forms'
            // ViewRenderer leaves Control null until the subclass calls SetNativeControl.
            Control ??= (TNativeView)Activator.CreateInstance(typeof(TNativeView), Context);
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        public void UpdateLayout()
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// Keeps the native switch's Checked in step with the element's IsToggled.
    /// </summary>
    public class SwitchRenderer : ViewRenderer<Switch, global::Android.Widget.Switch>
    {
        public SwitchRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Switch> e)
        {
            if (e.NewElement != null)
            {
                Control.Checked = e.NewElement.IsToggled;
                e.NewElement.Toggled += (sender, args) => Control.Checked = args.Value;
            }

            base.OnElementChanged(e);
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color((int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B), (int)(255 * self.A));
        }
    }

    public static class Platform
    {
        private static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return (IVisualElementRenderer)element.GetValue(RendererProperty);
        }

        /// <summary>
        /// Marks the pages platform-enabled and gives each element that has none the renderer
        /// registered for its type.
        /// </summary>
        internal static void Show(Element root, Context context)
        {
            foreach (VisualElement element in OnScreen(root))
            {
                if (element is Page)
                {
                    ((IVisualElementController)element).IsPlatformEnabled = true;
                }

                if (GetRenderer(element) == null)
                {
                    IVisualElementRenderer renderer = Internals.Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context);
                    if (renderer != null)
                    {
                        element.SetValue(RendererProperty, renderer);
                        renderer.SetElement(element);
                    }
                }
            }
        }

        internal static void Hide(Element root)
        {
            foreach (VisualElement element in OnScreen(root))
            {
                GetRenderer(element)?.Dispose();
                element.ClearValue(RendererProperty);
            }
        }

        /// <summary>
        /// The element and those under it, with list headers and footers, which are not logical
        /// children.
        /// </summary>
        private static IEnumerable<VisualElement> OnScreen(Element root)
        {
            foreach (Element element in root.Descendants().Prepend(root))
            {
                if (element is VisualElement visual)
                {
                    yield return visual;
                }

                if (element is ListView list)
                {
                    foreach (Element part in new[] { list.HeaderElement, list.FooterElement }.Where(part => part != null))
                    {
                        foreach (VisualElement partElement in OnScreen(part))
                        {
                            yield return partElement;
                        }
                    }
                }
            }
        }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            application.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                {
                    Platform.Hide(application.MainPage);
                }
            };
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage) && application.MainPage != null)
                {
                    Platform.Show(application.MainPage, this);
                }
            };
            application.DescendantAdded += (sender, e) => Platform.Show(e.Element, this);
            application.DescendantRemoved += (sender, e) => Platform.Hide(e.Element);
            application.ModalPushed += (sender, e) => Platform.Show(e.Modal, this);
            application.ModalPopped += (sender, e) => Platform.Hide(e.Modal);

            if (application.MainPage != null)
            {
                Platform.Show(application.MainPage, this);
            }

            application.SendStart();
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }
    }
}
