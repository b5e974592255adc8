// Stand-in for the [assembly: Dependency] attributes of the Android head (002, 005), which are gone:
// each platform service that the shared code gets from DependencyService is registered here.
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Services.DeviceInfos;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.PdfViewer.Droid;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Host.Platform
{
    /// <summary>
    /// Maps each interface that the shared code resolves through DependencyService to a class that
    /// runs on this host instead of a phone.
    /// </summary>
    public static class HostServices
    {
        /// <summary>
        /// Call once at startup, before shared code asks DependencyService for any of these
        /// interfaces or opens a database.
        /// </summary>
        public static void Register()
        {
            // Runs first so sqlite-net's own native-library choice has already happened and is
            // then replaced, before any SQLiteConnection is opened.
            HostSqlite.Use();
            DependencyService.Register<ILocationSpotter, HostLocationSpotter>();
            DependencyService.Register<IStatusBar, HostStatusBar>();
            // HostKeyboardService is registered under two IKeyboardService interfaces from
            // different namespaces, so lookups by either one get this class.
            DependencyService.Register<SolbeRia.XForms.SDK.Services.IKeyboardService, HostKeyboardService>();
            DependencyService.Register<BatMobile.SDK.Utils.IKeyboardService, HostKeyboardService>();
            DependencyService.Register<IUriOpener, HostUriOpener>();
            DependencyService.Register<IDownloader, HostDownloader>();
            DependencyService.Register<IHttpMessageHandlerHelper, HostHttpMessageHandlerHelper>();
            DependencyService.Register<IBackgroundTask, HostBackgroundTask>();
            DependencyService.Register<IEnvironmentPath, HostEnvironmentPath>();
            DependencyService.Register<IImageResizer, HostImageResizer>();
            DependencyService.Register<ICalendarService, HostCalendarService>();
            DependencyService.Register<ICameraHelper, HostCameraHelper>();
            DependencyService.Register<IReflectionHelper, HostReflectionHelper>();
            DependencyService.Register<ISystemSettingsService, HostSystemSettingsService>();
            DependencyService.Register<IReadImagesVideoPermission, HostReadImagesVideoPermission>();
            DependencyService.Register<IDeviceInfos, HostDeviceInfos>();
            // Unlike the rest, the PDF viewer library's own Android PdfViewHandler serves as the
            // implementation.
            DependencyService.Register<IDocumentSizeGetter, PdfViewHandler>();
        }
    }
}
