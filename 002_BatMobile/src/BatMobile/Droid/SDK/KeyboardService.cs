/*
 * Keyboard helper built on static state shared by all instances: the activity given to Init, the
 * layout listener on its window, a cached InputMethodManager, and the IsKeyboardShown flag that
 * GlobalLayoutListener writes. Init must run before HideKeyboard, and GetInputMethodManager
 * returns null until then.
 */
using Android.App;
using Android.Views.InputMethods;
using BatMobile.SDK.Utils;

namespace BatMobile.Droid.SDK
{
    public class KeyboardService : IKeyboardService
    {
        /// <summary>
        /// Written by GlobalLayoutListener on each layout pass and read by
        /// IsKeyboardCurrentlyShown.
        /// </summary>
        public static bool IsKeyboardShown { get; set; }

        static Activity _mainActivity;
        static GlobalLayoutListener _globalLayoutListener;


        public KeyboardService()
        {
        }

        public static void Init(Activity activity)
        {
            var previousActivity = _mainActivity;
            _mainActivity = activity;
            // The listener is attached once per activity. An Init call with a new activity moves
            // the listener from the previous activity's window to the new one.
            if (_globalLayoutListener is null || !ReferenceEquals(previousActivity, activity))
            {
                var previousObserver = previousActivity?.Window?.DecorView?.ViewTreeObserver;
                // A ViewTreeObserver that is no longer alive throws when used, so the old listener
                // is removed only from a live one.
                if (_globalLayoutListener != null && previousObserver != null && previousObserver.IsAlive)
                    previousObserver.RemoveOnGlobalLayoutListener(_globalLayoutListener);
                _globalLayoutListener = new GlobalLayoutListener(activity);
                activity.Window.DecorView.ViewTreeObserver.AddOnGlobalLayoutListener(_globalLayoutListener);
            }
        }

        public static Activity GetActivity()
        {
            return _mainActivity;
        }

        public static InputMethodManager GetInputMethodManager()
        {
            // A zero Handle means the cached wrapper was disposed, so a fresh manager is fetched
            // from the current activity.
            if (KeyboardService.inputMethodManager is null || KeyboardService.inputMethodManager.Handle == System.IntPtr.Zero)
            {
                KeyboardService.inputMethodManager = _mainActivity?.GetSystemService(Application.InputMethodService)
                                      as Android.Views.InputMethods.InputMethodManager;
            }
            return KeyboardService.inputMethodManager;
        }

        private static InputMethodManager inputMethodManager;

        public bool IsKeyboardCurrentlyShown()
        {
            return KeyboardService.IsKeyboardShown;
        }

        public void HideKeyboard()
        {
            if ((_mainActivity.ApplicationContext.GetSystemService(Android.Content.Context.InputMethodService) is InputMethodManager inputManager))
            {
                // Uses the focused view's window token, which is null when nothing has focus.
                // Clearing focus afterwards keeps the keyboard from reopening on the same field.
                inputManager.HideSoftInputFromWindow(_mainActivity.CurrentFocus?.WindowToken, 0);
                _mainActivity.Window.DecorView.ClearFocus();
            }
        }
    }
}
