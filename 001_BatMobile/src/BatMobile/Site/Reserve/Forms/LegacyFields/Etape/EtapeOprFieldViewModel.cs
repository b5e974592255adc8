using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.ViewModels;
using SolbeRia.Forms.Core.Fields;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Etape
{
    public class EtapeOprFieldViewModel : ReserveEtapeFieldViewModel
    {
        EtapeViewModel _deletedEtapeVM;

        public ReserveOprModel ModelBTP => Reserve as ReserveOprModel;
        public bool IsOBVOBEX => ModelBTP.IsObvobex;

        public override EtapeViewModel EtapeVM
        {
            get
            {
                // OBVOBEX entries are matched on EtapeValue and other entries on Label, both against
                // the same stored value.
                foreach (EtapeViewModel vm in ListEtapes)
                    if (vm is EtapeObvobexViewModel obvobexVm && string.Equals(obvobexVm.EtapeValue, ModelBTP.EtapeValue))
                        return obvobexVm;
                    else if (string.Equals(vm.Label, ModelBTP.EtapeValue))
                        return vm;

                // A stored stage that is no longer in the list still gets an entry. It is built
                // once and kept, and its type follows IsOBVOBEX.
                if (_deletedEtapeVM == null)
                    _deletedEtapeVM = IsOBVOBEX ? new EtapeObvobexViewModel(ModelBTP.EtapeValue) : new EtapeViewModel(ModelBTP.EtapeValue);
                return _deletedEtapeVM;
            }
            set
            {
                if (value is EtapeObvobexViewModel obvobexVm)
                {
                    // For OBVOBEX entries, stage and warranty exclude each other: a plain stage clears
                    // the warranty, and a warranty clears the stage.
                    if (obvobexVm.Garantie == Garanties.None)
                    {
                        Reserve.Etape = value?.Label;
                        ModelBTP.GarantieObvobex = Garanties.None;
                    }
                    else if (ModelBTP.GarantieObvobex != obvobexVm.Garantie)
                    {
                        // Reached only when the warranty changes, so picking the current warranty
                        // again leaves the stage as it is.
                        ModelBTP.GarantieObvobex = obvobexVm.Garantie;
                        Reserve.Etape = null;
                    }
                }
                else
                {
                    // Non-OBVOBEX entries set only the stage and leave GarantieObvobex untouched.
                    Reserve.Etape = value?.Label;
                }

                OnPropertyChanged();
            }
        }



        public EtapeOprFieldViewModel(IField field, SiteModel chantier, ReserveModelBase reserve) : base(field, chantier, reserve)
        {
        }

        public override async Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
            var reserveModel = reserve.Model;
            // Only OPR reserves in the OBVOBEX module get the stage/warranty split. All other reserves
            // go through the base behaviour.
            if (reserveModel is ReserveOprModel oprRes && reserve.Model.GetModule() == ApplicationModule.OBVOBEX)
            {
                var etapeVM = EtapeVM;
                if (etapeVM is EtapeObvobexViewModel etapeObvobexVM)
                {
                    if (etapeObvobexVM.Garantie == Garanties.None)
                    {
                        oprRes.Etape = etapeObvobexVM?.Label;
                        oprRes.GarantieObvobex = Garanties.None;
                    }
                    else
                    {
                        oprRes.GarantieObvobex = etapeObvobexVM.Garantie;
                        oprRes.Etape = null;
                    }
                }
            }
            else
            {
                await base.UpdateReserveAsync(reserve);
            }
        }
    }
}
