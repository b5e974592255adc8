/*
 * Hosts an HTML editor page in a web view and relays the JSON messages its script posts to the
 * popup's edition view model. LoadEditorAsync first registers one callback that parses each
 * message and switches on its event name: ready pushes the current content into the editor,
 * validate stores sanitized HTML as the content, and focus/unfocus drive the view model's
 * editor-focus flag. It then loads the editor page from an embedded resource. Registering the
 * callback before assigning Source means a handler is already in place when the page can post its
 * ready event. Close reports a None result to the view model before the base class closes the
 * page.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.SDK.Controls;
using Newtonsoft.Json.Linq;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
    public abstract class MinuteElementEditionPopupBase : CustomPopupPage
    {
        /// <summary>
        /// Key and event names read from each message, e.g.
        /// {"event":"validate","data":"&lt;p&gt;text&lt;/p&gt;"}; they have to match what the
        /// page's script posts.
        /// </summary>
        protected const string _eventKey = "event";
        protected const string _dataKey = "data";
        protected const string _ready = "ready";
        protected const string _validate = "validate";
        protected const string _focus = "focus";
        protected const string _unfocus = "unfocus";

        /// <summary>
        /// If this manifest name is not found, GetManifestResourceStream returns null and the web
        /// view gets no source, with nothing traced.
        /// </summary>
        protected const string _htmlEditorSource = "BatMobile.Resources.HtmlEditor.html";

        /// <summary>
        /// Raised on every focus event; an unfocus compares its snapshot against this to tell
        /// whether a focus came in after it.
        /// </summary>
        private int _focusVersion;

        public abstract Task LoadEditorAsync();

        protected async Task LoadEditorAsync(ExtendedWebView webView)
        {
            try
            {
                webView.RegisterAction(async data =>
                {
                    //Pour faire une "breakpoint", on peut utiliser un "switch" qui écoute le lancement des events
                    //Tout ce qui passe par le JS pour le canal C#/HTML passe par la
                    JObject jsonData = JObject.Parse(data);
                    MinuteElementEditionViewModelBase vm;
                    // A message without an event key, or one arriving while BindingContext is not
                    // this view-model type, is dropped.
                    if (jsonData.ContainsKey(_eventKey) && (vm = BindingContext as MinuteElementEditionViewModelBase) != null)
                    {
                        switch (jsonData.Value<string>(_eventKey))
                        {
                            case _ready:
                                // The view model is touched only through the main thread, because
                                // the thread this callback runs on is not assumed.
                                MainThread.BeginInvokeOnMainThread(async () => { await vm.LoadContentAsync(); });
                                break;

                            case _validate:
                                // A validate message without data leaves Content as it was.
                                if (!jsonData.ContainsKey(_dataKey))
                                {
                                    break;
                                }

                                MainThread.BeginInvokeOnMainThread(() =>
                                {
                                    // Content set from the editor is always sanitized before it
                                    // reaches the view model.
                                    vm.Content = Helpers.MinuteElementHtmlSanitizer.SanitizeHtmlContent(jsonData.Value<string>(_dataKey));
                                });
                                break;

                            case _focus:
                                // Incremented before the main-thread call, so an unfocus still
                                // waiting out its delay already sees the new value.
                                Interlocked.Increment(ref _focusVersion);
                                MainThread.BeginInvokeOnMainThread(() => 
                                {
                                    vm.SetEditorFocus(true);
                                });
                                break;

                            case _unfocus:
                                // Unfocus waits 300 ms before clearing focus, so a focus event
                                // that follows quickly keeps it set instead of the UI
                                // flickering.
                                int focusVersion = Volatile.Read(ref _focusVersion);
                                await Task.Delay(300);
                                MainThread.BeginInvokeOnMainThread(() => 
                                {
                                    // Example: unfocus reads 4; a focus during the delay makes it
                                    // 5, so the check fails and focus stays set; with no focus it
                                    // is still 4 and focus clears.
                                    if (focusVersion == Volatile.Read(ref _focusVersion))
                                        vm.SetEditorFocus(false);
                                });
                                break;
                        }
                    }
                });

                Assembly assembly = typeof(MinuteElementEditionPopupBase).GetTypeInfo().Assembly;
                using (Stream stream = assembly.GetManifestResourceStream(_htmlEditorSource))
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            HtmlWebViewSource htmlSource = new HtmlWebViewSource
                            {
                                Html = await reader.ReadToEndAsync()
                            };
                            webView.Source = htmlSource;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while registering or loading is traced and swallowed, leaving the
                // popup open without an editor page.
                DebugHelper.ConsoleTrace(e.Message, DebugHelper.TraceType.Error);
            }
        }

        /// <summary>
        /// Closing reports MinuteElementEditionType.None to the view model before the base class
        /// closes the page.
        /// </summary>
        protected override bool Close()
        {
            if (BindingContext is MinuteElementEditionViewModelBase vm)
            {
                vm.SetResult(MinuteElementEditionType.None);
            }

            return base.Close();
        }
    }
}
