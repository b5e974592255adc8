/*
 * Android keyboard service whose state is static and shared by all instances. Init stores the
 * activity and attaches a GlobalLayoutListener to its decor view. IsKeyboardCurrentlyShown just
 * returns the static IsKeyboardShown flag. HideKeyboard and GetInputMethodManager both depend on
 * the stored activity, so Init must run first; before that, HideKeyboard throws on the null
 * activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using SolbeRia.XForms.SDK.Services;
namespace SolbeRia.XForms.SDK.Droid.Services
{
	public class KeyboardService : IKeyboardService
    {
        private static Activity _mainActivity;
        private static GlobalLayoutListener _globalLayoutListener;
        private static InputMethodManager inputMethodManager;
        public static bool IsKeyboardShown { get; set; }
		
		public KeyboardService()
        {
        }

        /// <summary>
        /// Later calls with another activity move the listener from the previous activity's window
        /// to the new one.
        /// </summary>
        public static void Init(Activity activity)
        {
            // Calling Init again with the same activity keeps the existing listener. A different
            // activity first detaches the listener from the old window.
            if (_globalLayoutListener != null && _mainActivity != activity)
            {
                var oldObserver = _mainActivity?.Window?.DecorView?.ViewTreeObserver;
                // An observer that is no longer alive cannot be used, so removal is skipped and
                // the listener is simply dropped.
                if (oldObserver != null && oldObserver.IsAlive)
                {
                    oldObserver.RemoveOnGlobalLayoutListener(_globalLayoutListener);
                }
                _globalLayoutListener = null;
            }
            _mainActivity = activity;
            if (_globalLayoutListener == null)
            {
                _globalLayoutListener = new GlobalLayoutListener(activity);
                var view = activity.Window.DecorView;
                view.ViewTreeObserver.AddOnGlobalLayoutListener(_globalLayoutListener);
            }
        }

        public static Activity GetActivity()
        {
            return _mainActivity;
        }

        public static InputMethodManager GetInputMethodManager()
        {
            // A zero handle means the Java object behind the cached manager was released, so it is
            // fetched again. The result is null if no activity has been set.
            if (inputMethodManager == null || inputMethodManager.Handle == IntPtr.Zero)
            {
                inputMethodManager = (InputMethodManager)_mainActivity?.GetSystemService(Context.InputMethodService);
            }
            return inputMethodManager;
        }

        public bool IsKeyboardCurrentlyShown()
        {
            return IsKeyboardShown;
        }

        public void HideKeyboard()
        {

            // "input_method" is the value of Context.InputMethodService. The manager is looked up
            // through the application context on each call instead of using the cached one.
            InputMethodManager inputManager = _mainActivity.ApplicationContext.GetSystemService("input_method") as InputMethodManager;
            if (inputManager != null)
            {
                // With nothing focused the token is null. Decor focus is then cleared so no view
                // keeps focus.
                inputManager.HideSoftInputFromWindow(_mainActivity.CurrentFocus?.WindowToken, 0);
                _mainActivity.Window.DecorView.ClearFocus();
            }
        }
	}
}
