/*
 * Shows a popup of secondary export actions, bound to the given context and placed near the point
 * passed in. Any item click closes it.
 */
using BatMobile.SDK.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Export.Options.Template
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecondaryExportActionsPopup : PopupPageBase
    {
        double _width = 0;
        double _height = 0;
        Point _offset;

        public SecondaryExportActionsPopup(IExportOptionsTemplatesContext vm, Point position)
        {
            _offset = position;
            BindingContext = vm;
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Skips repeated layout passes that bring no size change.
            if (Equals(_width, width) && Equals(_height, height))
                return;

            base.OnSizeAllocated(width, height);
            _width = width;
            _height = height;

            // A default offset leaves the frame unmoved. A size of -1 means the layout is not
            // allocated yet.
            if (_offset != default && _width != -1 && _height != -1 && mainFrame != null)
            {
                // Puts the frame's right edge 20 units past the offset. For example, with X at 300
                // and a width of 200, the translation is 120.
                mainFrame.TranslationX = _offset.X - mainFrame.Width + 20;
                mainFrame.TranslationY = _offset.Y;
            }
        }

        public async void OnItemClicked(object o, System.EventArgs e)
        {
            await Services.DisplayPopupService.Instance.ClosePopupAsync(this);
        }
    }
}
