/*
 * Manages the list of handed-over items (ElementRemis), shown as ElementRemisViewModel wrappers.
 * Adding, editing and deleting go through an edition popup or a confirmation dialog. Each
 * confirmed change is recorded as a (new model, action, old model) tuple in ElementsRemisHistory
 * and marks HasChanged before calling the owner's callback. The history is replayed onto a
 * PlanInfosEditor only when ApplyElementsRemisChanges is called. Until then, adds and deletes
 * touch just _planInfos.AdditionalElementRemis and the displayed collection. The commands execute
 * only after UpdateIsEditable(true). LoadVMAsync fills the popup suggestions; without it the popup
 * receives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Loc;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using SolbeRia.PCL.SDK.Observable;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Suggestions;
using BatMobile.Services;

namespace BatMobile.Site.Obvobex.ElementRemis
{
    public class ElementsRemisViewModel : ObservableObject
    {
        /// <summary>
        /// Null when built through the single-argument constructor, which is why delete and add
        /// reach it with ?.
        /// </summary>
        PlanInfos _planInfos;

        Action _invokeValuesChanged;

        PlanInfosEditor _planInfosEditor;

        /// <summary>
        /// Filled by InitializeSuggestionsAsync: stored suggestions first, then the localized
        /// defaults.
        /// </summary>
        List<SimpleEmphasizableItem> _suggestions;

        /// <summary>
        /// Each key is resolved through the resource manager in the Translator.Language culture,
        /// and a new list is built on every read.
        /// </summary>
        public IEnumerable<string> DefaultSuggestions
            => DefaultSuggestionKeys.Select(sugg => Wording.Business.ResourceManager.GetString(sugg, new CultureInfo(Translator.Language)))
                                    .ToList();

        // The keys of the default handed-over items that PlanInfos creates.
        public readonly IEnumerable<string> DefaultSuggestionKeys = new List<string> { nameof(Wording.Business.landingDoorKeys),
            nameof(Wording.Business.letterBoxKeys), nameof(Wording.Business.badges), nameof(Wording.Business.garageKeys), nameof(Wording.Business.remoteControl) };

        /// <summary>
        /// Item1 is the new or affected state, Item2 the action, and Item3 the prior state for
        /// Modified and null otherwise. Entries are kept in the order of the user's actions and
        /// replayed in that order.
        /// </summary>
        public List<Tuple<ElementRemis, DocumentAction, ElementRemis>> ElementsRemisHistory { get; set; }

        public ObservableCollectionExtended<ElementRemisViewModel> ElementsRemis { get; set; }

        /// <summary>
        /// Kept as a field so the same Handler delegate that is attached in the constructor can be
        /// detached in Unload.
        /// </summary>
        WeakEventHandler<NotifyCollectionChangedEventArgs> _elementRemisCollectionChanged;

        public bool HasChanged { get; set; } = false;

        /// <summary>
        /// Defaults to false, so all three commands are disabled until UpdateIsEditable passes
        /// true.
        /// </summary>
        private bool _isEditable;

        public bool IsAnyElementRemis => ElementsRemis.Any();

        public MutexAsyncCommand<ElementRemisViewModel> DeleteElementRemisCommand { get; set; }

        public MutexAsyncCommand AddElementRemisCommand { get; set; }

        public MutexAsyncCommand<ElementRemisViewModel> EditElementRemisCommand { get; set; }

        public ElementsRemisViewModel(Action invokeValuesChanged)
        {
            _invokeValuesChanged = invokeValuesChanged;

            _elementRemisCollectionChanged = new WeakEventHandler<NotifyCollectionChangedEventArgs>(ElementsRemis_CollectionChanged);

            _suggestions = new List<SimpleEmphasizableItem>();

            // The collection is created and subscribed before the overloaded constructor adds the
            // existing items.
            ElementsRemis = new ObservableCollectionExtended<ElementRemisViewModel>();
            ElementsRemis.CollectionChanged += _elementRemisCollectionChanged.Handler;

            ElementsRemisHistory = new List<Tuple<ElementRemis, DocumentAction, ElementRemis>>();
            // The can-execute lambdas read _isEditable on every query, so only ChangeCanExecute is
            // needed when it changes.
            DeleteElementRemisCommand = new MutexAsyncCommand<ElementRemisViewModel>(DeleteElementRemisAsync, o => _isEditable);
            EditElementRemisCommand = new MutexAsyncCommand<ElementRemisViewModel>(EditElementRemisAsync, o => _isEditable);
            AddElementRemisCommand = new MutexAsyncCommand(AddElementRemisAsync, () => _isEditable);
        }

        public ElementsRemisViewModel(PlanInfos planInfos, PlanInfosEditor planInfosEditor, Action invokeValuesChanged)
            : this(invokeValuesChanged)
        {
            _planInfos = planInfos;
            _planInfosEditor = planInfosEditor;
            // Wraps each existing AdditionalElementRemis entry for display.
            ElementsRemis.AddRange(_planInfos.AdditionalElementRemis.Select(ic => new ElementRemisViewModel(ic)));
        }

        private async Task InitializeSuggestionsAsync()
        {
            BatMobile.Suggestions.Suggestions suggestions = await BatMobile.Suggestions.Suggestions.GetOrCreateCurrentSuggestionsAsync();
            // The stored source may return null or an empty list; only a non-empty list is added,
            // and its items are built with the true flag.
            if (suggestions != null && suggestions.IntituleElementsSuggestions.Any())
            {
                _suggestions.AddRange(suggestions.IntituleElementsSuggestions
                                                 .Select(sug => new SimpleEmphasizableItem(sug, true)));
            }

            // Defaults are appended in every case, after any stored suggestions.
            _suggestions.AddRange(DefaultSuggestions.Select(ds => new SimpleEmphasizableItem(ds)));
        }

        private void ElementsRemis_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Bindings on IsAnyElementRemis update whenever items are added or removed.
            OnPropertyChanged(nameof(IsAnyElementRemis));
        }

        private void ApplyValuesChanged()
        {
            // Set on every confirmed change and never cleared here; the owning tab reads it in
            // HasChanged.
            HasChanged = true;
            _invokeValuesChanged?.Invoke();
        }

        /// <summary>
        /// Returns true only when the user confirms a value whose key does not clash with another
        /// item. The popup is closed on every path.
        /// </summary>
        protected async Task<bool> LaunchElementRemisEditionProcess(ElementRemisViewModel elementRemisVM,
                                                                    ElementRemis originalModel,
                                                                    IEnumerable<SimpleEmphasizableItem> intituleSuggestions)
        {
            ElementRemisEditionPopup editionPopup = new ElementRemisEditionPopup(elementRemisVM, intituleSuggestions);
            await DisplayPopupService.Instance.PushPopupAsync(editionPopup);

            bool result = await editionPopup.WaitForResultAsync();

            while (result)
            {
                // Every item except the one being edited (matched through originalModel, which is
                // null for an add) is checked with HasSameKey. Example: with items A and B,
                // editing A to B's key matches B, so the duplicate dialog appears.
                if (!ElementsRemis.Where(er => !er.Model.Equals(originalModel))
                                  .Any(er => er.Model.HasSameKey(elementRemisVM.Model)))
                    break;

                bool infoMessageResult = await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error,
                                                                     Wording.Business.obvobexDoublonElementMessage,
                                                                     Wording.Skeleton.yes,
                                                                     Wording.Skeleton.no);

                // Answering no returns the user to the still-open popup to correct the value, and
                // the loop checks again. Answering yes abandons the edit with result false, so
                // nothing is recorded.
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

            await DisplayPopupService.Instance.ClosePopupAsync(editionPopup);
            return result;
        }

        public void UpdateIsEditable(bool value)
        {
            _isEditable = value;
            // Re-queries every command so bound controls refresh their enabled state.
            DeleteElementRemisCommand?.ChangeCanExecute();
            EditElementRemisCommand?.ChangeCanExecute();
            AddElementRemisCommand?.ChangeCanExecute();
        }

        public void Unload()
        {
            ElementsRemis.CollectionChanged -= _elementRemisCollectionChanged.Handler;
        }

        public async Task LoadVMAsync()
        {
            await InitializeSuggestionsAsync();
        }

        public virtual void ApplyElementsRemisChanges(PlanInfosEditor planInfosEditor)
        {
            // Modified passes the new state followed by the prior state; Added and Deleted pass
            // only Item1. Other actions are skipped.
            foreach (Tuple<ElementRemis, DocumentAction, ElementRemis> change in ElementsRemisHistory)
            {
                switch (change.Item2)
                {
                    case DocumentAction.Modified:
                        planInfosEditor.ModifyElementRemis(change.Item1, change.Item3);
                        break;
                    case DocumentAction.Added:
                        planInfosEditor.AddElementRemis(change.Item1);
                        break;
                    case DocumentAction.Deleted:
                        planInfosEditor.DeleteElementRemis(change.Item1);
                        break;
                }
            }
        }

        public async Task EditElementRemisAsync(ElementRemisViewModel elementRemis)
        {
            // The popup edits a clone, so cancelling or the duplicate path leaves the displayed
            // item untouched.
            ElementRemisViewModel editedElementRemisVM = new ElementRemisViewModel(elementRemis.Model.Clone());

            bool result = await LaunchElementRemisEditionProcess(editedElementRemisVM, elementRemis.Model, _suggestions);
            if (result)
            {
                // Both states are cloned so later edits to the wrapper cannot alter the recorded
                // history. Editing the same item twice yields two Modified entries, and the
                // second's Item3 is the state after the first edit.
                ElementsRemisHistory.Add(new Tuple<ElementRemis, DocumentAction, ElementRemis>(editedElementRemisVM.Model.Clone(),
                                                                                               DocumentAction.Modified,
                                                                                               elementRemis.Model.Clone()));
                // Copies the confirmed values into the wrapper already shown in the list.
                elementRemis.Copy(editedElementRemisVM);
                ApplyValuesChanged();
            }
        }

        public async Task DeleteElementRemisAsync(ElementRemisViewModel elementRemis)
        {
            // A null item is ignored; otherwise deletion needs a confirmation dialog with an empty
            // title.
            if (elementRemis != null && await ApplicationServices.Messager.MessageAsync(string.Empty,
                                                                    Wording.Skeleton.deleteElementConfirm,
                                                                    Wording.Skeleton.yes,
                                                                    Wording.Skeleton.no))
            {
                // The model is cloned before removal so the history keeps its state.
                ElementsRemisHistory.Add(new Tuple<ElementRemis, DocumentAction, ElementRemis>(elementRemis.Model.Clone(),
                                                                                               DocumentAction.Deleted,
                                                                                               null));

                _planInfos?.AdditionalElementRemis.Remove(elementRemis.Model);
                ElementsRemis.Remove(elementRemis);
                ApplyValuesChanged();
            }
        }

        public async Task AddElementRemisAsync()
        {
            // The new item starts with Nombre set to "1".
            ElementRemis newElementRemis = new ElementRemis { Nombre = "1" };
            bool result = await LaunchElementRemisEditionProcess(new ElementRemisViewModel(newElementRemis),
                                                                 null,
                                                                 _suggestions);
            if (result)
            {
                // Unlike an edit, the history holds newElementRemis itself rather than a clone,
                // and the same instance is added to _planInfos and wrapped for display.
                ElementsRemisHistory.Add(new Tuple<ElementRemis, DocumentAction, ElementRemis>(newElementRemis,
                                                                                               DocumentAction.Added,
                                                                                               null));

                _planInfos?.AdditionalElementRemis.Add(newElementRemis);
                ElementsRemis.Add(new ElementRemisViewModel(newElementRemis));
                ApplyValuesChanged();
            }
        }
    }
}
