// Stand-in for Xamarin.Forms.Platform.Android's platform services: a headless IPlatformServices
// whose main thread is the host's UI loop, with timers, a ticker that drives animations, named
// font sizes and a system-resources provider.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandIns
{
    public class HeadlessPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !UiLoop.IsUiThread;

        /// <summary>
        /// Always Light here, where Xamarin.Forms reads the device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => UiLoop.Post(action);

        public Ticker CreateTicker() => new HeadlessTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var bytes = MD5.HashData(Encoding.UTF8.GetBytes(input));
            var sb = new StringBuilder();
            foreach (var b in bytes) sb.Append(b.ToString("x2"));
            return sb.ToString();
        }

        /// <summary>The sizes Xamarin.Forms uses on Android, in dp.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            // The target element type and useOldSizes are ignored, unlike Xamarin.Forms, where
            // both can change the size.
            switch (size) {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>Only this machine is reached: file paths and loopback URLs.</summary>
        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            // Xamarin.Forms fetches any URI; this stub opens only file URIs and loopback addresses
            // and throws for the rest.
            if (uri.IsFile) return File.OpenRead(uri.LocalPath);
            if (!uri.IsLoopback) throw new HttpRequestException("the host only reaches this machine: " + uri);
            using (var client = new HttpClient()) {
                var bytes = await client.GetByteArrayAsync(uri, cancellationToken);
                return new MemoryStream(bytes);
            }
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(HostSettings.StorageFolder, ".isolated"));

        /// <summary>
        /// Writes a line to the host screen instead of starting a view intent as Xamarin.Forms
        /// does.
        /// </summary>
        public void OpenUriAction(Uri uri) => HostScreen.Write("open: " + uri);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var loop = UiLoop.Current;
            timer = new Timer(_ => loop.Post(() => {
                bool again;
                try { again = callback(); } catch { timer.Dispose(); throw; }
                if (!again) timer.Dispose();
            }), null, interval, interval);
        }

        public void QuitApplication() => HostScreen.Exit("application quit");

        /// <summary>An estimate from the text and font size, as a native view would measure.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // An estimate instead of a native measure: 5 characters at font 14 give 42 wide and
            // 19.6 high.
            string text = null;
            double font = 14;
            if (view is Label l) { text = l.Text; font = l.FontSize; }
            else if (view is Button b) { text = b.Text; font = b.FontSize; }
            else if (view is Entry e) { text = e.Text ?? e.Placeholder; font = e.FontSize; }
            double w = text == null ? 40 : Math.Max(8, text.Length * font * 0.6);
            double h = text == null ? 40 : font * 1.4;
            if (!double.IsInfinity(widthConstraint) && w > widthConstraint) w = widthConstraint;
            return new SizeRequest(new Size(w, h));
        }

        class FolderStorage : IIsolatedStorageFile
        {
            readonly string root;
            public FolderStorage(string root) { this.root = root; Directory.CreateDirectory(root); }
            string P(string p) => Path.Combine(root, p);
            public Task CreateDirectoryAsync(string path) { Directory.CreateDirectory(P(path)); return Task.CompletedTask; }
            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(P(path)));
            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(P(path)));
            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(P(path))));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(P(path), mode, access));
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(P(path), mode, access, share));
        }
    }

    /// <summary>Ticks every 16 ms on the UI loop while animations run.</summary>
    public class HeadlessTicker : Ticker
    {
        // Xamarin.Forms keeps one ticker for the process, so it ticks on whichever loop runs now.
        Timer timer;

        protected override void EnableTimer()
        {
            timer?.Dispose();
            timer = new Timer(_ => UiLoop.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    public class HeadlessDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(HostSettings.ScreenWidth, HostSettings.ScreenHeight);
        public override Size ScaledScreenSize => PixelScreenSize;
        /// <summary>
        /// Fixed at 1, where Xamarin.Forms uses the display density.
        /// </summary>
        public override double ScalingFactor => 1;
    }

    public class HeadlessSystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Empty here; Xamarin.Forms supplies the device styles through this provider.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
