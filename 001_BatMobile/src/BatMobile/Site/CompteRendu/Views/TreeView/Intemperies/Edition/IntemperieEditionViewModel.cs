using BatMobile.Services;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition;
using System;
using System.Threading.Tasks;
using BatMobile.Wording;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Intemperies.Edition
{
	/// <summary>
	/// Edits a weather note; the properties read and write the clone, so the note passed in stays
	/// unchanged until the base class applies the result.
	/// </summary>
	public class IntemperieEditionViewModel : MinuteNoteEditionViewModelBase
	{
        #region Properties

        public DateTime StartDate
        {
            get => Clone.StartDate;
            set
            {
                Clone.StartDate = value;
                // Raised after the clone is updated so the bound popup fields show the new value.
                OnPropertyChanged();
            }
        }

        public DateTime EndDate
        {
            get => Clone.EndDate;
            set
            {
                Clone.EndDate = value;
                OnPropertyChanged();
            }
        }

        public DateTime CreationDate
        {
            get => Clone.CreationDate;
            set
            {
                Clone.CreationDate = value;
                OnPropertyChanged();
            }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// Constructeur du ViewModel
        /// </summary>
        /// <param name="initialElementVM">Note créée ou à modifier.</param>
        public IntemperieEditionViewModel(MinuteElementNoteViewModel initialElementVM, MinuteSection section, MinuteSubSectionWithElements subSection) : base(initialElementVM, section, subSection, true)
        {

        }

        #endregion


        #region MinuteElementEditionViewModel

        /// <summary>
        /// Crée le popup d'édition et l'ouvre. Attend sa fermeture.
        /// Met à jour le ViewModel en fonction du résultat.
        /// </summary>
        /// <returns>Le résultat de l'édition.</returns>
        protected override async Task<MinuteElementEditionType> OpenEditorAsync()
        {
            // A fresh completion source per opening, so a result from an earlier popup cannot
            // complete this edit.
            _tcs = new TaskCompletionSource<MinuteElementEditionType>();
            _currentEditionPopup = new IntemperieEditionPopup(this);
            // The editor content is loaded before the push so the popup is built when it appears.
            await _currentEditionPopup.LoadEditorAsync();
            await DisplayPopupService.Instance.PushPopupAsync(_currentEditionPopup);
            // Runs after the push, so PopupTitle is set while the popup is already on screen.
            await LoadVMAsync();
            // Completes only when the popup side sets the result on _tcs; a popup closed without
            // setting it leaves this await pending and Unload never runs.
            var res = await _tcs.Task;
            Unload();
            return res;
        }

        /// <summary>
        /// Charge les données du ViewModel.
        /// </summary>
        protected override async Task LoadVMAsync()
        {
            await base.LoadVMAsync();
            PopupTitle = Minutes.weatherEdition;
        }


        /// <summary>
        /// Crée le popup d'édition en mode edition et l'ouvre. Attend sa fermeture.
        /// Met à jour le ViewModel en fonction du résultat.
        /// </summary>
        /// <returns>Le résultat de l'édition.</returns>
        public override async Task<MinuteElementEditionType> EditAsync()
        {
            // Must be set before OpenEditorAsync, which reads the mode through the base class.
            _isCreation = false;
            return await OpenEditorAsync();
        }

        /// <summary>
        /// Crée le popup d'édition en mode creation et l'ouvre. Attend sa fermeture.
        /// Met à jour le ViewModel en fonction du résultat.
        /// </summary>
        /// <returns>Le résultat de l'édition.</returns>
        public override async Task<MinuteElementEditionType> CreateAsync()
        {
            _isCreation = true;
            return await OpenEditorAsync();
        }
        #endregion
    }
}
