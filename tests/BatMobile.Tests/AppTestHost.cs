using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using BatMobile.Host.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.Tests
{
    /// <summary>
    /// Starts the platform as the host does (Forms on a main loop, the platform services, app storage in a
    /// folder of its own) and runs test code on the main thread.
    /// </summary>
    public static class AppTestHost
    {
        private static bool _started;

        public static void Init()
        {
            if (_started)
            {
                return;
            }
            _started = true;
            Environment.SetEnvironmentVariable("PCLSTORAGE_LOCALSTORAGE", Path.Combine(Path.GetTempPath(), "BatMobile.Tests", Guid.NewGuid().ToString("N")));
            HostForms.Init();
            HostForms.MainLoop.Invoke(HostServices.Register);
        }

        /// <summary>The user's answer to the app's questions (DisplayAlert) and action sheets; the questions asked.</summary>
        public static bool AlertAnswer = true;
        public static string ActionSheetChoice;
        public static readonly List<AlertArguments> Alerts = new List<AlertArguments>();

        /// <summary>What the started app printed: each page it showed.</summary>
        public static readonly StringWriter AppOutput = new StringWriter();

        /// <summary>
        /// Starts the app as the host does, once for all tests (the app keeps its navigation in statics).
        /// </summary>
        public static void StartApp()
        {
            Init();
            HostForms.MainLoop.Invoke(() =>
            {
                if (Application.Current == null)
                {
                    // The host has no screen for alerts: the test answers them.
                    MessagingCenter.Subscribe<Page, AlertArguments>(Alerts, Page.AlertSignalName, (p, a) => { Alerts.Add(a); a.SetResult(AlertAnswer); });
                    MessagingCenter.Subscribe<Page, ActionSheetArguments>(Alerts, Page.ActionSheetSignalName, (p, a) => a.SetResult(ActionSheetChoice));
                    BatMobile.Host.Program.Start(AppOutput);
                }
            });
        }

        /// <summary>Runs <paramref name="test"/> on the main thread and waits for its end.</summary>
        public static T Run<T>(Func<Task<T>> test)
        {
            Init();
            Task<T> task = null;
            HostForms.MainLoop.Invoke(() => task = test());
            return task.GetAwaiter().GetResult();
        }

        public static void Run(Func<Task> test) => Run(async () => { await test(); return true; });

        /// <summary>Waits (at most 5 s) for what the app does in the background.</summary>
        public static async Task Until(Func<bool> condition)
        {
            for (int i = 0; i < 500 && !condition(); i++)
            {
                await Task.Delay(10);
            }
            if (!condition())
            {
                throw new TimeoutException();
            }
        }
    }
}
