using System;

using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    /// <summary>
    /// Extended WebView with action callback
    /// </summary>
    public class ExtendedWebView : WebView
    {
        /// <summary>
        /// Holds only one callback; a later registration replaces the earlier one.
        /// </summary>
        private Action<string> _action;

        /// <summary>
        /// Default function call name from html page
        /// </summary>
        public const string ActionName = "invokeAction";

        /// <summary>
        /// Default export function for js repository
        /// </summary>
        public const string ExportFunction = "ExportData";

        /// <summary>
        /// Parameter name for json data
        /// </summary>
        public const string DataParam = "data";

        /// <summary>
        /// Register callback for script invoke
        /// </summary>
        /// <param name="callback"></param>
        public void RegisterAction(Action<string> callback)
        {
            _action = callback;
        }

        /// <summary>
        /// Remove callback
        /// </summary>
        public void Cleanup()
        {
            // Drops the reference so the registered handler is no longer held once the view is
            // finished with.
            _action = null;
        }

        /// <summary>
        /// This method should be call in event from web view engine
        /// </summary>
        /// <param name="data"></param>
        public void InvokeAction(string data)
        {
            // Null data or no registered callback makes the call a silent no-op rather than an
            // error.
            if (_action == null || data == null)
            {
                return;
            }

            // Runs on whatever thread the web view engine raises its event on.
            _action(data);
        }
    }
}
