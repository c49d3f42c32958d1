// Stand-in for Xamarin.Forms.Platform.Android (Forms.Init, FormsAppCompatActivity,
// LoadApplication, renderer base types, Platform.GetRenderer, ColorExtensions) on the headless host.
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.OS;
using StandIns;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>The activity that called Init.</summary>
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context => context;

        internal static Context context;

        public static void Init(Context activity, Bundle bundle)
        {
            context = activity;
            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            // The idiom is fixed at Tablet and the flow direction at left-to-right here, whereas
            // Xamarin.Forms derives both from the device's screen and configuration.
            Device.SetIdiom(TargetIdiom.Tablet);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HeadlessSystemResources());
            FormsHost.Init();
        }

    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        /// <summary>Shows the application's MainPage on this activity and starts it.</summary>
        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            FormsHost.Load(application);
        }

        protected override void OnResume()
        {
            base.OnResume();
            application?.SendResume();
        }

        protected override void OnPause()
        {
            application?.SendSleep();
            base.OnPause();
        }

        public override void OnBackPressed()
        {
            if (!FormsHost.SendBack()) base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }
        global::Android.Views.View View { get; }
        [Obsolete("ViewGroup is obsolete as of version 2.3.5. Please use View instead.")]
        global::Android.Views.ViewGroup ViewGroup { get; }
        void SetElement(VisualElement element);
        void UpdateLayout();
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }

        /// <summary>
        /// Unlike Xamarin.Forms, this stub does not follow the element's property changes, so a
        /// renderer only picks up values when SetElement runs; ButtonRenderer's text is copied only
        /// then.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, Element));
        }

        /// <summary>
        /// Empty in this stub, whereas Xamarin.Forms lays out the native view to the element's
        /// bounds here.
        /// </summary>
        public void UpdateLayout() { }

        VisualElement IVisualElementRenderer.Element => Element;
        global::Android.Views.View IVisualElementRenderer.View => this;
        global::Android.Views.ViewGroup IVisualElementRenderer.ViewGroup => this;
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            AddView(control);
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            if (Control == null) SetNativeControl(new global::Android.Widget.Button(Context));
            if (e.NewElement != null) Control.Text = e.NewElement.Text;
            base.OnElementChanged(e);
        }
    }

    /// <summary>The native web view under a Forms WebView: holds the same document.</summary>
    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            if (Control == null) SetNativeControl(new global::Android.Webkit.WebView(Context));
            base.OnElementChanged(e);
            Sync();
        }

        internal void Sync()
        {
            if (Element?.Source is HtmlWebViewSource html) Control.LoadDataWithBaseURL(html.BaseUrl, html.Html, "text/html", "UTF-8", null);
            else if (Element?.Source is UrlWebViewSource url) Control.LoadUrl(url.Url);
        }
    }

    class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context) : base(context) { }
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>
        /// Xamarin.Forms returns only a renderer already attached to the element, or null; this
        /// stub makes one on first request and keeps it per element.
        /// </summary>
        public static IVisualElementRenderer GetRenderer(VisualElement bindable)
        {
            if (bindable == null) return null;
            var r = renderers.GetValue(bindable, e => {
                IVisualElementRenderer renderer = e is WebView ? new WebViewRenderer(Forms.context) : (IVisualElementRenderer)new DefaultRenderer(Forms.context);
                renderer.SetElement(e);
                return renderer;
            });
            (r as WebViewRenderer)?.Sync();
            return r;
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            if (self.IsDefault) return global::Android.Graphics.Color.Transparent;
            return new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
        }
    }
}
