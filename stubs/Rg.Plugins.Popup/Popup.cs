// Replaces Rg.Plugins.Popup's Popup (package Rg.Plugins.Popup, Android): what MainActivity.OnBackPressed hands the device's back button to.
using System;
using System.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>The top popup gets the press and is popped unless its OnBackButtonPressed keeps it; with no popup, backPressedHandler runs. True when a popup took it.</summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count > 0)
            {
                var top = stack.Last();
                if (!top.SendBackButtonPressed())
                    Device.BeginInvokeOnMainThread(async () => await PopupNavigation.Instance.RemovePageAsync(top));
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}
