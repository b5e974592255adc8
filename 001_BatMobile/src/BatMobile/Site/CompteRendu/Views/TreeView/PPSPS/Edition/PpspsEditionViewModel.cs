/*
 * Runs a popup that edits or creates a PPSPS/VIC minute element. EditAsync or CreateAsync sets the
 * creation flag and opens the popup, which then loads suggestions and waits on a
 * TaskCompletionSource. The validate, cancel and delete commands complete that source through
 * SetResult. All edits go to the clone exposed as Clone, and the initial element view model
 * receives them through Copy only on validation, and only for a creation or a changed element.
 */
using BatMobile.Services;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Views.TreeView.PPSPS.Edition
{
    public class PpspsEditionViewModel : MinuteElementEditionViewModelBase
    {
        protected bool _isCreation;
        protected bool _isLoading;

        protected TaskCompletionSource<MinuteElementEditionType> _tcs;
        protected PpspsElementViewModel _initialElementVM;
        protected MinuteSubSectionWithElements _subSection;
        protected MinuteSection _section;

        /// <summary>
        /// Only VicDate, Content and PpspsDate are compared with the initial element view model, so
        /// a change to any other clone field does not count as a modification here.
        /// </summary>
        private bool _hasChanged
            => VicDate != _initialElementVM.VicDate ||
            Content != _initialElementVM.Content ||
            PpspsDate != _initialElementVM.PpspsDate;

        public MinuteElementVicPpsps Clone => _clone as MinuteElementVicPpsps;

        /// <summary>
        /// The getter always returns false and the setter discards its value, so this element
        /// cannot be shown in planning.
        /// </summary>
        public override bool IsShownInPlanning
        {
            get => false;
            set
            {

            }
        }
        /// <summary>
        /// Reads and writes go straight to the clone, so the initial element keeps its old date
        /// until validation copies the clone back.
        /// </summary>
        public DateTime VicDate
        {
            get => Clone.VicDate;
            set
            {
                Clone.VicDate = value;
                OnPropertyChanged(nameof(VicDate));
            }
        }
        public DateTime PpspsDate
        {
            get => Clone.PpspsDate;
            set
            {
                Clone.PpspsDate = value;
                OnPropertyChanged(nameof(PpspsDate));
            }
        }
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        public ObservableCollection<DropDownItem> Suggestions { get; private set; }

        public MutexAsyncCommand<PpspsEditionPopup> ValidateCommand { get; protected set; }
        public MutexAsyncCommand<PpspsEditionPopup> CancelCommand { get; protected set; }
        public MutexAsyncCommand<PpspsEditionPopup> DeleteCommand { get; protected set; }
        public MutexAsyncCommand CopyCommand { get; protected set; }
        public MutexAsyncCommand<string> SelectSuggestionCommand { get; protected set; }

        /// <summary>
        /// The commands are created here, but _tcs is not created until OpenEditorAsync runs, so
        /// SetResult must not be called before the editor is opened.
        /// </summary>
        public PpspsEditionViewModel(PpspsElementViewModel initialElementVM, MinuteSection section, MinuteSubSectionWithElements subSection) : base(initialElementVM.Element)
        {
            _section = section;
            _subSection = subSection;
            _initialElementVM = initialElementVM;
            Suggestions = new ObservableCollection<DropDownItem>();
            ValidateCommand = new MutexAsyncCommand<PpspsEditionPopup>(ValidateAsync);
            CancelCommand = new MutexAsyncCommand<PpspsEditionPopup>(CancelAsync);
            DeleteCommand = new MutexAsyncCommand<PpspsEditionPopup>(DeleteAsync);
            CopyCommand = new MutexAsyncCommand(CopyAsync);
            SelectSuggestionCommand = new MutexAsyncCommand<string>(SelectSuggestionAsync);
        }

        /// <summary>
        /// The picked label overwrites Content, and then the base class reloads the content from
        /// it.
        /// </summary>
        private async Task SelectSuggestionAsync(string label)
        {
            Content = label;
            await LoadContentAsync();
        }

        /// <summary>
        /// The clipboard receives the clone, so it holds edits that have not been validated yet.
        /// </summary>
        private async Task CopyAsync()
        {
            await MinuteElementsClipboardManager.AddElementToClipboardAsync(
                _section.IdRoot,
                _section.SiteMinuteId,
                _subSection,
                Clone);
        }

        private async Task ValidateAsync(PpspsEditionPopup popup)
        {
            // A creation is always reported as Modified, even when no field was touched. An
            // unchanged edit reports None and skips the copy.
            if (_isCreation || _hasChanged)
            {
                await _initialElementVM.Copy(Clone);
                SetResult(MinuteElementEditionType.Modified);
            }
            else
                SetResult(MinuteElementEditionType.None);

            await ClosePopupAsync(popup);
        }
        /// <summary>
        /// Nothing is copied back, so the clone's edits are dropped and the initial element view
        /// model stays as it was.
        /// </summary>
        private async Task CancelAsync(PpspsEditionPopup popup)
        {
            SetResult(MinuteElementEditionType.None);
            await ClosePopupAsync(popup);
        }
        private async Task ClosePopupAsync(PpspsEditionPopup popup)
        {
            await DisplayPopupService.Instance.ClosePopupAsync(popup);
        }

        protected override void InitSecondaryOptions()
        {
        }

        protected virtual async Task LoadVMAsync()
        {
            IsLoading = true;
            // The title takes the name of the subsection in parentheses after the company-edition
            // wording.
            PopupTitle = $"{Wording.Minutes.companyEdition} ({await _subSection.GetNameAsync()})";
            var prestataires = await MinuteCreationHelper.GetDistinctLotsAsync(_section.IdRoot);

            var suggestionsToAdd = new List<string>();
            foreach (var presta in prestataires)
            {
                var lot = await presta.GetLotAsync();
                var entreprise = await presta.GetEntrepriseAsync();

                // Because of the null-conditional accesses, a missing lot gives a label such as "
                // - Name", and a missing company gives "Label - ".
                suggestionsToAdd.Add($"{lot?.Label} - {entreprise?.Nom}");
            }

            // The natural sort puts "Lot 2" before "Lot 10", where an ordinal sort would reverse
            // them.
            foreach (var suggestion in suggestionsToAdd.OrderBy(f => f, new NaturalSortComparer()))
                Suggestions.Add(new DropDownItem(suggestion, SelectSuggestionCommand, suggestion));

            IsLoading = false;
        }
        protected async Task DeleteAsync(PpspsEditionPopup popup)
        {
            // If the user declines, no result is set and the popup stays open.
            if (await AppViewModel.Instance.MessageAsync(Wording.Business.delete, Wording.Minutes.confirmItemDeletion, Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                SetResult(MinuteElementEditionType.Deleted);
                await ClosePopupAsync(popup);
            }
        }
        protected override async Task<MinuteElementEditionType> OpenEditorAsync()
        {
            // The source is created before the popup so that any command invoked from the popup
            // can complete it. The popup is pushed before LoadVMAsync, so suggestions fill in
            // while it is visible and IsLoading is true.
            _tcs = new TaskCompletionSource<MinuteElementEditionType>();
            _currentEditionPopup = new PpspsEditionPopup(this);
            await _currentEditionPopup.LoadEditorAsync();
            await DisplayPopupService.Instance.PushPopupAsync(_currentEditionPopup);
            await LoadVMAsync();

            // This await lasts until validate, cancel or delete calls SetResult.
            return await _tcs.Task;
        }

        public override async Task<MinuteElementEditionType> EditAsync()
        {
            _isCreation = false;
            return await OpenEditorAsync();
        }
        public override async Task<MinuteElementEditionType> CreateAsync()
        {
            _isCreation = true;
            return await OpenEditorAsync();
        }
        public override void SetResult(MinuteElementEditionType editionType)
        {
            // TrySetResult ignores any call after the first, so a second command result, such as a
            // repeated tap, cannot replace the first.
            _tcs.TrySetResult(editionType);
        }
    }
}
