/*
 * Shows a signatory-based export options popup. ShowOptionsAsync takes the shared popup instance
 * from GetPopup, attaches the signatory set to it, then shows it with a fade animation and returns
 * the popup's boolean result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Export.Options;
using BatMobile.Site.Reserve.Export.Options;
using SolbeRia.XForms.SDK.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Reserve.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservesReceptionExportOptionsPopup : SolbeRia.XForms.SDK.Controls.Popups.TemplatedPopupPage
    {
        /// <summary>
        /// Composite format with one placeholder, so an item formatted through it comes out
        /// unchanged.
        /// </summary>
        private static string SignatoryItemWording => "{0}";

        #region Builders

        [StaticPopupPageBuilder]
        public static Task<bool> ShowOptionsAsync(HashSet<SignatoryViewModel> signatories)
        {
            var sourcePopup = GetPopup();

            // Assigned before DoPopupAction runs, so the set is in place when the popup appears.
            sourcePopup._signatories = signatories;

            return DoPopupAction(sourcePopup, PopupAnimations.MODE_FADE);
        }

        #endregion

        #region Fields

        private HashSet<SignatoryViewModel> _signatories;

        public static new ReservesReceptionExportOptionsPopup GetPopup()
        {
            // The `as` cast yields null when _popup holds another popup type.
            return _popup as ReservesReceptionExportOptionsPopup;
        }

        #endregion

        #region Constructor

        public ReservesReceptionExportOptionsPopup()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception error)
            {
                // Initialization errors are reported to App Center instead of rethrown, so
                // construction still completes.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(error);
            }
        }

        #endregion
    }
}
