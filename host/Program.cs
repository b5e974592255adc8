using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Host.Platform;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using Plugin.LocalNotification;
using Plugin.LocalNotification.AndroidOption;
using SelmeRia;
using SelmeRia.Droid;
using SolbeRia.XForms.PdfViewer.Droid;
using Xamarin.Forms;

namespace BatMobile.Host
{
    /// <summary>
    /// Does on this machine what Android does on a phone: MainActivity's start, then the app.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Starts the app, prints each page that it shows and runs each line typed on the standard input on the main
        /// loop (a screen command, or the answer to what the app asks: <see cref="HostScreen.Execute"/>) until stopped:
        /// Ctrl+C, the end of the standard input, or after --exit-after SECONDS.
        /// </summary>
        public static void Main(string[] args)
        {
            HostForms.Init();
            HostForms.MainLoop.Invoke(() => Start(Console.Out));
            using (var stop = new ManualResetEventSlim())
            {
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                bool exitAfter = args.Length == 2 && args[0] == "--exit-after";
                Task.Run(() =>
                {
                    string line;
                    while ((line = Console.In.ReadLine()) != null)
                    {
                        HostForms.MainLoop.Invoke(() => HostScreen.Execute(line));
                    }
                    if (!exitAfter)
                        stop.Set();
                });
                if (exitAfter)
                {
                    stop.Wait(TimeSpan.FromSeconds(double.Parse(args[1], CultureInfo.InvariantCulture)));
                    return;
                }
                stop.Wait();
            }
        }

        /// <summary>
        /// The portable part of MainActivity.OnCreate, in its order, then the app is started and
        /// shown. Runs on the main thread, after HostForms.Init.
        /// </summary>
        public static App Start(TextWriter output)
        {
            if (Environment.GetEnvironmentVariable("PCLSTORAGE_LOCALSTORAGE") == null)
            {
                Environment.SetEnvironmentVariable("PCLSTORAGE_LOCALSTORAGE", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BatMobile"));
            }
            // The install's own folders (Android's files and cache folders), which Xamarin.Essentials gives.
            string storage = Environment.GetEnvironmentVariable("PCLSTORAGE_LOCALSTORAGE");
            Xamarin.Essentials.FileSystem.AppDataDirectory = storage;
            Xamarin.Essentials.FileSystem.CacheDirectory = Directory.CreateDirectory(Path.Combine(storage, "cache")).FullName;
            // The pickers ask the user for the file's path.
            Plugin.Media.CrossMedia.Gallery = () => HostScreen.PickAsync("a photo");
            Xamarin.Essentials.FilePicker.Dialog = options => HostScreen.PickAsync("a file" + (options?.FileTypes == null ? "" : $" ({string.Join(" ", options.FileTypes.Value)})"));
            HostServices.Register();
            Global.Init(Android.App.Application.Context);
            Lormevik.InitalizeEngine(Android.App.Application.Context);
            LocalNotificationCenter.CreateNotificationChannel(new NotificationChannelRequest
            {
                Id = DownloadService.DownloadNotificationChannelId,
                EnableSound = false,
                ShowBadge = true
            });
            Translator.SetLanguage(new PlatformCulture(CultureInfo.CurrentCulture.Name));

            var app = new App();
            PdfViewHandler.Init(app);
            HostScreen.Show(app, output);
            HostLayout.Show(app);
            app.PageAppearing += (s, page) =>
            {
                if (!(page is NavigationPage))
                    output.WriteLine($"page: {page.GetType().Name} \"{page.Title}\"");
            };
            app.SendStart();
            HostPages.Show(app);
            return app;
        }
    }
}
