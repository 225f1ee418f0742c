// Stand-in for AndroidX AppCompat and the Xamarin.Forms Android platform: Forms.Init installs the platform
// services, the activity loads and starts the application and shows its pages, and alerts, action sheets
// and prompts are answered from the phone's queue of answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Emulador;
using Xamarin.Forms.Internals;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object Subscriber = new object();

        public static bool IsInitialized { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName);
            MessagingCenter.Unsubscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Subscriber, Page.AlertSignalName, (page, args) =>
                args.SetResult(Telefono.Responder(args.Title, args.Message, new[] { args.Accept, args.Cancel }) == args.Accept && args.Accept != null));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Subscriber, Page.ActionSheetSignalName, (page, args) =>
                args.SetResult(Telefono.Responder(args.Title, null, new[] { args.Cancel, args.Destruction }.Concat(args.Buttons)) ?? args.Cancel));
            MessagingCenter.Subscribe<Page, PromptArguments>(Subscriber, Page.PromptSignalName, (page, args) =>
            {
                Telefono.Respuestas.TryDequeue(out var text);
                lock (Telefono.Dialogos) Telefono.Dialogos.Add(new Dialogo { Titulo = args.Title, Mensaje = args.Message, Botones = new List<string> { args.Accept, args.Cancel }, Respuesta = text });
                args.SetResult(text);
            });
            IsInitialized = true;
        }

        class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// The screen sizes and scale are fixed here, where Xamarin.Forms reads them from the
            /// device's display.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2340);
            public override Size ScaledScreenSize => new Size(411, 891);
            public override double ScalingFactor => 2.625;
        }

        class AndroidSystemResourcesProvider : ISystemResourcesProvider
        {
            /// <summary>
            /// This gives an empty dictionary, so none of the built-in Device.Styles entries exist,
            /// unlike the Android platform, which fills them.
            /// </summary>
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class AndroidTicker : Ticker
        {
            Timer _timer;
            /// <summary>
            /// Signals come every 16 ms from a thread-pool timer rather than from Android's
            /// animation frame callbacks on the UI thread.
            /// </summary>
            protected override void EnableTimer() => _timer = new Timer(_ => SendSignals(), null, 16, 16);
            protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
        }

        /// <summary>The phone has no separate UI thread here: work posted to it runs at once.</summary>
        class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            /// <summary>
            /// The theme is always Light here, where Android reads it from the current UI mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => action();
            public Ticker CreateTicker() => new AndroidTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            public Color GetNamedColor(string name) => Color.Default;
            /// <summary>
            /// Every view measures as zero here, whereas the renderers measure the native view.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
            /// <summary>
            /// This always throws, where Android gives the application's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            /// <summary>
            /// The URI is ignored here, where Android opens it in a viewing activity.
            /// </summary>
            public void OpenUriAction(Uri uri) { }
            public void QuitApplication() { }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Medium => 17, NamedSize.Large => 22,
                NamedSize.Title => 24, NamedSize.Subtitle => 16, NamedSize.Caption => 12, NamedSize.Header => 96, _ => 14
            };

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                    return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }

            /// <summary>
            /// The callback runs on the thread pool here, whereas Android runs it on the main
            /// thread.
            /// </summary>
            public void StartTimer(TimeSpan interval, Func<bool> callback) =>
                Task.Run(async () => { do await Task.Delay(interval); while (callback()); });
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Shows the application's pages as the Android renderers do: the page on screen appears, and
    /// disappears when another takes its place (a popup shows over it and leaves it on screen).
    /// </summary>
    public class FormsAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        Application _application;
        Page _shown;
        bool _started;

        public int TabLayoutResource { get; set; }
        public int ToolbarResource { get; set; }

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected override void OnActivityResult(int requestCode, [global::Android.Runtime.GeneratedEnum] global::Android.App.Result resultCode, Intent data) =>
            base.OnActivityResult(requestCode, resultCode, data);

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [global::Android.Runtime.GeneratedEnum] global::Android.Content.PM.Permission[] grantResults) =>
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            application.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) ShowPage(); };
            ShowPage();
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application == null || _started) return;
            _started = true;
            _application.SendStart();
        }

        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }

        /// <summary>A page with a renderer runs the alerts and actions it held back.</summary>
        static void Render(Page page)
        {
            page.IsPlatformEnabled = true;
            if (page is NavigationPage navigation)
                foreach (var child in navigation.Navigation.NavigationStack) child.IsPlatformEnabled = true;
        }

        void ShowPage()
        {
            var page = _application.MainPage;
            if (ReferenceEquals(page, _shown)) return;
            if (_shown is NavigationPage oldNavigation) Unwatch(oldNavigation);
            _shown?.SendDisappearing();
            _shown = page;
            if (page == null) return;
            if (page is NavigationPage navigation) Watch(navigation);
            Render(page);
            page.SendAppearing();
        }

        void Watch(NavigationPage navigation)
        {
            navigation.Pushed += OnPushed;
            navigation.Popped += OnPopped;
        }

        void Unwatch(NavigationPage navigation)
        {
            navigation.Pushed -= OnPushed;
            navigation.Popped -= OnPopped;
        }

        void OnPushed(object sender, NavigationEventArgs e)
        {
            var stack = ((NavigationPage)sender).Navigation.NavigationStack;
            if (stack.Count > 1) stack[stack.Count - 2].SendDisappearing();
            Render(e.Page);
            e.Page.SendAppearing();
        }

        void OnPopped(object sender, NavigationEventArgs e)
        {
            e.Page.SendDisappearing();
            ((NavigationPage)sender).CurrentPage?.SendAppearing();
        }
    }
}
