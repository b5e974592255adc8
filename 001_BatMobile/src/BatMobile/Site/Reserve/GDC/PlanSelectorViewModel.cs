/*
 * Lets the user pick one plan from a popup and hands the choice back to an awaiting caller.
 * ChoosePlanAsync creates a completion source, pushes a PlanSelector popup bound to this view
 * model and waits; selecting an item closes the top popup and completes with that item's plan,
 * while cancelling completes with null. InitAsync fills Plans by loading the given plan ids in one
 * bulk call. The shared completion source is created only in ChoosePlanAsync, so selection and
 * cancel need it to have run first.
 */
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Skeleton.Save;
using Rg.Plugins.Popup.Pages;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace BatMobile.Site.Reserve.GDC
{
    using Wording = BatMobile.Wording.Skeleton;
    /// <summary>
    /// Wraps one PlanModel for display; Name reads the plan's Label.
    /// </summary>
    public class PlanSelectorItemViewModel : ObservableObject
    {
        public PlanModel Plan
        {
            get;
            private set;
        }

        public string Name => Plan.Label;

        public PlanSelectorItemViewModel(PlanModel plan)
        {
            this.Plan = plan;
        }
    }

    public class PlanSelectorViewModel : ObservableObject
    {
        /// <summary>
        /// Replaced on each ChoosePlanAsync call; select and cancel complete whichever one is
        /// current.
        /// </summary>
        private TaskCompletionSource<PlanModel> _tcs;
        private IEnumerable<string> _planIds;

        public ObservableCollectionExtended<PlanSelectorItemViewModel> Plans
        {
            get;
            set;
        }
        public MutexAsyncCommand<PlanSelectorItemViewModel> ItemSelectedCommand { get; set; }
        public MutexAsyncCommand<object> CancelCommand { get; set; }

        private string _subtitle;
        public string Subtitle
        {
            get { return _subtitle; }
            set
            {
                _subtitle = value;
                OnPropertyChanged(nameof(Subtitle));
            }
        }

        public PlanSelectorViewModel(IEnumerable<string> planIds, string subtitle = null)
        {
            this._planIds = planIds;
            // A null subtitle falls back to the default wording.
            this.Subtitle = subtitle ?? Wording.subtitleExtractPlan;

            this.Plans = new ObservableCollectionExtended<PlanSelectorItemViewModel>();
            ItemSelectedCommand = new MutexAsyncCommand<PlanSelectorItemViewModel>(SelectItemAsync);
            CancelCommand = new MutexAsyncCommand<object>(CancelAsync);
        }

        /// <summary>
        /// Closes the popup before completing, so the awaiting caller resumes with the popup
        /// already gone.
        /// </summary>
        private async Task SelectItemAsync(PlanSelectorItemViewModel planVM)
        {
            await DisplayPopupService.Instance.CloseTopPopupAsync();
            this._tcs.SetResult(planVM.Plan);
        }

        public async Task CancelAsync(object o)
        {
            // Only a PopupPage argument is closed; any other value just completes the selection
            // with null.
            PopupPage popup = o as PopupPage;
            if (popup != null)
                await DisplayPopupService.Instance.ClosePopupAsync(popup);
            this.CancelPlanSelection();
        }

        public void CancelPlanSelection()
        {
            // Null tells ChoosePlanAsync's caller that no plan was chosen.
            _tcs.SetResult(null);
        }

        public async Task<PlanModel> ChoosePlanAsync()
        {
            this._tcs = new TaskCompletionSource<PlanModel>();
            await DisplayPopupService.Instance.PushPopupAsync(new PlanSelector(this));
            return await _tcs.Task;
        }

        public async Task InitAsync()
        {
            // Adds to Plans rather than replacing it, so each call appends another set of items.
            Plans.AddRange((await LazySerialization.GetBulkAsync<PlanModel>(this._planIds)).Select(plan =>
                new PlanSelectorItemViewModel(plan)));
        }
    }
}
