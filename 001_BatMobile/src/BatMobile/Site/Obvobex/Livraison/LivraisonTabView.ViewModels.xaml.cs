/*
 * View models for a tab that edits assistant and representative details, the owner's email
 * agreement and a nested list of additional infos. LivraisonTabViewModel reads and writes one
 * PlanInfos directly through its properties, then on validation pushes every field through a
 * PlanInfosEditor and saves. SectionLivraisonTabViewModel edits several plans together. It seeds
 * its own fields from all plans in InitializeMatches, records which fields the user set, and
 * writes only those to each editor. Both classes forward edits to OnValuesChanged and keep the
 * switch commands' CanExecute in step with IsEditable.
 */
using Humanizer;
using SolbeRia.XForms.SDK.Resources;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model.Infos;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Site.Decoupage.Model;
using BatMobile.SDK.Utils;
using BatMobile.Utils;
using BatMobile.Site.Obvobex.Synchronization;

namespace BatMobile.Site.Obvobex.Livraison
{
    public partial class LivraisonTabView : ContentView
    {
        public LivraisonTabView()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Single-plan tab view model: each property is a pass-through to the shared _planInfos, so
    /// edits land in the plan data as soon as they are made.
    /// </summary>
    public class LivraisonTabViewModel : TabViewModelBase
    {
        /// <summary>
        /// A null value is stored as false via GetValueOrDefault. A real change raises
        /// PropertyChanged for the binding and OnValuesChanged for the tab.
        /// </summary>
        public virtual bool? IsAssisted
        {
            get
            {
                return _planInfos.IsAssisted;
            }
            set
            {
                if (!_planInfos.IsAssisted.Equals(value))
                {
                    _planInfos.IsAssisted = value.GetValueOrDefault();
                    OnPropertyChanged(nameof(IsAssisted));
                    OnValuesChanged();
                }
            }
        }

        /// <summary>
        /// string.Equals treats null and empty as different, so switching between them still counts
        /// as a change and notifies.
        /// </summary>
        public virtual string AssistantName
        {
            get
            {
                return _planInfos.AssistantName;
            }
            set
            {
                if (!string.Equals(_planInfos.AssistantName, value))
                {
                    _planInfos.AssistantName = value;
                    OnPropertyChanged(nameof(AssistantName));
                    OnValuesChanged();
                }
            }
        }

        public virtual string AssistantFonction
        {
            get
            {
                return _planInfos.AssistantFonction;
            }
            set
            {
                if (!string.Equals(_planInfos.AssistantFonction, value))
                {
                    _planInfos.AssistantFonction = value;
                    OnPropertyChanged(nameof(AssistantFonction));
                    OnValuesChanged();
                }
            }
        }

        public virtual bool? IsRepresented
        {
            get
            {
                return _planInfos.IsRepresented;
            }
            set
            {
                if (!_planInfos.IsRepresented.Equals(value))
                {
                    _planInfos.IsRepresented = value.GetValueOrDefault();
                    OnPropertyChanged(nameof(IsRepresented));
                    OnValuesChanged();
                }
            }
        }

        public virtual string RepresentantName
        {
            get
            {
                return _planInfos.RepresentantName;
            }
            set
            {
                if (!string.Equals(_planInfos.RepresentantName, value))
                {
                    _planInfos.RepresentantName = value;
                    OnPropertyChanged(nameof(RepresentantName));
                    OnValuesChanged();
                }
            }
        }

        public virtual string RepresentantFonction
        {
            get
            {
                return _planInfos.RepresentantFonction;
            }
            set
            {
                if (!string.Equals(_planInfos.RepresentantFonction, value))
                {
                    _planInfos.RepresentantFonction = value;
                    OnPropertyChanged(nameof(RepresentantFonction));
                    OnValuesChanged();
                }
            }
        }

        public virtual bool? OwnerEmailReceptionAgreement
        {
            get
            {
                return _planInfos.OwnerEmailReceptionAgreement;
            }
            set
            {
                if (!_planInfos.OwnerEmailReceptionAgreement.Equals(value))
                {
                    _planInfos.OwnerEmailReceptionAgreement = value.GetValueOrDefault();
                    OnPropertyChanged(nameof(OwnerEmailReceptionAgreement));
                    OnValuesChanged();
                }
            }
        }

        /// <summary>
        /// Assigned by the four-argument constructor and by SectionLivraisonTabViewModel's
        /// constructor. IsEditableChanged, LoadVMAsync, UnloadVMAsync and HasChanged dereference it
        /// without a null check.
        /// </summary>
        public InfosComplementairesViewModel InfosComplementairesVM { get; set; }
        public Command SwitchIsRepresentedCommand { get; set; }
        public Command SwitchIsAssistedCommand { get; set; }
        public Command SwitchOwnerEmailReceptionAgreementCommand { get; set; }

        public LivraisonTabViewModel(PartBaseModel part, PlanInfos planInfos, PlanInfosEditor planInfosEditor, IAccessService accessService)
            : base(part, planInfos, planInfosEditor, accessService)
        {
            // The callback routes edits in the nested list to this tab's OnValuesChanged, so they
            // notify the same way its own properties do.
            InfosComplementairesVM = new InfosComplementairesViewModel(_planInfos, _planInfosEditor, () => OnValuesChanged());
        }

        public LivraisonTabViewModel(PartBaseModel part, IAccessService accessService)
            : base(part, accessService)
        { }

        /// <summary>
        /// Each command negates its property and can run only while IsEditable is true. For a
        /// nullable bool, !null is null: the base setter stores it as false, while in the section
        /// subclass a null value stays null and its setter sees no change.
        /// </summary>
        protected override void Initialize()
        {
            SwitchIsRepresentedCommand = new Command(() => IsRepresented = !IsRepresented, () => IsEditable);
            SwitchIsAssistedCommand = new Command(() => IsAssisted = !IsAssisted, () => IsEditable);
            SwitchOwnerEmailReceptionAgreementCommand = new Command(() => OwnerEmailReceptionAgreement = !OwnerEmailReceptionAgreement, () => IsEditable);
        }

        /// <summary>
        /// ChangeCanExecute makes bound controls re-query the IsEditable predicates. The ?.
        /// operator allows this call before Initialize has created the commands.
        /// </summary>
        protected override void IsEditableChanged()
        {
            SwitchIsAssistedCommand?.ChangeCanExecute();
            SwitchIsRepresentedCommand?.ChangeCanExecute();
            SwitchOwnerEmailReceptionAgreementCommand?.ChangeCanExecute();
            InfosComplementairesVM.UpdateIsEditable(IsEditable);
        }

        /// <summary>
        /// Only the nested list has loading to do; the flat fields are read live from _planInfos.
        /// </summary>
        protected override async Task LoadVMAsync()
        {
            await InfosComplementairesVM.LoadVMAsync();
        }

        public override Task UnloadVMAsync()
        {
            InfosComplementairesVM.Unload();
            return base.UnloadVMAsync();
        }

        /// <summary>
        /// Compares the current values with the caller-supplied source and also reports a change if
        /// the nested list has one. A mismatch in any single field makes the result true.
        /// </summary>
        public override bool HasChanged(PlanInfos source)
        {
            return !(Tools.CheckStringsEquality(AssistantName, source.AssistantName) &&
                     Tools.CheckStringsEquality(AssistantFonction, source.AssistantFonction) &&
                     Tools.CheckStringsEquality(RepresentantName, source.RepresentantName) &&
                     Tools.CheckStringsEquality(RepresentantFonction, source.RepresentantFonction) &&
                     IsAssisted == source.IsAssisted &&
                     IsRepresented == source.IsRepresented &&
                     OwnerEmailReceptionAgreement == source.OwnerEmailReceptionAgreement &&
                     !InfosComplementairesVM.HasChanged);
        }

        /// <summary>
        /// Nothing is written or saved when HasChanged is false. Otherwise all seven fields are
        /// written, not just the differing ones, followed by the nested list's changes, and then a
        /// single SaveChangesAsync persists them.
        /// </summary>
        public override async Task ValidateEditionAsync(PlanInfos source)
        {
            if (HasChanged(source))
            {
                _planInfosEditor.SetIsAssisted(IsAssisted.GetValueOrDefault());
                _planInfosEditor.SetAssistantName(AssistantName);
                _planInfosEditor.SetAssistantFonction(AssistantFonction);
                _planInfosEditor.SetIsRepresented(IsRepresented.GetValueOrDefault());
                _planInfosEditor.SetRepresentantName(RepresentantName);
                _planInfosEditor.SetRepresentantFonction(RepresentantFonction);
                _planInfosEditor.SetOwnerEmailReceptionAgreement(OwnerEmailReceptionAgreement.GetValueOrDefault());
                InfosComplementairesVM.ApplyInfosComplementairesChanges(_planInfosEditor);

                await _planInfosEditor.SaveChangesAsync().NoSync();
            }
        }
    }

    /// <summary>
    /// Nested-list view model for multi-plan editing, built without a single plan or editor; those
    /// are supplied later to InitializeMatches and ApplyInfosComplementairesChanges.
    /// </summary>
    public class SectionInfosComplementairesViewModel : InfosComplementairesViewModel
    {

        public SectionInfosComplementairesViewModel(Action invokeValuesChanged)
            : base(invokeValuesChanged)
        { }

        /// <summary>
        /// Collects each plan's AdditionalInfoComplementaires list, passes the lists through
        /// KeepSharedItems with InfoComplementaireComparer, and appends a view model for each
        /// resulting item to InfosComplementaires.
        /// </summary>
        public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
        {
            InfosComplementaires.AddRange(plansInfos.Select(pi => pi.AdditionalInfoComplementaires).ToList()
                                                    .KeepSharedItems(new InfoComplementaireComparer())
                                                    .Select(ic => new InfoComplementaireViewModel(ic)));
        }

        /// <summary>
        /// Replays the recorded history in order against one editor. This same history is applied
        /// to every selected plan, and actions other than the three handled here are ignored.
        /// </summary>
        public override void ApplyInfosComplementairesChanges(PlanInfosEditor planInfosEditor)
        {
            foreach (var change in InfosComplementairesHistory)
            {
                switch (change.Item2)
                {
                    case Skeleton.Edition.DocumentAction.Modified:
                        planInfosEditor.ModifyInfoComplementaire(change.Item1, change.Item3);
                        break;
                    case Skeleton.Edition.DocumentAction.Added:
                        // An addition is turned into a modification of the plan's existing entry
                        // with the same key. This way, applying the addition to a plan that
                        // already holds such an item does not create a second one.
                        var existingIC = planInfosEditor.PlanInfos.AdditionalInfoComplementaires.FirstOrDefault(er => er.HasSameKey(change.Item1));
                        if (!ReferenceEquals(existingIC, null))
                        {
                            planInfosEditor.ModifyInfoComplementaire(change.Item1, existingIC);
                        }
                        else
                        {
                            planInfosEditor.AddInfoComplementaire(change.Item1);
                        }
                        break;
                    case Skeleton.Edition.DocumentAction.Deleted:
                        planInfosEditor.DeleteInfoComplementaire(change.Item1);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Edits several plans at once through its own backing fields rather than _planInfos. Each
    /// field has a flag that records whether the user set it, so that only those fields are written
    /// back.
    /// </summary>
    public class SectionLivraisonTabViewModel : LivraisonTabViewModel, ISectionTabViewModel
    {
        /// <summary>
        /// These start as null so that the first plan's value seeds the comparison in
        /// InitializeMatches through ObvobexTools.CopyIfEquals.
        /// </summary>
        private bool? _isAssisted = null;
        private bool? _isRepresented = null;
        private bool? _ownerEmailReceptionAgreement = null;
        private string _assistantName = null;
        private string _assistantFonction = null;
        private string _representantName = null;
        private string _representantFonction = null;

        /// <summary>
        /// Set to true only by the property setters. InitializeMatches writes the backing fields
        /// directly, so loading the plans leaves every flag false.
        /// </summary>
        private bool _isAssistedChanged = false;
        private bool _assistantNameChanged = false;
        private bool _assistantFonctionChanged = false;
        private bool _isRepresentedChanged = false;
        private bool _representantNameChanged = false;
        private bool _representantFonctionChanged = false;
        private bool _ownerEmailReceptionAgreementChanged = false;

        public override bool? IsAssisted
        {
            get
            {
                return _isAssisted;
            }
            set
            {
                // Nullable Equals is true when both values are null, so assigning null over null
                // neither flags nor notifies.
                if (!_isAssisted.Equals(value))
                {
                    _isAssisted = value;
                    _isAssistedChanged = true;

                    OnPropertyChanged(nameof(IsAssisted));
                    OnValuesChanged();
                }
            }
        }

        public override string AssistantName
        {
            get
            {
                return _assistantName;
            }
            set
            {
                if (!string.Equals(_assistantName, value))
                {
                    _assistantName = value;
                    _assistantNameChanged = true;

                    OnPropertyChanged(nameof(AssistantName));
                    OnValuesChanged();
                }
            }
        }

        public override string AssistantFonction
        {
            get
            {
                return _assistantFonction;
            }
            set
            {
                _assistantFonction = value;
                _assistantFonctionChanged = true;

                OnPropertyChanged(nameof(AssistantFonction));
                OnValuesChanged();
            }
        }

        public override bool? IsRepresented
        {
            get
            {
                return _isRepresented;
            }
            set
            {
                if (!_isRepresented.Equals(value))
                {
                    _isRepresented = value;
                    _isRepresentedChanged = true;

                    OnPropertyChanged(nameof(IsRepresented));
                    OnValuesChanged();
                }
            }
        }

        public override string RepresentantName
        {
            get
            {
                return _representantName;
            }
            set
            {
                if (!string.Equals(_representantName, value))
                {
                    _representantName = value;
                    _representantNameChanged = true;

                    OnPropertyChanged(nameof(RepresentantName));
                    OnValuesChanged();
                }
            }
        }

        public override string RepresentantFonction
        {
            get
            {
                return _representantFonction;
            }
            set
            {
                if (!string.Equals(_representantFonction, value))
                {
                    _representantFonction = value;
                    _representantFonctionChanged = true;

                    OnPropertyChanged(nameof(RepresentantFonction));
                    OnValuesChanged();
                }
            }
        }

        public override bool? OwnerEmailReceptionAgreement
        {
            get
            {
                return _ownerEmailReceptionAgreement;
            }
             set
            {
                if (!_ownerEmailReceptionAgreement.Equals(value))
                {
                    _ownerEmailReceptionAgreement = value;
                    _ownerEmailReceptionAgreementChanged = true;

                    OnPropertyChanged(nameof(OwnerEmailReceptionAgreement));
                    OnValuesChanged();
                }
            }
        }

        public SectionLivraisonTabViewModel(PartBaseModel part, IAccessService accessService)
            : base(part, accessService)
        {
            // The section-specific nested view model is required here, because InitializeMatches
            // casts InfosComplementairesVM to SectionInfosComplementairesViewModel.
            InfosComplementairesVM = new SectionInfosComplementairesViewModel(() => OnValuesChanged());
        }

        /// <summary>
        /// Writes only the fields flagged as set, so values the user did not touch keep each plan's
        /// own data. Null booleans are written as false, then the nested list's history is applied
        /// and the editor saves once.
        /// </summary>
        public async Task ApplyChangesAsync(PlanInfosEditor planInfosEditor)
        {
            if (_isAssistedChanged)
                planInfosEditor.SetIsAssisted(IsAssisted.GetValueOrDefault());

            if (_assistantNameChanged)
                planInfosEditor.SetAssistantName(AssistantName);

            if (_assistantFonctionChanged)
                planInfosEditor.SetAssistantFonction(AssistantFonction);

            if (_isRepresentedChanged)
                planInfosEditor.SetIsRepresented(IsRepresented.GetValueOrDefault());

            if (_representantNameChanged)
                planInfosEditor.SetRepresentantName(RepresentantName);

            if (_representantFonctionChanged)
                planInfosEditor.SetRepresentantFonction(RepresentantFonction);

            if (_ownerEmailReceptionAgreementChanged)
                planInfosEditor.SetOwnerEmailReceptionAgreement(OwnerEmailReceptionAgreement.GetValueOrDefault());

            InfosComplementairesVM.ApplyInfosComplementairesChanges(planInfosEditor);

            await planInfosEditor.SaveChangesAsync().NoSync();
        }

        /// <summary>
        /// Folds every plan through CopyIfEquals, starting from the null field values. Because the
        /// fields are assigned directly, which bypasses the setters and the change flags,
        /// PropertyChanged is then raised for all seven properties so bindings pick up the values.
        /// </summary>
        public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
        {
            foreach (var planInfos in plansInfos)
            {
                _isAssisted = ObvobexTools.CopyIfEquals(_isAssisted, planInfos.IsAssisted);
                _assistantName = ObvobexTools.CopyIfEquals(_assistantName, planInfos.AssistantName);
                _assistantFonction = ObvobexTools.CopyIfEquals(_assistantFonction, planInfos.AssistantFonction);
                _isRepresented = ObvobexTools.CopyIfEquals(_isRepresented, planInfos.IsRepresented);
                _representantName = ObvobexTools.CopyIfEquals(_representantName, planInfos.RepresentantName);
                _representantFonction = ObvobexTools.CopyIfEquals(_representantFonction, planInfos.RepresentantFonction);
                _ownerEmailReceptionAgreement = ObvobexTools.CopyIfEquals(_ownerEmailReceptionAgreement, planInfos.OwnerEmailReceptionAgreement);
            }

            (InfosComplementairesVM as SectionInfosComplementairesViewModel).InitializeMatches(plansInfos);

            OnPropertyChanged(nameof(IsAssisted));
            OnPropertyChanged(nameof(AssistantName));
            OnPropertyChanged(nameof(AssistantFonction));
            OnPropertyChanged(nameof(IsRepresented));
            OnPropertyChanged(nameof(RepresentantName));
            OnPropertyChanged(nameof(RepresentantFonction));
            OnPropertyChanged(nameof(OwnerEmailReceptionAgreement));
        }

        /// <summary>
        /// The source argument is ignored: the result depends only on the change flags and on the
        /// nested list. A field set back to its loaded value therefore still counts as changed.
        /// </summary>
        public override bool HasChanged(PlanInfos source)
        {
            return _isAssistedChanged ||
                   _assistantNameChanged ||
                   _assistantFonctionChanged ||
                   _isRepresentedChanged ||
                   _representantNameChanged ||
                   _representantFonctionChanged ||
                   _ownerEmailReceptionAgreementChanged ||
                   InfosComplementairesVM.HasChanged;
        }

        /// <summary>
        /// ToList starts one ApplyChangesAsync per editor before WhenAll awaits them, so all
        /// editors are written and saved concurrently from the same flags and history. An empty
        /// sequence completes at once.
        /// </summary>
        public async Task ApplyChangesAsync(IEnumerable<PlanInfosEditor> planInfosEditors)
        {
            List<Task> applyChangesTasks = planInfosEditors.Select(planInfosEditor => ApplyChangesAsync(planInfosEditor)).ToList();

            await Task.WhenAll(applyChangesTasks).NoSync();
        }
    }
}
