// Stand-in for Xamarin.Forms' Android platform services (what Forms.Init sets on a phone): the main
// thread, timers, the animation ticker, named sizes and colours, views' native sizes, streams and the isolated store.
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
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.Host.Platform
{
    /// <summary>
    /// Implements Xamarin.Forms' platform services on top of a MainLoop. Main-thread checks, posted
    /// actions, repeating timers and the animation ticker all go through the loop, so their
    /// callbacks run on its thread. It reports Android as the runtime platform with a light theme
    /// and Android's text sizes, and hands view measuring to HostLayout.Measure. Remote streams
    /// come from one shared HttpClient, and the isolated store is a folder under the temp path.
    /// </summary>
    public class HostPlatformServices : IPlatformServices
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly MainLoop _loop;

        public HostPlatformServices(MainLoop loop)
        {
            _loop = loop;
        }

        /// <summary>
        /// Off the loop's thread, Forms must post its work through BeginInvokeOnMainThread instead
        /// of running it directly.
        /// </summary>
        public bool IsInvokeRequired => !_loop.IsOnMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>
        /// The action is captured by the lambda, so the state argument passed to Post is unused and
        /// left null.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);

        public Ticker CreateTicker() => new HostTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input)
        {
            using (var sha = SHA256.Create())
            {
                // Lowercase hex of the SHA-256 digest of the UTF-8 bytes: 32 bytes give 64
                // characters, and a byte 0x0A becomes "0a".
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }
        }

        public string GetMD5Hash(string input) => GetHash(input);

        /// <summary>Android's default text sizes, in device-independent units.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Large: return 22;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Caption: return 12;
                // NamedSize.Default, NamedSize.Medium and any other value get 18.
                default: return 18;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            // A non-success status gives a null stream rather than an exception, but a failed
            // connection still throws from GetAsync.
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new HostIsolatedStorage();

        /// <summary>No browser here: the URI that the app opens is printed.</summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"open: {uri}");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            // Declared before it is assigned so that the callback can capture it and dispose of
            // it.
            Timer timer = null;
            // The first tick comes after one interval, then one comes every interval, and each
            // tick is posted to the main loop. The timer stops once the callback returns false
            // there.
            timer = new Timer(_ => BeginInvokeOnMainThread(() =>
            {
                if (!callback())
                {
                    timer.Dispose();
                }
            }), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>What a view's native view asks for: <see cref="HostLayout.Measure"/>.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => HostLayout.Measure(view, widthConstraint, heightConstraint);

        private class HostTicker : Ticker
        {
            private readonly MainLoop _loop;
            private Timer _timer;

            public HostTicker(MainLoop loop)
            {
                _loop = loop;
            }

            protected override void EnableTimer()
            {
                // No delay, then a 16 ms period, so about 60 ticks a second. Each tick is posted
                // to the loop, so SendSignals runs on the main thread.
                _timer = new Timer(_ => _loop.Post(__ => SendSignals(), null), null, 0, 16);
            }

            protected override void DisableTimer()
            {
                // The null check covers a disable that comes before any enable. Clearing the field
                // lets a later enable start a fresh timer.
                _timer?.Dispose();
                _timer = null;
            }
        }

        private class HostIsolatedStorage : IIsolatedStorageFile
        {
            /// <summary>
            /// Every path the app gives is relative to this folder.
            /// </summary>
            private static readonly string Root = Path.Combine(Path.GetTempPath(), "BatMobile.Host", "isolated");

            private static string Full(string path) => Path.Combine(Root, path);

            /// <summary>
            /// Creating a folder that already exists does nothing, and the returned DirectoryInfo
            /// is discarded.
            /// </summary>
            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            /// <summary>
            /// Without an explicit share mode, other readers are allowed while the file is open.
            /// </summary>
            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            {
                // Parent folders are made first, so creating a file under a new folder works;
                // FileMode.Open on a missing file still throws.
                Directory.CreateDirectory(Path.GetDirectoryName(Full(path)));
                return Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
            }
        }
    }
}
