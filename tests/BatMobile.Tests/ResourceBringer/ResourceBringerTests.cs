/*
 * Tests the resource bringer end to end against an in-process HttpListener that serves byte arrays
 * from a dictionary under "/files/". Each test instance gets a fresh cache directory. The
 * constructor starts the listener and a background accept loop, which records each request and
 * then answers it on its own task with the stored bytes or a 404. Setting the hold flag before a
 * request arrives makes its answer wait on a shared completion source, so tests can keep downloads
 * in flight, cancel them or fill the download queue. Dispose releases any held answers, closes the
 * listener and deletes the cache directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.PCL.ResourceBringer.ResourceCacher;
using Xunit;

namespace BatMobile.Tests.ResourceBringer
{
    /// <summary>
    /// The resource bringer against a local HTTP listener on 127.0.0.1, with a cache of its own.
    /// </summary>
    public class ResourceBringerTests : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly string _root;
        /// <summary>
        /// A unique temp folder per test instance, so each test starts from an empty cache; Dispose
        /// deletes it.
        /// </summary>
        readonly string _cache = Path.Combine(Path.GetTempPath(), "rb-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Maps a file name relative to "/files/" to the body served for it; a name absent here
        /// gets a 404.
        /// </summary>
        readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        /// <summary>
        /// Holds every accepted request in arrival order. Tests count it to know how many downloads
        /// reached the server and read its headers and query strings; ServeAsync adds to it under a
        /// lock.
        /// </summary>
        readonly List<HttpListenerRequest> _requests = new List<HttpListenerRequest>();
        /// <summary>
        /// Completing it lets every held response go on. A TaskCompletionSource can be set only
        /// once, so Dispose uses TrySetResult after tests that already set it.
        /// </summary>
        readonly TaskCompletionSource<bool> _release = new TaskCompletionSource<bool>();
        /// <summary>
        /// Read once per accepted request and passed to RespondAsync, so changing it affects only
        /// requests accepted afterwards.
        /// </summary>
        bool _holdResponses;

        public ResourceBringerTests()
        {
            // HttpListener prefixes must end with '/', which the "/files/" suffix gives; _root is
            // also the base address handed to the bringer.
            _root = AppTestHost.FreeHost() + "/files/";
            _listener.Prefixes.Add(_root);
            _listener.Start();
            // Not awaited: the loop ends by itself once the listener is stopped or closed and
            // GetContextAsync throws.
            Task.Run(ServeAsync);
        }

        async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await _listener.GetContextAsync(); }
                catch (Exception) { return; }
                lock (_requests) _requests.Add(context.Request);
                // Answering on a separate task keeps the loop accepting while earlier answers are
                // held, as in the busy-queue test with four held downloads and two more requests.
                _ = Task.Run(() => RespondAsync(context, _holdResponses));
            }
        }

        async Task RespondAsync(HttpListenerContext context, bool hold)
        {
            if (hold)
                await _release.Task;
            // For example, "/files/plans/a.pdf" gives "plans/a.pdf". AbsolutePath excludes the
            // query string, so "?rev=1" never reaches the lookup.
            string name = context.Request.Url.AbsolutePath.Substring("/files/".Length);
            try
            {
                // The status defaults to 200, so a known name returns its bytes and an unknown one
                // returns an empty 404 body.
                if (_files.TryGetValue(name, out byte[] data))
                    await context.Response.OutputStream.WriteAsync(data, 0, data.Length);
                else
                    context.Response.StatusCode = 404;
                context.Response.Close();
            }
            catch (HttpListenerException)
            {
                // The client went away (cancelled request).
            }
        }

        public void Dispose()
        {
            _release.TrySetResult(true);
            _listener.Close();
            if (Directory.Exists(_cache))
                Directory.Delete(_cache, true);
        }

        /// <summary>
        /// Builds an in-memory PDF with one page of width by height points holding a red square,
        /// for tests that need a real plan file.
        /// </summary>
        static byte[] OnePagePdf(float width, float height)
        {
            using (var stream = new MemoryStream())
            {
                using (var pdf = SKDocument.CreatePdf(stream))
                {
                    pdf.BeginPage(width, height).DrawRect(10, 10, 50, 50, new SKPaint { Color = SKColors.Red });
                    pdf.EndPage();
                    // Close finishes the document into the stream before ToArray reads it.
                    pdf.Close();
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Once installed with InitHttpCredentials, adds a fixed Bearer Authorization header to the
        /// requests the bringer sends.
        /// </summary>
        class BearerCredentials : SolbeRia.PCL.ResourceBringer.ResourceDownloader.ICredentials
        {
            public void ApplyHeaders(HttpRequestHeaders headers)
            {
                headers.Authorization = new AuthenticationHeaderValue("Bearer", "t0k3n");
            }
        }

        [Fact]
        public async Task DownloadsOnceThenFindsTheResourceInTheCache()
        {
            _files["photo.jpg"] = new byte[] { 1, 2, 3, 4 };
            var bringer = await SolbeRia.PCL.ResourceBringer.ResourceBringer.InitializeNewResourceBringerAsync(_root, _cache);

            // An image asked as an image is not converted: the downloaded file is given as it is.
            var first = await bringer.BringResourceFileAsync("photo.jpg", "photo.jpg", ResourceOutputFormat.IMAGE);
            // Asks for the same name a second time; the single recorded request below shows this
            // call is served from the cache.
            var second = await bringer.BringResourceFileAsync("photo.jpg", "photo.jpg", ResourceOutputFormat.IMAGE);

            Assert.Equal(ResourceBringerStatus.Available, first.ResourceStatus);
            Assert.Equal(Path.Combine(_cache, "photo.jpg"), first.Path);
            Assert.Equal(_files["photo.jpg"], File.ReadAllBytes(first.Path));
            Assert.Equal(first.Path, second.Path);
            Assert.Single(_requests);
            Assert.True(await bringer.CheckFileInCacheAsync("photo.jpg", ResourceFormat.JPG));
        }

        [Fact]
        public async Task SendsCredentialsAndMergesQueryParameters()
        {
            _files["plans/a.pdf"] = OnePagePdf(100, 100);
            var bringer = await SolbeRia.PCL.ResourceBringer.ResourceBringer.InitializeNewResourceBringerAsync(_root, _cache);
            // These extra query parameters are merged into the request; rev collides with the
            // rev=1 already in the requested address.
            bringer.InitHttpCredentials(new BearerCredentials(), new List<KeyValuePair<string, string>> { new("rev", "2"), new("db", "x") });

            // The query parameters appear only in the second argument, while the cache path below
            // follows the first argument with its '/' replaced.
            var result = await bringer.BringResourceFileAsync("plans/a.pdf", "plans/a.pdf?rev=1&att=1", ResourceOutputFormat.ORIGINAL);

            Assert.Equal(ResourceBringerStatus.Available, result.ResourceStatus);
            // The '/' of the name is flattened so that the file sits in the cache root.
            Assert.Equal(Path.Combine(_cache, "plans_a.pdf"), result.Path);
            Assert.Equal("Bearer t0k3n", _requests[0].Headers["Authorization"]);
            // The credentials' rev=2 wins over the address's rev=1, att is kept and db is added.
            Assert.Equal("2", _requests[0].QueryString["rev"]);
            Assert.Equal("1", _requests[0].QueryString["att"]);
            Assert.Equal("x", _requests[0].QueryString["db"]);
        }

        [Fact]
        public async Task PlanConversionIsRefusedWhileTheEngineLicenceIsNotActivated()
        {
            _files["plan.pdf"] = OnePagePdf(600, 800);
            var bringer = await SolbeRia.PCL.ResourceBringer.ResourceBringer.InitializeNewResourceBringerAsync(_root, _cache);

            // Asking a PDF for IMAGE output goes through a conversion, unlike the JPG of the first
            // test.
            var result = await bringer.BringResourceFileAsync("plan.pdf", "plan.pdf", ResourceOutputFormat.IMAGE, 300, 300);

            // No key activates the engine, so it opens no document and the conversion fails; the
            // downloaded plan stays in the cache and no image is made.
            Assert.Equal(ResourceBringerStatus.UnknownError, result.ResourceStatus);
            Assert.Null(result.Path);
            Assert.True(await bringer.CheckFileInCacheAsync("plan.pdf", ResourceFormat.PDF));
            Assert.False(await bringer.CheckFileInCacheAsync("plan.pdf", ResourceFormat.PNG));
        }

        [Fact]
        public async Task ServerAndConnectionErrorsLeaveNothingInTheCache()
        {
            var bringer = await SolbeRia.PCL.ResourceBringer.ResourceBringer.InitializeNewResourceBringerAsync(_root, _cache);

            var missing = await bringer.BringResourceFileAsync("missing.jpg", "missing.jpg", ResourceOutputFormat.ORIGINAL);
            // Stopping the listener makes the next request fail to connect instead of getting an
            // HTTP answer.
            _listener.Stop();
            var unreachable = await bringer.BringResourceFileAsync("photo.jpg", "photo.jpg", ResourceOutputFormat.ORIGINAL);

            Assert.Equal(ResourceBringerStatus.ServerError, missing.ResourceStatus);
            Assert.Equal(HttpStatusCode.NotFound, missing.RequestError.ErrorStatusCode);
            Assert.Equal(ResourceBringerStatus.NoConnection, unreachable.ResourceStatus);
            Assert.False(unreachable.ConnectionError.IsTimeout);
            Assert.False(await bringer.CheckFileInCacheAsync("missing.jpg", ResourceFormat.JPG));
            Assert.False(await bringer.CheckFileInCacheAsync("photo.jpg", ResourceFormat.JPG));
        }

        [Fact]
        public async Task CancellingStopsARunningDownloadAndLaterCallsStillWork()
        {
            _files["photo.jpg"] = new byte[] { 9, 8, 7 };
            // Set before the request arrives, so its response waits on _release and the download
            // stays in progress.
            _holdResponses = true;
            var bringer = await SolbeRia.PCL.ResourceBringer.ResourceBringer.InitializeNewResourceBringerAsync(_root, _cache);

            var running = bringer.BringResourceFileAsync("photo.jpg", "photo.jpg", ResourceOutputFormat.ORIGINAL);
            // Polling until the server records the request ensures the cancellation hits a
            // download that was already sent.
            while (_requests.Count == 0)
                await Task.Delay(10);
            bringer.CancelCurrentTasks();
            // The cancelled call completes with a Cancelled status rather than throwing.
            var cancelled = await running;
            _holdResponses = false;
            // Releases the held response of the cancelled download; its client is gone, and
            // RespondAsync absorbs the resulting exception.
            _release.SetResult(true);
            var after = await bringer.BringResourceFileAsync("photo.jpg", "photo.jpg", ResourceOutputFormat.ORIGINAL);

            Assert.Equal(ResourceBringerStatus.Cancelled, cancelled.ResourceStatus);
            Assert.Equal(ResourceBringerStatus.Available, after.ResourceStatus);
            Assert.Equal(_files["photo.jpg"], File.ReadAllBytes(after.Path));
        }

        [Fact]
        public async Task AFileAskedTwiceWhileTheDownloadsAreBusyIsFetchedOnce()
        {
            // Creates photo0.jpg to photo4.jpg, each holding one byte equal to its index.
            for (int i = 0; i < 5; i++)
                _files[$"photo{i}.jpg"] = new byte[] { (byte)i };
            _holdResponses = true;
            var bringer = await SolbeRia.PCL.ResourceBringer.ResourceBringer.InitializeNewResourceBringerAsync(_root, _cache);

            // Four downloads fill the download queue's four places, so the fifth file waits its turn.
            var busy = Enumerable.Range(0, 4).Select(i => bringer.BringResourceFileAsync($"photo{i}.jpg", $"photo{i}.jpg", ResourceOutputFormat.ORIGINAL)).ToList();
            // Waits until all four held requests have reached the server, so the queue is full
            // when photo4 is asked for.
            while (_requests.Count < 4)
                await Task.Delay(10);
            var first = bringer.BringResourceFileAsync("photo4.jpg", "photo4.jpg", ResourceOutputFormat.ORIGINAL);
            var second = bringer.BringResourceFileAsync("photo4.jpg", "photo4.jpg", ResourceOutputFormat.ORIGINAL);
            // Gives both photo4 calls time to register while the queue is still full.
            await Task.Delay(200);
            _holdResponses = false;
            _release.SetResult(true);
            var results = await Task.WhenAll(busy.Append(first).Append(second));

            Assert.All(results, result => Assert.Equal(ResourceBringerStatus.Available, result.ResourceStatus));
            // Only one request for photo4 reaches the server, although it was asked for twice.
            Assert.Single(_requests, request => request.Url.AbsolutePath == "/files/photo4.jpg");
        }

        [Fact]
        public async Task AFileMissingFromTheCacheIsRetrievedAsNull()
        {
            // Uses the cacher alone, on this test's own cache folder, and initialises it before
            // use.
            IResourceCacher cacher = new StorageResourceCacher(_cache);
            await cacher.InitResourceCacherAsync();

            // As the interface promises: null, not an exception.
            Assert.Null(await cacher.RetrieveFileStreamAsync("missing.pdf", false, CancellationToken.None));
            // Both values of the boolean argument give null for a missing file.
            Assert.Null(await cacher.RetrieveFileBytesAsync("missing.pdf", true, CancellationToken.None));
        }
    }
}
