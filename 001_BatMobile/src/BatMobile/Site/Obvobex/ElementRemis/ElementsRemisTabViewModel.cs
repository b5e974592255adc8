/*
 * Edits the Destinataire text, the IsProprietaireDestinataire flag and the list of handed-over
 * items for one PlanInfos. The two scalar properties read and write _planInfos directly and report
 * each real change through OnValuesChanged. The item list is handled by an inner
 * ElementsRemisViewModel that calls back into the same OnValuesChanged. On validation, HasChanged
 * compares the current state with a source PlanInfos; if anything differs, every field and the
 * recorded item history are pushed into the PlanInfosEditor, which then saves once. The lifecycle
 * overrides forward editability, loading and unloading to the inner view model.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Suggestions;
using BatMobile.Utils;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Obvobex.ElementRemis
{
    public class ElementsRemisTabViewModel : TabViewModelBase
    {
        ElementsRemisViewModel _elementsRemisVM;
        public ElementsRemisViewModel ElementsRemisVM
        {
            get => _elementsRemisVM;
            set => _elementsRemisVM = value;
        }

        /// <summary>
        /// Label currently shown in the picker; always one of the _defaultDestinataires values and
        /// derived from the flag rather than from the raw user choice.
        /// </summary>
        protected string _selectedDestinataire;

        public virtual string Destinataire
        {
            // Writes go straight into the shared _planInfos, so edits are visible there before
            // validation; HasChanged later compares against a separate source object.
            get => _planInfos.Destinataire;
            set
            {
                if (!string.Equals(_planInfos.Destinataire, value))
                {
                    _planInfos.Destinataire = value;
                    OnPropertyChanged(nameof(Destinataire));
                    OnValuesChanged();
                }
            }
        }

        public virtual bool? IsProprietaireDestinataire
        {
            get => _planInfos.IsProprietaireDestinataire;
            set
            {
                if (_planInfos.IsProprietaireDestinataire != value)
                {
                    _planInfos.IsProprietaireDestinataire = value.GetValueOrDefault();
                    OnPropertyChanged(nameof(IsProprietaireDestinataire));
                    OnValuesChanged();
                }
            }
        }

        public ObservableCollection<string> Destinataires { get; set; }

        public virtual string SelectedDestinataire
        {
            get => _selectedDestinataire;
            set
            {
                // The value must be one of the two _defaultDestinataires labels; any other value,
                // null included, makes First throw.
                KeyValuePair<bool, string> newDestinataire = _defaultDestinataires.First(kvp => string.Equals(kvp.Value, value));
                // Selecting the label that matches the current flag does nothing. Example: flag
                // true, the user picks the false-keyed label, Key is false, so the flag becomes
                // false and _selectedDestinataire becomes that label.
                if (IsProprietaireDestinataire != newDestinataire.Key)
                {
                    IsProprietaireDestinataire = newDestinataire.Key;
                    _selectedDestinataire = _defaultDestinataires[IsProprietaireDestinataire.GetValueOrDefault()];
                    OnPropertyChanged(nameof(SelectedDestinataire));
                    OnPropertyChanged(nameof(IsSelectedDestinataireOther));
                }
            }
        }

        /// <summary>
        /// True when the flag is false or null.
        /// </summary>
        public bool IsSelectedDestinataireOther => !IsProprietaireDestinataire.GetValueOrDefault();

        /// <summary>
        /// Exactly two entries keyed by the flag value; Initialize builds the picker list from
        /// these values.
        /// </summary>
        protected readonly Dictionary<bool, string> _defaultDestinataires =
            new Dictionary<bool, string>
            {
                { true, Wording.Business.proprietaire }, { false, Wording.Skeleton.other },
            };

        public ElementsRemisTabViewModel(PartBaseModel part, PlanInfos planInfos,
                                         PlanInfosEditor planInfosEditor, IAccessService accessService)
            : base(part, planInfos, planInfosEditor, accessService)
        {
            // Shares planInfos and the editor with the inner view model; the lambda lets item
            // edits mark this tab as changed.
            _elementsRemisVM = new ElementsRemisViewModel(
                planInfos,
                planInfosEditor,
                () => OnValuesChanged());

            _selectedDestinataire = _defaultDestinataires[_planInfos.IsProprietaireDestinataire];
        }

        /// <summary>
        /// Leaves _elementsRemisVM unset; a derived class must assign ElementsRemisVM, as
        /// SectionElementsRemisTabViewModel does, because the lifecycle overrides dereference it.
        /// </summary>
        public ElementsRemisTabViewModel(PartBaseModel part, IAccessService accessService) : base(part, accessService)
        {
        }

        protected override void Initialize()
        {
            Destinataires = new ObservableCollection<string>(_defaultDestinataires.Values);
        }

        protected override void IsEditableChanged()
        {
            _elementsRemisVM.UpdateIsEditable(IsEditable);
        }

        protected override async Task LoadVMAsync()
        {
            await _elementsRemisVM.LoadVMAsync();
        }

        public override bool HasChanged(PlanInfos source)
        {
            // The text uses Tools.CheckStringsEquality, the flag a nullable comparison, and the
            // items the inner view model's HasChanged flag, which is set by any confirmed add,
            // edit or delete.
            return !Tools.CheckStringsEquality(Destinataire, source.Destinataire)
                || IsProprietaireDestinataire != source.IsProprietaireDestinataire
                || ElementsRemisVM.HasChanged;
        }

        public override async Task ValidateEditionAsync(PlanInfos source)
        {
            if (HasChanged(source))
            {
                // Flag, text and item history are all queued on the editor first, so a single
                // SaveChangesAsync persists them together.
                _planInfosEditor.SetIsProprietaireDestinataire(IsProprietaireDestinataire.GetValueOrDefault());
                _planInfosEditor.SetDestinataire(Destinataire);
                _elementsRemisVM.ApplyElementsRemisChanges(_planInfosEditor);

                await _planInfosEditor.SaveChangesAsync().NoSync();
            }
        }

        public override Task UnloadVMAsync()
        {
            // Detaches the inner collection handler before the base unload runs.
            _elementsRemisVM.Unload();
            return base.UnloadVMAsync();
        }
    }
}
