// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, the activity that shows the app's pages
// (appearing and disappearing as Android's renderers send them, alerts answered as the phone says),
// renderers for the views that export one.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            Color.SetAccent(Color.FromHex("#33B5E5"));
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    sealed class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;
        /// <summary>
        /// This stub always reports the light theme, unlike Xamarin.Forms on Android, which reads
        /// the theme from the device's UI mode configuration.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// This stub runs the action at once on the calling thread and always reports that no
        /// invoke is required, unlike Xamarin.Forms on Android, which posts the action to the main
        /// looper and checks which thread is calling.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        /// <summary>
        /// Timers, hashes, named colors, streams, storage, opening links and quitting throw
        /// NotSupportedException here, where Xamarin.Forms on Android carries them out.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size switch { NamedSize.Micro => 10, NamedSize.Medium => 17, NamedSize.Large => 22, _ => 14 };
        public Color GetNamedColor(string name) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
    }

    sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// This stub gives an empty dictionary, so the Device.Styles keys that Xamarin.Forms on
        /// Android puts in the system resources are absent.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    public class FormsAppCompatActivity : Activity
    {
        Application application;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            // No dialog is shown, unlike Xamarin.Forms on Android: an alert from a page under the
            // application is printed and answered with Phone.AlertAnswer.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, alert) =>
            {
                if (!Shows(page)) return;
                Console.WriteLine($"Alert: {alert.Title}: {alert.Message} [{alert.Accept}/{alert.Cancel}] {(Phone.AlertAnswer ? alert.Accept : alert.Cancel)}");
                alert.SetResult(Phone.AlertAnswer);
            });
            if (application.MainPage is NavigationPage navigation)
            {
                navigation.Pushed += (s, e) => Show(navigation.Navigation.NavigationStack[^2], e.Page);
                navigation.Popped += (s, e) => Show(e.Page, navigation.CurrentPage);
            }
            Show(null, application.MainPage);
        }

        bool Shows(Element element) => element is not null && (element == application || Shows(element.Parent));

        void Show(Page leaving, Page coming)
        {
            leaving?.SendDisappearing();
            Render(coming);
            coming.SendAppearing();
        }

        void Render(Element element)
        {
            if (element is VisualElement view && !view.IsPlatformEnabled)
            {
                view.IsPlatformEnabled = true;
                var renderer = Registrar.Registered.GetHandlerType(view.GetType());
                if (renderer is not null) Platform.SetRenderer(view, (IVisualElementRenderer)Activator.CreateInstance(renderer, this));
            }
            foreach (var child in ((IElementController)element).LogicalChildren) Render(child);
        }

        protected internal override void OnPause() => application.MainPage.SendDisappearing();
        protected internal override void OnResume() => application.MainPage.SendAppearing();
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new();

        public static IVisualElementRenderer GetRenderer(VisualElement element) => renderers.TryGetValue(element, out var renderer) ? renderer : null;

        public static void SetRenderer(VisualElement element, IVisualElementRenderer renderer)
        {
            renderers.AddOrUpdate(element, renderer);
            renderer.SetElement(element);
        }
    }

    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.ViewGroup, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
        protected void SetNativeControl(TNativeView control) => Control = control;
    }
}
