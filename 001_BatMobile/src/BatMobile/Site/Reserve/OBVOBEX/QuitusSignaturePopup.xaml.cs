/*
 * Shows a signature popup bound to the given view model and keeps the mode it was opened with. Its
 * reset command clears whichever drawing zone is passed as the parameter, and the back button is
 * swallowed.
 */
using BatMobile.SDK.Controls.Drawing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.OBVOBEX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuitusSignaturePopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        public QuitusSignatureMode Mode { get; }

        public QuitusSignatureViewModel ViewModel { get; set; }
        public Command<DrawingZone> ResetSignatureCommand { get; set; }


        public QuitusSignaturePopup(QuitusSignatureViewModel vm, QuitusSignatureMode mode)
        {
            Mode = mode;
            ViewModel = vm;
            BindingContext = vm;
            // This is assigned before InitializeComponent because the property raises no change
            // notification, so XAML bindings would otherwise read null.
            ResetSignatureCommand = new Command<DrawingZone>(ResetSignature);
            InitializeComponent();
        }

        /// <summary>
        /// A null parameter is ignored.
        /// </summary>
        private void ResetSignature(DrawingZone drawingZone) => drawingZone?.ResetDrawing();

        /// <returns>A value indicating whether to override the default functionality of OnBackButtonPressed.</returns>
        protected override bool OnBackButtonPressed() => true;
    }
}
