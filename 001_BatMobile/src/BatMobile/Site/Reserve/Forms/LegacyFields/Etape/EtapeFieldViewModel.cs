/*
 * Backs a stage selection field for a site. The choices are built lazily from the site's stages,
 * with a "no stage" entry at the front. The selection is stored as text through a value helper and
 * matched back to an entry by label. On update, the selected label is copied onto the reserve.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.ViewModels;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Etape
{
    public class EtapeFieldViewModel : LegacyFieldViewModel
    {
        protected EtapeValueHelper _valueHelper;
        protected EtapeViewModel _nullEtape;
        protected List<EtapeViewModel> _listEtapes;

        public List<EtapeViewModel> ListEtapes
        {
            get
            {
                // Without a site, a new empty list is returned each time and nothing is cached.
                if (_chantier != null)
                {
                    if (_listEtapes == null)
                    {
                        // The list is built on first access and then reused.
                        UpdateListEtapes();
                    }
                    return _listEtapes;
                }
                return new List<EtapeViewModel>();
            }
        }

        public virtual string Etape
        {
            get => _valueHelper.GetValue(_item);
            set
            {
                _valueHelper.SetValue(_item, value);
                OnPropertyChanged();
            }
        }
        public virtual EtapeViewModel EtapeVM
        {
            get
            {
                foreach (EtapeViewModel vm in ListEtapes)
                {
                    if (vm.Label == Etape)
                    {
                        return vm;
                    }
                }
                // Returns _nullEtape when no label matches; this stays null until the list has
                // been built.
                return _nullEtape;
            }
            set
            {
                // A null value clears the stored stage. Nothing is raised when the label is
                // unchanged.
                if (Etape != value?.Label)
                {
                    Etape = value?.Label;
                    OnPropertyChanged();
                }
            }
        }



        public EtapeFieldViewModel(IField field, SiteModel chantier, IFormValues formValues) : base(field, chantier, formValues)
        {
            // GetValueHelper is virtual and called here, so an override runs before the derived
            // constructor body.
            _valueHelper = GetValueHelper();
        }

        protected virtual EtapeValueHelper GetValueHelper()
            => new EtapeValueHelper(_field);

        protected virtual void UpdateListEtapes()
        {
            // This null-backed entry is kept at index 0 so that "no stage" is always selectable.
            _nullEtape = new EtapeViewModel((BatMobile.Site.Models.Etape)null);
            List<EtapeViewModel> vms = new List<EtapeViewModel>
            {
                _nullEtape
            };

            // Stages are ordered by Num converted with StringToDouble, then by Nom on ties.
            vms.AddRange(_chantier.Etapes.ListEtapes.OrderBy(x => x.Num.StringToDouble())
                .ThenBy(x => x.Nom)
                .Select(etape => new EtapeViewModel(etape)));

            _listEtapes = vms;
        }

        public override Task UpdateReserveAsync(ReserveItemViewModel reserve)
        {
            reserve.Etape = EtapeVM?.Label;
            // The work is synchronous, so an already completed task is returned.
            return Task.FromResult(true);
        }
    }
}
