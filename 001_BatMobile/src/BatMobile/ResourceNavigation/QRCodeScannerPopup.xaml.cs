/*
 * Hosts a ZXing camera scanner in a popup whose binding context is a QRCodeScannerViewModel.
 * Scanning and analysis start when the popup appears and stop when it disappears, when the scanner
 * reference is also dropped. While the popup is shown, the view model's StateChanged event plays
 * the valid-code animation. Size changes restrict decoding to QR codes and update an orientation
 * flag for bindings.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.SDK.Controls;

namespace BatMobile.ResourceNavigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QRCodeScannerPopup : PopupPageBase
    {
        /// <summary>
        /// Wraps OnStateChanged; the same instance is used to subscribe and unsubscribe, so the
        /// removal matches the added handler.
        /// </summary>
        private readonly WeakEventHandler<EventArgs> _qrCodeStateChangedHandler;

        public Command SwitchTorchLightCommand { get; private set; }
        public bool IsHorizontalOrientation { get; private set; }

        public QRCodeScannerPopup(QRCodeScannerViewModel vm)
        {
            _qrCodeStateChangedHandler = new WeakEventHandler<EventArgs>(OnStateChanged);
            SwitchTorchLightCommand = new Command(SwitchTorchLight);


            BindingContext = vm;

            InitializeComponent();
        }

        private void SwitchTorchLight()
        {
            scanView.ToggleTorch();
        }
        
        private void OnStateChanged(object sender, EventArgs e)
        {
            validCodeAnimation.PlayAnimation();
        }

        private void ScanView_SizeChanged(object sender, EventArgs e)
        {
            // The scanner is disabled while its options are replaced and re-enabled afterwards,
            // even when the binding context is not the expected view model.
            scanView.IsEnabled = false;

            if (BindingContext is QRCodeScannerViewModel vm)
            {
                scanView.Options.CameraResolutionSelector = vm.SelectLowestResolutionMatchingDisplayAspectRatio;
                scanView.Options.PossibleFormats = new List<ZXing.BarcodeFormat>() { ZXing.BarcodeFormat.QR_CODE };
            }

            scanView.IsEnabled = true;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // An 800 by 600 allocation gives true; a square one gives false. The property has no
            // notifying setter, so the change is raised here.
            IsHorizontalOrientation = width > height;
            OnPropertyChanged(nameof(IsHorizontalOrientation));
            base.OnSizeAllocated(width, height);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (BindingContext is QRCodeScannerViewModel viewModel)
            {
                viewModel.StateChanged += _qrCodeStateChangedHandler.Handler;
            }
            scanView.IsScanning = true;
            scanView.IsAnalyzing = true;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is QRCodeScannerViewModel viewModel)
            {
                viewModel.StateChanged -= _qrCodeStateChangedHandler.Handler;
            }

            // The reference is cleared after scanning stops, so a second disappearance skips this
            // block.
            if (scanView != null)
            {
                scanView.IsAnalyzing = false;
                scanView.IsScanning = false;
                scanView = null;
            }
        }
    }
}
