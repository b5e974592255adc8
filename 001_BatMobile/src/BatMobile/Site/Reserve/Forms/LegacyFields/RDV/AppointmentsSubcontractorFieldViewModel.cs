/*
 * Subcontractor variant of the appointments field view model; its behaviour is unchanged except
 * that setting HasChanged to true also notifies the subcontractor reserve edition view model.
 * Setting it to false does not notify. The base constructor's HasChanged = false already runs this
 * override, before the edition view model is stored, which is why the setter checks for null.
 */
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.OPR;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.RDV
{
    public class AppointmentsSubcontractorFieldViewModel : AppointmentsFieldViewModel
    {
        private ReserveEditionSubcontractorViewModel _reserveEditionSubcontractorViewModel;
        public override bool HasChanged
        {
            get => _hasChanged;
            set
            {
                _hasChanged = value;
                OnPropertyChanged(nameof(HasChanged));
                // Both checks matter: the field is still null during the base constructor, and
                // only a true value should report a change upward.
                if (_reserveEditionSubcontractorViewModel != null && value)
                {
                    _reserveEditionSubcontractorViewModel.NotifyChange();
                }
            }
        }
        public AppointmentsSubcontractorFieldViewModel(IField field, SiteModel chantier, ReserveOprModel reserve, ReserveEditionSubcontractorViewModel reserveEditionSubcontractorViewModel, bool isEditable) : base(field, chantier, reserve, isEditable)
        {
            _reserveEditionSubcontractorViewModel = reserveEditionSubcontractorViewModel;
        }
    }
}
