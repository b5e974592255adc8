/*
 * Shows the reserves held in a CachedReserves model as item view models and lets the user add,
 * remove or inspect them through bound commands. The constructor wraps each model reserve in a
 * ReserveItemViewModel. Add and remove change the model first, mirror the change in Cache, then
 * persist with SaveForImport. LaunchReservesCacheSelector opens a selector popup bound to this
 * view model and returns the user's choice.
 */
using BatMobile.SDK.Controls.Notification;
using BatMobile.Services;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.Resolver;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Copy
{
    public class CachedReservesViewModel : ObservableObject
    {
        protected SiteModel _chantier;
        protected CachedReserves _model;
        protected IReserveAccessService _reserveAccess;

        #region Properties

        public ObservableCollection<ReserveViewModelBase> Cache { get; set; }

        #endregion

        #region Commands

        public Command AddReserveCommand { get; set; }

        public Command RemoveReserveCommand { get; set; }

        public Command MoreReserveInfosCommand { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Re-entry guards: while a removal or an info popup is in progress, further invocations
        /// are ignored rather than queued.
        /// </summary>
        private bool _isRemoving = false;
        private bool _isShowingInfos = false;

        #endregion

        public CachedReservesViewModel(SiteModel chantier, IReserveAccessService reserveAccess, CachedReserves cache)
        {
            _chantier = chantier;
            _reserveAccess = reserveAccess;
            _model = cache;

            AddReserveCommand           = new Command<object>(async (o) => await AddReserve(o));
            RemoveReserveCommand        = new Command<object>(RemoveReserve);
            MoreReserveInfosCommand     = new Command<object>(async (o) => await OpenMoreReserveInfos(o));

            Cache = new ObservableCollection<ReserveViewModelBase>();
            foreach (var res in cache.Reserves)
            {
                Cache.Add(new ReserveItemViewModel(res, _reserveAccess.ModuleContext));
            }
        }

        private async Task OpenMoreReserveInfos(object o)
        {
            if (!_isShowingInfos)
            {
                _isShowingInfos = true;
                if (o is ReserveViewModelBase reserve)
                {
                    // The reserve model picks the matching edition view model through the
                    // resolver; only a ReserveEditionViewModel needs its fields loaded before the
                    // popup shows it.
                    var resVM = reserve.Model.Accept<ReserveEditionViewModelBase>(new ReserveCreationViewModelResolver(_reserveAccess));
                    if (resVM is ReserveEditionViewModel resEditionVM)
                    {
                        await resEditionVM.LoadFieldsAsync();
                    }
                    await DisplayPopupService.Instance.PushPopupAsync(new ReservesCacheInfos(resVM));
                }
                _isShowingInfos = false;
            }
        }

        /// <summary>
        /// Declared async void so it can be passed straight to the Command. The entry leaves the
        /// model and Cache before the save finishes, so the list updates at once.
        /// </summary>
        protected async void RemoveReserve(object obj)
        {
            if (!_isRemoving)
            {
                _isRemoving = true;
                if (obj is ReserveViewModelBase reserveVM)
                {
                    _model.RemoveReserve(reserveVM.Model);
                    Cache.Remove(reserveVM);
                    await _model.SaveForImport();
                }
                _isRemoving = false;
            }
        }

        public async Task AddReserve(object obj)
        {
            if (obj is ReserveViewModelBase reserveVM)
            {
                (var reserve, var deletion) = await _model.AddReserveAsync(reserveVM.Model);

                // The model reported that it dropped an entry, so the last item (the end opposite
                // to where new items are inserted) is removed to keep Cache in step with the
                // model.
                if (deletion)
                { 
                    Cache.Remove(Cache.Last()); 
                }

                // A null reserve adds nothing to the list, but the save, notification and tracking
                // below still run.
                if (reserve != null)
                {
                    Cache.Insert(0, new ReserveItemViewModel(reserve, _reserveAccess.ModuleContext));
                }

                await _model.SaveForImport();
                await NotificationPopup.LaunchNewNotificationAsync(string.Format(Wording.Business.notifDefectCopied, reserveVM.NumberPresentation), NotificationMode.Success, 4000);
                SegmentAnalyticsService.TrackAction(TrackingAction.CopyDefect);
            }
        }

        public async Task<ReserveViewModelBase> LaunchReservesCacheSelector()
        {
            var selector = new ReservesCacheSelector(this);
            await DisplayPopupService.Instance.ShowPopupAsync(selector);
            // Completes only when the selector reports the user's choice, not when the popup is
            // shown.
            return await selector.WaitForChoice();
        }
    }
}
