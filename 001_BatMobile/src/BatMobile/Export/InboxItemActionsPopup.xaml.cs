/*
 * Shows a popup for an inbox item's view model and moves its frame toward a given screen point
 * once the page has a real size. Clicking an item closes the popup through the shared popup
 * service.
 */
using System;
using System.Collections.ObjectModel;
using BatMobile.SDK.Controls;
using BatMobile.Services;
using BatMobile.Skeleton.Framework;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Export
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class InboxItemActionsPopup : PopupPageBase
    {
        double _width;
        double _height;
        Point _offset;
        
        public ObservableCollection<SkeletonToolBarItem> Items { get; private set; }
        
        public InboxItemActionsPopup (object vm, Point position)
        {
            this._offset = position;
            
            BindingContext = vm;
            InitializeComponent ();
        }
        
        protected override void OnSizeAllocated(double width, double height)
        {
            // Repeated calls with the same size return early, so the base layout and translation
            // run only when the size changes.
            if (this._width.Equals(width) && this._height.Equals(height))
                return;

            base.OnSizeAllocated(width, height);

            this._width = width;
            this._height = height;

            // A point of (0,0) leaves the frame at its layout position. A size of -1 means not yet
            // allocated.
            if (this._offset == default(Point) || _width == -1 || _height == -1 || mainFrame == null)
                return;
            
            // With point X 300 and frame width 200, TranslationX is 120.
            mainFrame.TranslationX = this._offset.X - mainFrame.Width + 20; 
            mainFrame.TranslationY = this._offset.Y;
        }
        
        async public void OnItemClicked(object o, EventArgs e) 
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);            
        }
    }
}
