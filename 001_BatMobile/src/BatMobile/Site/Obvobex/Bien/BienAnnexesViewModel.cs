/*
 * Keeps an editable list of additional numbers for a PlanInfos, with add, edit and delete commands
 * that only run while the editable flag is set. Each command first goes through a popup or a
 * confirmation message. On success it updates the displayed collection and, when present, the
 * PlanInfos list, and it appends an entry to a history list. ApplyBienAnnexesChanges later replays
 * that history onto a PlanInfosEditor. LoadVMAsync fills the title suggestions that the popups
 * receive; until it runs, they get an empty list.
 */
using BatMobile.SDK.Controls;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Suggestions;
using static BatMobile.Wording.Business;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Obvobex.Bien
{
	public class BienAnnexesViewModel : ObservableObject
    {
        private PlanInfos _planInfos;
        private Action _invokeValuesChanged;
        private bool _isEditable;
        private PlanInfosEditor _planInfosEditor;
        private List<SimpleEmphasizableItem> _suggestions;
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _bienAnnexesCollectionChanged;

        /// <summary>
        /// Resource keys that are resolved into display text each time DefaultSuggestions is read.
        /// </summary>
        public readonly IEnumerable<string> DefaultSuggestionKeys = new List<string> { Residences.r_r, Residences.r_rs, Residences.r_rc, Residences.r_ea, Residences.r_rol, Residences.r_rc };

        /// <summary>
        /// Builds a new list on every access, using the culture of the current translator language.
        /// </summary>
        public IEnumerable<string> DefaultSuggestions => DefaultSuggestionKeys.Select(sugg => Wording.Business.ResourceManager.GetString(sugg, new CultureInfo(BatMobile.SDK.Loc.Translator.Language))).ToList();

        /// <summary>
        /// Item1 is the new or removed value and Item2 is the action. Item3 holds the value before
        /// a modification and is null for additions and deletions.
        /// </summary>
        public List<Tuple<Numero, DocumentAction, Numero>> BienAnnexesHistory { get; set; }

        public ObservableCollectionExtended<NumeroViewModel> BiensAnnexes { get; set; }

        public bool HasChanged { get; set; } = false;

        public bool IsAnyBiensAnnexes => BiensAnnexes.Any();

        public MutexAsyncCommand<NumeroViewModel> DeleteBienAnnexeCommand { get; set; }

        public MutexAsyncCommand AddBienAnnexeCommand { get; set; }

        public MutexAsyncCommand<NumeroViewModel> EditBienAnnexeCommand { get; set; }

        /// <summary>
        /// The chained constructor runs first, so BiensAnnexes already exists here. The rows wrap
        /// the very instances held in AdditionalNumeros, which lets the Remove call on the
        /// PlanInfos list in DeleteBienAnnexeAsync find them.
        /// </summary>
        public BienAnnexesViewModel(PlanInfos planInfos, PlanInfosEditor planInfosEditor, Action invokeValuesChanged) : this(invokeValuesChanged)
        {
            _planInfos = planInfos;
            _planInfosEditor = planInfosEditor;
            _invokeValuesChanged = invokeValuesChanged;

            BiensAnnexes.AddRange(_planInfos.AdditionalNumeros.Select(an => new NumeroViewModel(an)));
        }

        /// <summary>
        /// Used on its own, this constructor leaves _planInfos null, so additions and deletions
        /// only touch the collection and the history.
        /// </summary>
        public BienAnnexesViewModel(Action invokeValuesChanged)
        {
            _invokeValuesChanged = invokeValuesChanged;

            // The handler is kept in a field so that Unload can detach the same instance.
            _bienAnnexesCollectionChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(BiensAnnexes_CollectionChanged);

            _suggestions = new List<SimpleEmphasizableItem>();

            BiensAnnexes = new ObservableCollectionExtended<NumeroViewModel>();
            BiensAnnexes.CollectionChanged += _bienAnnexesCollectionChanged.Handler;

            BienAnnexesHistory = new List<Tuple<Numero, DocumentAction, Numero>>();

            DeleteBienAnnexeCommand = new MutexAsyncCommand<NumeroViewModel>(DeleteBienAnnexeAsync, o => _isEditable);
            EditBienAnnexeCommand = new MutexAsyncCommand<NumeroViewModel>(EditBienAnnexeAsync, o => _isEditable);

            AddBienAnnexeCommand = new MutexAsyncCommand(AddBienAnnexeAsync, () => _isEditable);
        }

        /// <summary>
        /// Suggestions from the shared store come first with a true flag, followed by the defaults
        /// with a false flag; each call appends to the existing list.
        /// </summary>
        private async Task InitializeIntituleSuggestions()
        {
            var suggestions = await BatMobile.Suggestions.Suggestions.GetOrCreateCurrentSuggestionsAsync();
            if (suggestions != null && suggestions.IntituleNumerosSuggestions.Any())
            {
                _suggestions.AddRange(suggestions.IntituleNumerosSuggestions.Select(sug => new SimpleEmphasizableItem(sug, true, null)));
            }

            _suggestions.AddRange(DefaultSuggestions.Select(ds => new SimpleEmphasizableItem(ds, false, null)));
        }

        private void BiensAnnexes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsAnyBiensAnnexes));
        }

        private void ApplyValuesChanged()
        {
            HasChanged = true;

            _invokeValuesChanged?.Invoke();
        }


        /// <summary>
        /// Keeps the popup open while the edited key clashes with another row. Rows equal to
        /// originalModel are left out of the check, so saving an unchanged key is not a duplicate;
        /// for additions, originalModel is null and every row is checked. When a duplicate appears
        /// and the message is answered no, the method waits for another result from the same popup.
        /// A yes answer ends the loop with false. The popup is closed on every path once the loop
        /// ends.
        /// </summary>
        protected async Task<bool> LaunchBienAnnexeEditionProcess(NumeroViewModel numeroVM, Numero originalModel, IEnumerable<SimpleEmphasizableItem> intituleSuggestions)
        {
            var editionPopup = new BienAnnexeEditionPopup(numeroVM, intituleSuggestions);
            await BatMobile.Services.DisplayPopupService.Instance.PushPopupAsync(editionPopup);
            var result = await editionPopup.WaitForResultAsync();

            while (result)
            {
                if (!BiensAnnexes.Where(ba => !ba.Model.Equals(originalModel)).Any(ba => ba.Model.HasSameKey(numeroVM.Model)))
                {
                    break;
                }

                var infoMessageResult = await Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.obvobexDoublonElementMessage, Wording.Skeleton.yes, Wording.Skeleton.no);

                if (!infoMessageResult)
                {
                    result = await editionPopup.WaitForResultAsync();
                }
                else
                {
                    result = false;
                    break;
                }
            }

            await Services.DisplayPopupService.Instance.ClosePopupAsync(editionPopup);

            return result;
        }

        /// <summary>
        /// ChangeCanExecute makes bound controls query the commands again, since the commands read
        /// _isEditable.
        /// </summary>
        public void UpdateIsEditable(bool value)
        {
            _isEditable = value;

            DeleteBienAnnexeCommand?.ChangeCanExecute();
            AddBienAnnexeCommand?.ChangeCanExecute();
            EditBienAnnexeCommand?.ChangeCanExecute();
        }

        public void Unload()
        {
            BiensAnnexes.CollectionChanged -= _bienAnnexesCollectionChanged.Handler;
        }

        public async Task LoadVMAsync()
        {
            await InitializeIntituleSuggestions();
        }

        /// <summary>
        /// Entries are replayed in the order they were recorded. An addition followed by a
        /// modification of the same number must reach the editor in that order.
        /// </summary>
        public virtual void ApplyBienAnnexesChanges(PlanInfosEditor planInfosEditor)
        {
            foreach (var item in BienAnnexesHistory)
            {
                switch (item.Item2)
                {
                    case DocumentAction.Modified:
                        planInfosEditor.ModifyBienAnnexe(item.Item1, item.Item3);
                        break;
                    case DocumentAction.Added:
                        planInfosEditor.AddBienAnnexe(item.Item1);
                        break;
                    case DocumentAction.Deleted:
                        planInfosEditor.DeleteBienAnnexe(item.Item1);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The popup edits a clone, so a cancelled edit leaves the row untouched. The history
        /// stores further clones, so later edits of the row do not alter the recorded values.
        /// </summary>
        public async Task EditBienAnnexeAsync(NumeroViewModel numero)
        {
            var editedNumeroVM = new NumeroViewModel(numero.Model.Clone());
            var result = await LaunchBienAnnexeEditionProcess(editedNumeroVM, numero.Model, _suggestions);
            if (result)
            {
                BienAnnexesHistory.Add(new Tuple<Numero, DocumentAction, Numero>(editedNumeroVM.Model.Clone(), DocumentAction.Modified, numero.Model.Clone()));
                // Only after the edit is confirmed are the edited values copied back into the
                // displayed row.
                numero.Copy(editedNumeroVM);

                ApplyValuesChanged();
            }
        }


        public async Task DeleteBienAnnexeAsync(NumeroViewModel numeroVM)
        {
            // Short-circuits on null, so no confirmation is shown and nothing changes.
            var result = numeroVM != null && await Messager.MessageAsync(string.Empty, Wording.Skeleton.deleteElementConfirm, Wording.Skeleton.yes, Wording.Skeleton.no);

            if (result)
            {
                BienAnnexesHistory.Add(new Tuple<Numero, DocumentAction, Numero>(numeroVM.Model.Clone(), DocumentAction.Deleted, null));

                // Removes the same model instance from the plan list that the row wraps.
                _planInfos?.AdditionalNumeros.Remove(numeroVM.Model);
                BiensAnnexes.Remove(numeroVM);

                ApplyValuesChanged();
            }
        }

        public async Task AddBienAnnexeAsync()
        {
            var newNumero = new Numero();
            var result = await LaunchBienAnnexeEditionProcess(new NumeroViewModel(newNumero), null, _suggestions);

            if (result)
            {
                // Unlike edit and delete, no clone is made here: the history entry, the plan list
                // and the new row all share the newNumero instance.
                BienAnnexesHistory.Add(new Tuple<Numero, DocumentAction, Numero>(newNumero, DocumentAction.Added, null));

                _planInfos?.AdditionalNumeros.Add(newNumero);
                BiensAnnexes.Add(new NumeroViewModel(newNumero));

                ApplyValuesChanged();
            }
        }
    }
}
