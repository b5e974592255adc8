/*
 * Shows a popup for picking a cached audit element and, when its template has several form types,
 * a form type, then returns the pair to a waiting caller. The caller awaits WaitForChoice, which
 * creates the completion source. Tapping an element resolves it with that element and type.
 * Closing or pressing back resolves it with a null element and Point. If the type sub-popup gives
 * no choice, this popup stays open.
 */
using BatMobile.FormTemplates.Audit;
using BatMobile.Services;
using BatMobile.Site.Audit.Elements.ViewModel;
using Rg.Plugins.Popup.Pages;
using SolbeRia.XForms.SDK.Controls.Popups;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.Copy
{
    public partial class AuditElementsCacheSelector : TemplatedPopupPage
    {
        public Command<object> ElementTappedCommand { get; set; }
        /// <summary>
        /// Stays null until WaitForChoice runs, so the null-conditional calls drop any result set
        /// before then.
        /// </summary>
        private TaskCompletionSource<(AuditElementItemViewModel aeivm, AuditFormType type)> _tcsSelection;
        public AuditElementsCacheSelector(CachedAuditElementsViewModel vm)
        {
            BindingContext = vm;
            CloseCommand = new Command(async () => await Close());
            ElementTappedCommand = new Command<object>(async (object res) => await SelectElement(res));
            InitializeComponent();
        }

        private async Task SelectElement(object res)
        {
            if (res is AuditElementItemViewModel aeivm)
            {
                var template = aeivm.GetAuditFormTemplate();
                // With one form type this is the result; with none it is the enum default.
                var type = template.AuditFormTypes.FirstOrDefault();
                if (template.AuditFormTypes.Count > 1)
                {
                    var selector = new AuditElementTypeSelector(new AuditElementTypeSelectorViewModel(template.AuditFormTypes, aeivm.StatusColor));
                    await DisplayPopupService.Instance.PushPopupAsync(selector);

                    var resType = await selector.WaitForChoice();
                    if (!resType.HasValue)
                        return;

                    type = resType.Value;
                }

                // The popup closes before the result is set, so the caller resumes with it already
                // off screen.
                await DisplayPopupService.Instance.ClosePopupAsync(this);
                _tcsSelection?.TrySetResult((aeivm, type));
                SegmentAnalyticsService.TrackAuditItemPaste(aeivm.Model.GetFormTypeFromElement(), type);
            }
        }

        private async Task Close()
        {
            await DisplayPopupService.Instance.ClosePopupAsync(this);
            // A null element marks cancellation, with Point in the type slot.
            _tcsSelection?.TrySetResult((null, AuditFormType.Point));
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true stops the platform from popping the page itself; Close runs without
            // being awaited.
            _ = Close();
            return true;
        }

        public async Task<(AuditElementItemViewModel aeivm, AuditFormType type)> WaitForChoice()
        {
            // Each call replaces the source, so a caller still awaiting an earlier call is never
            // resolved.
            _tcsSelection = new TaskCompletionSource<(AuditElementItemViewModel aeivm, AuditFormType type)>();
            return await _tcsSelection.Task;
        }
    }
}
