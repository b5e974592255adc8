/*
 * Tile view model for a part of the site decoupage that shows an advancement and, in the GDC
 * module, a completion percentage. The injected access service drives each branch: it picks the
 * advancement view model type, the loader that feeds it reserves or audit elements, and whether
 * completion is computed at all. Completion is lazy: reading it starts UpdateCompletion, which
 * stores formatted text and raises a property change, while ResetCompletion clears the cached flag
 * so the next read recomputes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using BatMobile.Modules;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation;
using BatMobile.Wording;
using BatMobile.Site.Audit;
using BatMobile.Site.Audit.Stats;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Stats.Avancement;

namespace BatMobile.Site.Decoupage.Tile
{
    // itemVM qui a un avancement (+completion pour GDC).
    public abstract class PartBaseTileVM : DecoupageBaseTileViewModel
    {
        protected IAccessService _accessService;

        #region Completion

        #region properties

        protected string _completion;
        public string Completion
        {
            // Reading starts the computation without awaiting it, so the first read returns the
            // previous text (null before any result); bindings get the new value through the
            // property change raised at the end of UpdateCompletion.
            get
            {
                if (!_isCompletionComputed)
                {
                    var task = UpdateCompletion();
                }
                return _completion;
            }
        }

        public bool IsInGDCModule
        {
            get
            {
			    // True only when the access service is a reserve creation service whose module is
			    // GDC; audit services and other reserve services give false.
			    var accessService = _accessService as IReserveCreateService;
                return accessService != null && accessService.ReserveModule.GetModule() == BatMobile.Modules.ApplicationModule.GDC;
            }
        }

        #endregion properties

        // Protection des recalculs

        // Booléen pour savoir si l'on est déjà en train de calculer la completion
        protected bool _isCompletionComputing = false;

        protected bool _isCompletionComputed = false;
        #endregion Completion

        #region constructor

        public PartBaseTileVM(PartBaseModel item, SiteModel site, IAccessService accessService) : base(item, site)
        {
            _accessService = accessService;
        }

        #endregion constructor

        protected override AdvanceViewModelBase GetNewAvancement()
        {
            return _accessService is AuditAccessService
                ? (AdvanceViewModelBase) new AuditAdvanceViewModel()
                : new AdvanceViewModel();
        }

        /// <summary>
        /// The reserve check comes first, so a service implementing both interfaces loads reserves;
        /// with neither, the advancement is fed an empty list.
        /// </summary>
        protected override Task SetAvancement(CancellationToken token)
        {
            return _avancement.SetAvancementAsync(async () =>
            {
                if (_accessService is IReserveAccessService iras)
                {
                    return await iras.GetReservesAsync(Site, Model, token);
                }

                if (_accessService is AuditAccessService aas)
                {
                    return await aas.GetElementsAsync(Model, token);
                }

                return new List<ReserveModelBase>();
            }, token);
        }

        #region Life Cycle

        public async Task UpdateCompletion()
        {
            // En cours de calcul. On a pas besoin de recalculer immédiatement. Sortie immédiate
            if (_isCompletionComputing)
                return;

            // Outside GDC nothing is computed, so Completion stays null and the computed flag
            // stays false.
            if (IsInGDCModule)
            {
                _isCompletionComputing = true;

                // Cancellation and aggregate exceptions are swallowed and leave the computed flag
                // false, so the next read of Completion tries again; the finally block always
                // releases the computing guard.
                try
                {
                    var compl = await CompletionTools.ComputeCompletionAsync(Model, _updateCt);
                    // NaN is shown as the not-applicable wording; otherwise a ratio of 0.456
                    // becomes "45.6%".
                    _completion = double.IsNaN(compl) ? Business.notApplicationCompletion : $"{compl * 100:0.0}%";
                    _isCompletionComputed = true;
                    // Lance le changement de la property
                    OnPropertyChanged(nameof(Completion));
                }
                catch (OperationCanceledException) { }
                catch (AggregateException) { }
			    finally
                {
                    _isCompletionComputing = false;
                }
            }
        }

        /// <summary>
        /// Enclenche le recalcul de la completion
        /// </summary>
        public void ResetCompletion()
        {
            // Clearing the flag before raising the change makes the binding's re-read of
            // Completion start a fresh computation.
            _isCompletionComputed = false;
            OnPropertyChanged(nameof(Completion));
        }

        #endregion Life Cycle
    }
}
