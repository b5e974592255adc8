/*
 * Backs the popup used to create a minute and hands the user's choice back to the code awaiting
 * it. CreateNewCompteRenduAsync makes a fresh completion source, pushes a popup bound to this view
 * model and waits on it. ValidateCommand or CancelCommand then completes that source and closes
 * the popup, so CreateNewCompteRenduAsync has to run before either command.
 */
using BatMobile.Services;
using BatMobile.Site.CompteRendu.Templates;
using Rg.Plugins.Popup.Pages;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.CompteRendu.Views.MinutesList.MinuteCreation
{
    public class MinuteCreationEditionPopupViewModel : ObservableObject
    {
        /// <summary>
        /// Replaced on every CreateNewCompteRenduAsync call; because TrySetResult is used, only the
        /// first command to complete a given source sets its result.
        /// </summary>
        private TaskCompletionSource<(string title, SiteMinuteTemplate template)> _tcs;
        
        private string _title;

        private SiteMinuteTemplateViewModel _selectedTemplateVM;
        public string Title 
        { 
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
                // Raised as well because IsInNameError is derived from Title.
                OnPropertyChanged(nameof(IsInNameError));
                // The null-conditional is needed because the constructor selects the first
                // template, and so sets Title, before ValidateCommand exists.
                ValidateCommand?.ChangeCanExecute();
            }
        }

        public bool IsInNameError => string.IsNullOrWhiteSpace(Title);

        public ObservableCollection<SiteMinuteTemplateViewModel> Templates { get; set; }

        public SiteMinuteTemplateViewModel SelectedTemplateVM
        {
            get => _selectedTemplateVM;
            set
            {
                _selectedTemplateVM = value;
                OnPropertyChanged(nameof(SelectedTemplateVM));
                // Choosing a template overwrites any title the user typed.
                UpdateTitleFromSelectedTemplate();
            }
        }

        public MutexAsyncCommand<PopupPage> ValidateCommand { get; private set; }
        public MutexAsyncCommand<PopupPage> CancelCommand { get; private set; }

        public MinuteCreationEditionPopupViewModel(IEnumerable<SiteMinuteTemplate> templates)
        {
            Templates = new ObservableCollection<SiteMinuteTemplateViewModel>(templates.Select(t => new SiteMinuteTemplateViewModel(t)));
            //Insert the empty one
            Templates.Insert(0, new SiteMinuteTemplateViewModel(null));

            // The empty entry is selected first, so the popup opens with an empty title and
            // validation disabled.
            SelectedTemplateVM = Templates.First();
            ValidateCommand = new MutexAsyncCommand<PopupPage>(ValidateAsync, _ => !IsInNameError);
            CancelCommand = new MutexAsyncCommand<PopupPage>(CancelAsync);
        }

        private void UpdateTitleFromSelectedTemplate()
        {
            // A null template, as in the empty entry, or a null name gives an empty string rather
            // than null.
            Title = SelectedTemplateVM?.Template?.Name ?? string.Empty;
        }


        private async Task ValidateAsync(PopupPage popup)
        {
            // For the empty entry the returned template is null.
            _tcs.TrySetResult((title: Title, template: SelectedTemplateVM.Template));
            await DisplayPopupService.Instance.ClosePopupAsync(popup);
        }

        public async Task CancelAsync(PopupPage popup)
        {
            // A null title marks cancellation.
            _tcs.TrySetResult((title: null, template: null));

            await DisplayPopupService.Instance.ClosePopupAsync(popup);
        }

        public async Task<(string title, SiteMinuteTemplate template)> CreateNewCompteRenduAsync()
        {
            _tcs = new TaskCompletionSource<(string title, SiteMinuteTemplate template)>();

            await DisplayPopupService.Instance.PushPopupAsync(new MinuteCreationEditionPopup(this));

            return await _tcs.Task;
        }
    }
}
