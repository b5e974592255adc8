/*
 * Adds a completion text to a defect tile. The number comes from the injected compute function and
 * is formatted and announced through a property change. The Completion getter starts an update
 * lazily, and IsCompletionRunning keeps runs from overlapping.
 */
using BatMobile.Site;
using BatMobile.Site.Decoupage.Model;
using System;
using System.Threading.Tasks;

namespace BatMobile.Modules.Tiles
{
    public class ApplicationModuleCompletableTileViewModel : ApplicationDefectModuleTileViewModel
    {
        private bool _isCompletionRunning;

        private string _completion;

        protected Func<Task<double>> _computeAction;

        public bool IsCompletionRunning
        {
            get
            {
                return _isCompletionRunning;
            }
            set
            {
                _isCompletionRunning = value;
                OnPropertyChanged(nameof(IsCompletionRunning));
            }
        }

        public string Completion
        {
            get
            {
                if (string.IsNullOrEmpty(_completion))
                {
                    // Not awaited: the getter returns the current, still empty value, and bindings
                    // refresh when the computation raises Completion.
                    _ = UpdateCompletion();
                }

                return _completion;
            }
        }

        public ApplicationModuleCompletableTileViewModel(ModuleSettings model, SiteModel site, ZoneModel rootZone, Func<Task<double>> computeAction)
            : base(model, site, rootZone)
        {
            _computeAction = computeAction;
        }

        public async Task UpdateCompletion()
        {
            // A call made while a run is in progress returns at once without recomputing.
            if (IsCompletionRunning == false)
            {
                IsCompletionRunning = true;

                try
                {
                    double compl = await _computeAction();
                    // NaN yields the not-applicable wording; otherwise the fraction becomes a
                    // percentage with one decimal, e.g. 0.4567 gives 45.7%.
                    _completion = double.IsNaN(compl) ? Wording.Business.notApplicationCompletion : string.Format("{0:0.0}%", compl * 100);
                    OnPropertyChanged(nameof(Completion));
                }
                catch (OperationCanceledException)
                {
                    // Nothing
                }
                catch (AggregateException)
                {
                }
                finally
                {
                    // Reset in finally so that a cancelled or failing run does not block later
                    // updates.
                    IsCompletionRunning = false;
                }
            }
        }
    }
}
