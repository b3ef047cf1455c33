// Stand-in for the renderers of the Xamarin.Forms Android platform: each shows its element as Android views that
// hold what the element says, and tells its subclass of element and property changes as Forms does.
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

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

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement)
        {
        }
    }

    public static class Platform
    {
        public static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        public static IVisualElementRenderer GetRenderer(VisualElement element) => (IVisualElementRenderer)element.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer) => element.SetValue(RendererProperty, renderer);

        /// <summary>The renderer registered for the element's type, made with the context, holding the element.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context) ?? new DefaultRenderer(context);
            renderer.SetElement(element);
            SetRenderer(element, renderer);
            return renderer;
        }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public AView View => this;

        public AViewGroup ViewGroup => this;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>Shows each visual child of the element, if any, through its own renderer, in place of the views shown before.</summary>
        protected void ShowChildRenderers()
        {
            RemoveAllViews();
            if (Element == null)
                return;
            foreach (var child in ((IElementController)Element).LogicalChildren.OfType<VisualElement>())
                AddView(Platform.CreateRendererWithContext(child, Context).View);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
                Element.PropertyChanged -= OnElementPropertyChanged;
            RemoveAllViews();
            base.Dispose(disposing);
        }
    }

    /// <summary>For elements without a renderer of their own, such as layouts: shows their children.</summary>
    internal class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<VisualElement> e)
        {
            base.OnElementChanged(e);
            ShowChildRenderers();
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            AddView(control);
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);
            ShowChildRenderers();
        }
    }

    /// <summary>An edit text that shows the entry's or editor's text.</summary>
    public abstract class InputViewRenderer<TElement> : ViewRenderer<TElement, EditText> where TElement : InputView
    {
        protected InputViewRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Entry and editor text is copied into the edit text only when the element is set. Later
        /// changes to Text are not followed, and typing does not reach the element, unlike Forms,
        /// which keeps both in step.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new EditText(Context));
            Control.Text = e.NewElement.Text;
        }
    }

    public class EntryRenderer : InputViewRenderer<Entry>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }

    public class EditorRenderer : InputViewRenderer<Editor>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        [Obsolete("Use the constructor that takes a Context")]
        public LabelRenderer() : base(Forms.Context)
        {
        }

        public LabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null)
                return;
            if (Control == null)
                SetNativeControl(new TextView(Context));
            Control.Text = e.NewElement.Text;
        }

        /// <summary>
        /// Only Text is followed here. The Forms label renderer also updates colour, font,
        /// alignment and other label properties when they change.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName)
                Control.Text = Element.Text;
        }
    }

    /// <summary>Holds the scroll view's content in a content view.</summary>
    public class ScrollViewRenderer : FrameLayout, IVisualElementRenderer
    {
        [Obsolete("Use the constructor that takes a Context")]
        public ScrollViewRenderer() : this(Forms.Context)
        {
        }

        public ScrollViewRenderer(Context context) : base(context)
        {
        }

        public VisualElement Element { get; private set; }

        public AView View => this;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = element;
            OnElementChanged(new VisualElementChangedEventArgs(oldElement, element));
        }

        /// <summary>
        /// The content sits in plain frame layouts, so nothing scrolls, and a later change of
        /// Content is not shown, unlike the Forms scroll view renderer.
        /// </summary>
        protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
        {
            RemoveAllViews();
            if (e.NewElement == null)
                return;
            var content = new FrameLayout(Context);
            if (((ScrollView)e.NewElement).Content is View view)
                content.AddView(Platform.CreateRendererWithContext(view, Context).View);
            AddView(content);
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    using global::Android.Util;
    using AndroidX.AppCompat.Widget;
    using AndroidX.ViewPager.Widget;
    using Google.Android.Material.Tabs;

    public abstract class ViewRenderer<TView, TNativeView> : Xamarin.Forms.Platform.Android.ViewRenderer<TView, TNativeView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>A 56 dp toolbar above the current page.</summary>
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        private AView _pageView;

        public NavigationPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            RemoveAllViews();
            _pageView = null;
            if (e.NewElement == null)
                return;
            var height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 56, Resources.DisplayMetrics);
            // The toolbar stays empty: it shows no title, back arrow or toolbar items, which Forms
            // takes from the current page.
            AddView(new Toolbar(Context) { LayoutParameters = new LayoutParams(LayoutParams.MatchParent, height) });
            ShowCurrentPage();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == NavigationPage.CurrentPageProperty.PropertyName)
                ShowCurrentPage();
        }

        private void ShowCurrentPage()
        {
            if (_pageView != null)
                RemoveView(_pageView);
            var page = Element.CurrentPage;
            _pageView = page == null ? null : (Platform.GetRenderer(page) ?? Platform.CreateRendererWithContext(page, Context)).View;
            if (_pageView != null)
                AddView(_pageView);
        }
    }

    /// <summary>A view pager, then a tab strip with a tab for each page.</summary>
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        public TabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            RemoveAllViews();
            if (e.NewElement == null)
                return;
            // The view pager gets no adapter, so no page of the tabbed page is rendered. The tabs
            // are not linked to the pager and are not updated when pages or titles change, unlike
            // Forms.
            AddView(new ViewPager(Context));
            var tabs = new TabLayout(Context);
            foreach (var page in e.NewElement.Children)
                tabs.AddTab(tabs.NewTab().SetText(page.Title));
            AddView(tabs);
        }
    }
}
