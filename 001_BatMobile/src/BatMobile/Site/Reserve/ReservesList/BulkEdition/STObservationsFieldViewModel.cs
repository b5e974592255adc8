/*
 * Bulk-edition field holding free-text subcontractor observations. On validation it copies the
 * text into each reserve's SousTraitantCommentaire, overwriting any earlier value, and writes null
 * when nothing was typed.
 */
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Item;

namespace BatMobile.Site.Reserve.ReservesList.BulkEdition
{
    public class STObservationsFieldViewModel : FieldViewModelBase
    {
        private string _observations;

        public override string Id => "subcontractorObservationsField";

        public override string Label => Wording.Business.observations;

        public string Observations
        {
            get => _observations;
            set
            {
                _observations = value;
                OnPropertyChanged(nameof(Observations));
            }
        }

        public STObservationsFieldViewModel() : base(null)
        {

        }

        /// <summary>
        /// Wraps a synchronous write in a completed task so it fits the async UpdateReserveAsync
        /// contract the popup awaits.
        /// </summary>
        public override Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
            reserve.SousTraitantCommentaire = Observations;
            return Task.FromResult(true);
        }
    }
}
