/*
 * Adapts the Etape field view model to a reserve. The selected Etape is read from and written to
 * the reserve itself, and form values go through a reserve-specific helper. For reserves of one
 * module, the choice list is built from site garanties and Etapes instead of the base list.
 */
using System.Collections.Generic;
using System.Linq;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Site.ViewModels;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Etape
{
    public class ReserveEtapeFieldViewModel : EtapeFieldViewModel
    {
        /// <summary>
        /// Hides the base member to give _item typed as ReserveModelBase. The as-cast yields null
        /// when _item is another type, so Etape below needs _item to be a ReserveModelBase.
        /// </summary>
        protected new ReserveModelBase Reserve => _item as ReserveModelBase;

        public override string Etape
        {
            get => Reserve.Etape;
            set
            {
                Reserve.Etape = value;
                // Raises change notification after the reserve is updated, so bindings refresh.
                OnPropertyChanged();
            }
        }

        public ReserveEtapeFieldViewModel(IField field, SiteModel site, ReserveModelBase reserve)
            : base(field, site, reserve)
        {
        }

        protected override EtapeValueHelper GetValueHelper()
        {
            return new ReserveEtapeValueHelper(_field);
        }

        protected override void UpdateListEtapes()
        {
            // Only reserves of ObvobexModule get the custom list; every other module keeps the
            // base behaviour.
            if (Reserve.ReserveModuleId != ReserveModules.ReserveModules.ObvobexModule.Id)
            {
                base.UpdateListEtapes();
            }
            else
            {
                var siteEtapes = _chantier.Etapes;
                // The entry for Garanties.None is kept in _nullEtape and becomes the first item.
                _nullEtape = new EtapeObvobexViewModel(Garanties.None, siteEtapes.GetName(Garanties.None));
                // Etapes are sorted by their display label parsed as a number, so labels "10" and
                // "2" come out as 2 then 10 rather than in text order.
                var listEtapes = new List<EtapeViewModel>(siteEtapes.ListEtapesObvobex
                                                                    .Select(etape => new EtapeObvobexViewModel(etape))
                                                                    .OrderBy(etape => etape.LabelToDisplay.StringToDouble()));

                // Default garanties keep their source order and take their display names from
                // siteEtapes.GetName.
                var listGaranties = new List<EtapeViewModel>(
                                                             siteEtapes.DefaultGaranties
                                                                       .Select(garantie =>
                                                                               new EtapeObvobexViewModel(
                                                                                   garantie,
                                                                                   siteEtapes.GetName(garantie)))
                                                                       .ToList());

                _listEtapes = new List<EtapeViewModel> { _nullEtape };
                // Final order is the None entry, then the default garanties, then the sorted
                // Etapes. _listEtapes is replaced rather than extended, so repeated calls do not
                // duplicate entries.
                _listEtapes.AddRange(listGaranties.Concat(listEtapes));
            }
        }
    }
}
