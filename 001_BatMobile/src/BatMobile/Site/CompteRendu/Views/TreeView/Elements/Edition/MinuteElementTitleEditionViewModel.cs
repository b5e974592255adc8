/*
 * Runs the popup for editing or creating a title element of a minute and hands back how the edit
 * ended as an awaitable result. EditAsync or CreateAsync sets the creation flag and opens the
 * popup. The returned task finishes only when Validate, Cancel or Delete calls SetResult, and each
 * of those then closes the popup. Validation copies the edited clone back into the original
 * element view model, and Copy sends the clone to the clipboard manager with the section ids.
 */
using System;
using System.Threading.Tasks;
using BatMobile;
using BatMobile.Services;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
    public class MinuteElementTitleEditionViewModel : MinuteElementEditionViewModelBase
    {
        /// <summary>
        /// When true, validation reports Modified even if the clone equals the original, so a newly
        /// created element is always written back.
        /// </summary>
        private bool _isCreation = false;
        /// <summary>
        /// Created in OpenEditorAsync; SetResult needs it to exist, so no result can be set before
        /// the popup is opened.
        /// </summary>
        private TaskCompletionSource<MinuteElementEditionType> _tcs;
        private MinuteSubSectionWithElements _subSection;
        private MinuteSection _section;

        public MinuteElementTitle Clone => _clone as MinuteElementTitle;

        private MinuteElementTitleViewModel _initialElementVM;
        private bool _canDeleteElement;
        public MinuteElementTitleEditionViewModel(MinuteElementTitleViewModel initialElementVM, MinuteSection section, MinuteSubSectionWithElements subSection, bool canDeleteElement = true) : base(initialElementVM.Element)
        {
            _section = section;
            _subSection = subSection;
            _initialElementVM = initialElementVM;
            _canDeleteElement = canDeleteElement;
            ValidateCommand = new MutexAsyncCommand(ValidateAsync);
            CancelCommand = new MutexAsyncCommand(CancelAsync);
            // Delete is enabled only when the constructor got canDeleteElement true, which is the
            // default.
            DeleteCommand = new MutexAsyncCommand(DeleteAsync, () => _canDeleteElement);
            CopyTitleCommand = new MutexAsyncCommand(CopyTitleAsync);
        }

        public MutexAsyncCommand ValidateCommand { get; private set; }
        public MutexAsyncCommand CancelCommand { get; private set; }
        public MutexAsyncCommand DeleteCommand { get; private set; }
        public MutexAsyncCommand CopyTitleCommand { protected set; get; }

        private async Task CopyTitleAsync()
        {
            await MinuteElementsClipboardManager.AddElementToClipboardAsync(_section.IdRoot, _section.SiteMinuteId, (MinuteSubSectionWithElements)_subSection, _clone);
        }

        private async Task ValidateAsync()
        {
            // Example: opening an existing title and validating without changes gives None; the
            // original element is not touched, and the popup still closes.
            if (!_isCreation && _clone.Equals(_initialElementVM.Element))
                SetResult(MinuteElementEditionType.None);
            else
            {
                // The original view model takes the clone's values before Modified is reported, so
                // callers see the update once the task completes.
                await _initialElementVM.Copy(_clone);
                SetResult(MinuteElementEditionType.Modified);
            }

            await CloseCurrentPopupAsync();
        }

        private async Task DeleteAsync()
        {
            var isYesClicked = await AppViewModel.Instance.MessageAsync(Wording.Business.delete, Wording.Minutes.confirmTitleDeletion, Wording.Skeleton.yes, Wording.Skeleton.no);
            // A "no" answer sets no result and leaves the popup open, so the pending edit task
            // keeps waiting.
            if (isYesClicked)
            {
                SetResult(MinuteElementEditionType.Deleted);

                await CloseCurrentPopupAsync();
            }
        }

        private async Task CancelAsync()
        {
            SetResult(MinuteElementEditionType.None);

            await CloseCurrentPopupAsync();
        }

        protected override async Task<MinuteElementEditionType> OpenEditorAsync()
        {
            // A fresh source on each opening stops a result from an earlier popup completing this
            // one.
            _tcs = new TaskCompletionSource<MinuteElementEditionType>();
            _currentEditionPopup = new MinuteElementTitleEditionPopup(this);
            await _currentEditionPopup.LoadEditorAsync();
            await DisplayPopupService.Instance.PushPopupAsync(_currentEditionPopup);
            await LoadVMAsync();
            // The popup is pushed and its title loaded first; this await then lasts until a
            // command sets a result.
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
            // TrySetResult ignores later calls, so only the first command to finish decides the
            // outcome.
            _tcs.TrySetResult(editionType);
        }


        public async Task LoadVMAsync()
        {
            PopupTitle = $"{Wording.Minutes.titleEdition} ({await _subSection.GetNameAsync()})";
        }
    }
}
