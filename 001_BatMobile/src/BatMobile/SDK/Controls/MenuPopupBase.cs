/*
 * Places a popup menu next to an anchor point once layout has given the page its size. The
 * constructor stores the binding context, anchor offset and orientation; OnSizeAllocated then
 * reads them and moves the view a subclass returns from GetMainView by setting its TranslationX
 * and TranslationY. Only iOS and Android get positioning; any other platform leaves the view where
 * layout put it.
 */
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Utils;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public abstract class MenuPopupBase : PopupPageBase
    {
        /// <summary>
        /// Last allocated size, kept so a repeated allocation of the same size can be skipped.
        /// </summary>
        protected double _width;
        protected double _height;
        /// <summary>
        /// Anchor point in window coordinates; leaving it at default(Point) turns positioning off.
        /// </summary>
        protected Point _offset;
        protected PageOrientation _orientation;

        /// <summary>
        /// Smallest TranslationX the iOS and Android branches allow, keeping the menu off the
        /// window's left edge.
        /// </summary>
        private readonly double _defaultPopupMargin = 2;

        public MenuPopupBase(
            object bindingContext, 
            Point offset, 
            PageOrientation orientation)
        {
            BindingContext = bindingContext;
            _offset = offset;
            _orientation = orientation;
        }

        /// <summary>
        /// Position calculated here is relative for the top and the left corners of the main window. https://github.com/xamarin/Xamarin.Forms/wiki/Popup-Guide
        /// Popup closes on click &quot;outside&quot; because here comes Popup window and it will cover the screen
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            // Returning early stops the translation from being worked out again when the size has
            // not changed.
            if (Equals(_width, width) && Equals(_height, height))
            {
                return;
            }

            base.OnSizeAllocated(width, height);
            _width = width;
            _height = height;

            var mainView = GetMainView();

            // Xamarin.Forms reports -1 before layout, so the translation waits for a real size, an
            // anchor and a view.
            if (_offset != default(Point) && _width != -1 && _height != -1 && mainView != null)
            {
                var statusBarHeight = DependencyService.Get<IStatusBar>()?.GetStatusBarHeight() ?? 0;
                var navigationBarHeight = DependencyService.Get<IStatusBar>()?.GetSoftButtonsBarHeight() ?? 0;
                double GlobalMargin = 10;
                // Subtracting this from the anchor X lines the menu's right side up near the
                // anchor: offset X 300 with width 150 gives 300 - 140 = 160; offset X 100 gives
                // -40, which is clamped to 2.
                var repowidth = mainView.Width - 10;

                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        if (_orientation == PageOrientation.Vertical)
                        {
                            mainView.TranslationX = Math.Max(_offset.X - repowidth, _defaultPopupMargin);
                            mainView.TranslationY = _offset.Y - statusBarHeight + GlobalMargin;
                        }
                        else
                        {
                            // In landscape the status bar height is also taken off the X position.
                            mainView.TranslationX = Math.Max(_offset.X - statusBarHeight - repowidth, _defaultPopupMargin);
                            mainView.TranslationY = _offset.Y - statusBarHeight + GlobalMargin;
                        }
                        break;
                    case Device.Android:
                        if (_orientation == PageOrientation.Vertical)
                        {
                            mainView.TranslationX = Math.Max(_offset.X - repowidth, _defaultPopupMargin);
                            var verticalDeviceTranslationY = _offset.Y - statusBarHeight + GlobalMargin;
                            // Lowest top that keeps the menu above the navigation bar: height 1920
                            // at density 3 is 640; minus a 24 status bar, a 48 navigation bar and
                            // a 200 menu gives 368, so anchor Y 500 (500 - 24 + 10 = 486) becomes
                            // 368.
                            var rightBorderVerticalDeviceLimit = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - statusBarHeight - navigationBarHeight - mainView.Height;
                            mainView.TranslationY = Math.Min(verticalDeviceTranslationY, rightBorderVerticalDeviceLimit);
                        }
                        else
                        {
                            mainView.TranslationX = Math.Max(_offset.X - statusBarHeight - repowidth, _defaultPopupMargin);
                            var rightBorderDeviceTranslationY = _offset.Y - statusBarHeight + GlobalMargin;
                            // The landscape limit does not take off the navigation bar height.
                            var rightBorderDeviceLimit = DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density - statusBarHeight - mainView.Height;
                            mainView.TranslationY = Math.Min(rightBorderDeviceTranslationY, rightBorderDeviceLimit);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Subclasses return the view to move; returning null skips positioning.
        /// </summary>
        protected abstract VisualElement GetMainView();
    }
}
