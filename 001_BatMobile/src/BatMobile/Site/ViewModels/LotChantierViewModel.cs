/*
 * Shows a construction lot from its task, or a model-less entry carrying only a label, and tells
 * whether a stored task value points elsewhere.
 */
using BatMobile.Site.Assignation;
using BatMobile.Site.Reserve.Forms.LegacyFields.Lot;
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.ViewModels
{
    public class LotChantierViewModel : ObservableObject
    {
        
        public ITacheChantier Model { get; protected set; }

        public string LabelToDisplay => Model?.Label ?? _defaultLabel ?? Wording.Skeleton.noValue_m;

        private string _defaultLabel = null;
        
        public LotChantierViewModel(ITacheChantier model)
        {
            Model = model;
        }

        public static LotChantierViewModel GetTemporaryLotViewModelBasedOn(string label)
        {
            return new LotChantierViewModel(null) {_defaultLabel = label};
        }

        /// <summary>
        /// Always false for label-only entries. Otherwise compares ids: TacheId "A" against model
        /// id "B" gives true, and a null value with a null model gives false.
        /// </summary>
        public bool IsDifferent(TacheValue tacheValue)
        {
            return _defaultLabel == null && tacheValue?.TacheId != Model?.Id;
        }
    }
}
