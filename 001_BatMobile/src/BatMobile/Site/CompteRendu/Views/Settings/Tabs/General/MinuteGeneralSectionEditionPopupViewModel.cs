/*
 * Edits a sub-section's name in a popup and reports whether the name was changed. EditAsync
 * creates the completion source, loads the default name and pushes a popup bound to this view
 * model, then waits. The Validate and Cancel commands complete that source and close the popup,
 * and Reset restores the default name. EditAsync must run before either command, since both use
 * the completion source it creates.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Views.Sections;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.General
{
    public class MinuteGeneralSectionEditionPopupViewModel : ObservableObject
    {
        /// <summary>
        /// Completed once per edit, and only the first TrySetResult counts, so the true set in
        /// ValidateAsync survives the false set while closing.
        /// </summary>
        private TaskCompletionSource<bool> _tcs;

        private MinuteSubSectionViewModel _subSection;
        private string                    _defaultName;
        private string                    _name;
        public  string Name
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(CanReset));
                // The null check is needed because the constructor assigns Name before
                // ResetCommand exists.
                ResetCommand?.ChangeCanExecute();
            }
        }
        /// <summary>
        /// Example: a default sub-section named "B" whose default is "A" can reset, but a
        /// non-default one never can. _defaultName stays null until EditAsync loads it.
        /// </summary>
        public bool CanReset => _subSection.IsDefaultSubSection && Name != _defaultName;
        public MutexAsyncCommand<MinuteGeneralSectionEditionPopup> ValidateCommand { get; private set; }
        public MutexAsyncCommand<MinuteGeneralSectionEditionPopup> CancelCommand { get; private set; }
        public Command ResetCommand { get; private set; }

        public MinuteGeneralSectionEditionPopupViewModel(MinuteSubSectionViewModel subSectionVM)
        {
            _subSection = subSectionVM;
            Name = _subSection.Name;

            ValidateCommand = new MutexAsyncCommand<MinuteGeneralSectionEditionPopup>(ValidateAsync);
            CancelCommand   = new MutexAsyncCommand<MinuteGeneralSectionEditionPopup>(ClosePopupAsync);
            ResetCommand    = new Command(Reset, () => CanReset);
        }

        private void Reset()
        {
            Name = _defaultName;
        }

        private async Task ValidateAsync(MinuteGeneralSectionEditionPopup popup)
        {
            // Emptying a default sub-section's name restores its default name instead of saving an
            // empty one.
            if (_subSection.IsDefaultSubSection && String.IsNullOrEmpty(Name))
            {
                Reset();
            }

            // We only have to update the subSection if the name changed
            if (_subSection.Name != Name)
            {
                _subSection.SetName(Name);
                _tcs.TrySetResult(true);
            }

            await ClosePopupAsync(popup);
        }

        private async Task ClosePopupAsync(MinuteGeneralSectionEditionPopup popup)
        {
            // Gives false for a cancel or an unchanged name, and has no effect once ValidateAsync
            // has set true.
            _tcs.TrySetResult(false);
            await DisplayPopupService.Instance.ClosePopupAsync(popup);
        }

        public async Task<bool> EditAsync()
        {
            _tcs         = new TaskCompletionSource<bool>();
            _defaultName = await _subSection.SubSection.GetDefaultNameAsync();

            // CanReset depends on the default name just loaded, so the binding and the Reset
            // command's enabled state are refreshed here.
            OnPropertyChanged(nameof(CanReset));
            ResetCommand.ChangeCanExecute();

            await DisplayPopupService.Instance.PushPopupAsync(new MinuteGeneralSectionEditionPopup(this));

            // Resolves only when the popup is validated or cancelled.
            return await _tcs.Task;
        }
    }
}
