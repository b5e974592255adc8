/*
 * Backs the popup that edits one minute note. Edits go to a clone of the note, and its pictures
 * live in three parallel lists: cloned picture models in _pictures, their ids in Clone.Pictures
 * and gallery view models in Pictures. LoadVMAsync must run before any picture command, since it
 * fills _pictures and _minuteInfos. Picture changes are only logged in _photosHistory;
 * ValidateAsync copies the clone back and replays that log, while CancelAsync deletes just the
 * added pictures. Either way SetResult completes _tcs and the popup closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database;
using SDKUtils = SolbeRia.XForms.SDK.Utils;
using Command = Xamarin.Forms.Command;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Plan.PlanPicker;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using Xamarin.Forms;
using BatMobile.SDK.Controls.PhotoGallery;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition
{
	public abstract class MinuteNoteEditionViewModelBase : MinuteElementEditionViewModelBase
    {
		#region Fields

		protected BatMobile.Site.CompteRendu.Section.MinuteSubSectionWithElements _subSection;
        protected BatMobile.Site.CompteRendu.Section.MinuteSection _section;
        protected SiteMinuteInfos _minuteInfos;

		protected bool _isAnnotating = false;
		protected bool _isLoading = false;
        /// <summary>
        /// When true, validation copies the clone back and reports Modified even if the clone still
        /// equals the initial element.
        /// </summary>
        protected bool _isCreation = false;
        protected bool _canDeleteElement = true;
        protected PieceJointeViewModel _currentItemGallery;
		/// <summary>
		/// Receives the edition outcome through SetResult; TrySetResult means only the first result
		/// set is kept.
		/// </summary>
		protected TaskCompletionSource<MinuteElementEditionType> _tcs;
		/// <summary>
		/// Cloned picture models loaded by LoadVMAsync; gallery items are matched to entries here
		/// by photo file name.
		/// </summary>
		protected List<BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture> _pictures;
		protected MinuteElementNoteViewModel _initialElementVM;

		protected string _popupSubtitle;
		protected SDKUtils.WeakEventHandler<NotifyCollectionChangedEventArgs> _picturesCollectionChangedHandler;
		/// <summary>
		/// Ordered log of picture changes made in this session, replayed on validation and partly
		/// undone on cancel.
		/// </summary>
		protected List<MinuteElementGalleryAction> _photosHistory = new List<MinuteElementGalleryAction>();
        #endregion

        #region Constructors

        public MinuteNoteEditionViewModelBase(MinuteElementNoteViewModel initialElementVM, MinuteSection section, MinuteSubSectionWithElements subSection, bool canDeleteElement = true) : base(initialElementVM.Element)
        {
			_section = section;
            _subSection = subSection;
            _initialElementVM = initialElementVM;
			_canDeleteElement = canDeleteElement;

			ValidateCommand = new SDKUtils.MutexAsyncCommand(ValidateAsync);
            CancelCommand = new SDKUtils.MutexAsyncCommand(CancelAsync);
            // The delete command can execute only when the constructor's canDeleteElement flag was
            // true.
            DeleteNoteCommand = new SDKUtils.MutexAsyncCommand(DeleteNoteAsync, () => { return _canDeleteElement; });
            // Copies the edited clone, not the stored element, to the clipboard, along with the
            // section's root id, the minute id and the subsection.
            CopyNoteCommand = new SDKUtils.MutexAsyncCommand(() => MinuteElementsClipboardManager.AddElementToClipboardAsync(_section.IdRoot, _section.SiteMinuteId, _subSection, _clone));
            SwitchIsShownInPlanningCommand = new Command(SwitchIsShownInPlanning);

            Pictures = new ObservableCollection<IGalleryPhoto>();
			// A weak handler keeps HasPicture notifications in step with the collection; Unload
			// detaches it.
			_picturesCollectionChangedHandler = new SDKUtils.WeakEventHandler<NotifyCollectionChangedEventArgs>(OnPicturesCollectionChanged);
            Pictures.CollectionChanged += _picturesCollectionChangedHandler.Handler;

            OpenFullScreenCommand = new SDKUtils.MutexAsyncCommand<object>(async (p) => await ApplicationServices.ExternalImageViewerService.OpenPieceJointeFullScreen(p, CurrentItemGallery, Pictures));
			DeletePhotoCommand = new SDKUtils.MutexAsyncCommand<IGalleryPhoto>(DeleteEnclosure);
			AddPhotoCommand = new SDKUtils.MutexAsyncCommand<UpdateEnclosuresInfos>(async (uei) => await AddEnclosure(uei));
			AnnotatePhotoCommand = new SDKUtils.MutexAsyncCommand<UpdateEnclosuresInfos>(async (uei) => await AnnotateEnclosure(uei));

			RefreshSecondaryOptions();
		}

        #endregion

        #region Properties
      /// <summary>
      /// Typed view of the base class's _clone; it is null if that clone is not a
      /// MinuteElementNote.
      /// </summary>
      public BatMobile.Site.CompteRendu.Elements.MinuteElementNote Clone { get { return this._clone as BatMobile.Site.CompteRendu.Elements.MinuteElementNote; } }
     
        public ObservableCollection<IGalleryPhoto> Pictures { get; protected set; }
		#region Public Properties

		public bool IsLoading
        {
            get { return this._isLoading; }
            set
            {
                this._isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        public bool IsAnnotating
        {
            get { return this._isAnnotating; }
            set
            {
                this._isAnnotating = value;
                OnPropertyChanged("IsAnnotating");
                // Keeps the loading indicator on for the whole time an annotation is in progress.
                this.IsLoading = value;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Gets the command which will allow to validate this note
        /// </summary>
        public SDKUtils.MutexAsyncCommand ValidateCommand { get; protected set; }

        /// <summary>
        /// Gets the command which will allow to cancel current edition
        /// </summary>
        public SDKUtils.MutexAsyncCommand CancelCommand { get; protected set; }

        /// <summary>
        /// Gets the command which will allow to delete this note
        /// </summary>
        public SDKUtils.MutexAsyncCommand DeleteNoteCommand { get; protected set; }

        /// <summary>
        /// Gets the command which will allow to copy this note
        /// </summary>
        public SDKUtils.MutexAsyncCommand CopyNoteCommand { get; protected set; }

        /// <summary>
        /// Gets the current item of FullScreen Gallery
        /// </summary>
        public PieceJointeViewModel CurrentItemGallery
        {
			get => _currentItemGallery;
			set
			{
				_currentItemGallery = value;
				OnPropertyChanged("CurrentItemGallery");
			}
		}

		/// <summary>
		/// Gets the command which will open the pictures in full screen
		/// </summary>
		public SDKUtils.MutexAsyncCommand<object> OpenFullScreenCommand { get; protected set; }
		/// <summary>
		/// Gets the command which will delete the selected enclosure 
		/// </summary>
		public SDKUtils.MutexAsyncCommand<IGalleryPhoto> DeletePhotoCommand { get; set; }

		/// <summary>
		/// Executed when user wants to add photo
		/// </summary>
		public SDKUtils.MutexAsyncCommand<UpdateEnclosuresInfos> AddPhotoCommand { get; set; }

		/// <summary>
		/// Annotate existing photo
		/// </summary>
		public SDKUtils.MutexAsyncCommand<UpdateEnclosuresInfos> AnnotatePhotoCommand { get; set; }

        /// <summary>
        /// Exposes GetPlanCropInfos as a delegate that the view can call.
        /// </summary>
        public Func<Task<(string photoPath, Point position)>> GetPlanCropInfosAction => GetPlanCropInfos;

        #endregion

        #region Compute

        public bool HasPicture
        {
            get => Pictures.Count > 0;
        }

		/// <summary>
		/// Raised on every add, remove or replace in Pictures, including the in-place replacement
		/// done when annotating.
		/// </summary>
		private void OnPicturesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
            OnPropertyChanged("HasPicture");
		}

		#endregion
		#endregion

		#region Command handlers

		/// <summary>
		/// Executed when user wants to delete this note
		/// </summary>
		/// <returns>The ending task</returns>
		protected async Task DeleteNoteAsync()
        {
            // Only a "yes" to the confirmation dialog sets the Deleted result and closes the
            // popup; otherwise the edition stays open.
            if (await AppViewModel.Instance.MessageAsync(Wording.Minutes.confirmDeletion, Wording.Minutes.confirmNoteDeletion, Wording.Skeleton.yes, Wording.Skeleton.no))
            {
                SetResult(MinuteElementEditionType.Deleted);
                await CloseCurrentPopupAsync();
            }
        }

        /// <summary>
		/// Executed when user wants to validate its form
		/// </summary>
		protected async Task ValidateAsync()
        {

            // Nothing is copied or saved when an existing note is unchanged. Picture edits change
            // Clone.Pictures, so they normally make the clone differ from the original.
            if (_isCreation == true || _clone.Equals(_initialElementVM.Element) == false)
            {
                await _initialElementVM.Copy(_clone);

				// Replays the photo history in the order the actions were made: deleted pictures
				// are deleted, then saved only when the server knows them so that their removal
				// syncs; modified ones are deleted then saved, added ones are only saved.
				foreach (MinuteElementGalleryAction action in _photosHistory)
				{
					// An annotated photo is logged twice, its old picture as Modified and its
					// replacement as a separate Added entry, so the old one is deleted and then
					// saved while the new one is only saved.
					if (action.Action == GalleryPossibleAction.Deleted || action.Action == GalleryPossibleAction.Modified)
						await action.Picture.DeleteAsync();
					if (action.Action == GalleryPossibleAction.Deleted)
						await action.Picture.SaveForRemove();
					else
						await action.Picture.Save();
				}

				SetResult(MinuteElementEditionType.Modified);
            }
            else
            {
                SetResult(MinuteElementEditionType.None);
            }

            await CloseCurrentPopupAsync();
        }

        /// <summary>
        /// Executed when user wants to cancel its form
        /// </summary>
        /// <returns>The ending task</returns>
        protected async Task CancelAsync()
        {
			// Deletions and annotations only changed in-memory lists, so the only thing undone is
			// deleting each picture created during this session.
			foreach (MinuteElementGalleryAction action in _photosHistory)
			{
				if (action.Action == GalleryPossibleAction.Added)
					await action.Picture.DeleteAsync();
			}
			SetResult(MinuteElementEditionType.None);

            await CloseCurrentPopupAsync();
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Lets the user pick a plan of the site's root zone and fetches that plan's photo file in
        /// its original format. It returns the local path with Point.Zero, or (null, Point.Zero) if
        /// no plan is picked, the plan is not found or the file is unavailable.
        /// </summary>
        protected virtual async Task<(string photoPath, Point position)> GetPlanCropInfos()
        {
            SiteModel site = await _section.IdRoot.GetAsync<SiteModel>().NoSync();
            var planPicker = new PlanPickerViewModel();
            ZoneModel zone = (await site.GetRootZoneAsync().NoSync());
            string planId = await planPicker.SelectPlanAsync(zone).NoSync();
            if ( ! string.IsNullOrEmpty(planId))
            {
                PlanModel plan = await planId.GetAsync<PlanModel>().NoSync();
                if (plan != null)
                {
                    // BringResourceErrorHandling.ShowsMessages is passed, so a failure to fetch
                    // the plan photo is reported to the user through messages.
                    var bringResourceResult = await ResourceBringerService.Instance.BringResourceFileAsync(plan.GetAttachmentKey(plan.Photo.FileName), plan.GetAttachmentWebServiceRelativeURI(plan.Photo.FileName), SolbeRia.PCL.ResourceBringer.ResourceOutputFormat.ORIGINAL, BringResourceErrorHandling.ShowsMessages).NoSync();
                    if (bringResourceResult.ResourceAvailable)
                    {
                        return (bringResourceResult.ResourcePath, Point.Zero);
                    }
                }
            }

            return (null, Point.Zero);
        }
        
        /// <summary>
        /// Replaces an annotated photo with a new picture that has a new id and a new GUID-based
        /// .jpg file name, keeping its position in all three lists. If the gallery item is not a
        /// PieceJointeViewModel, or no loaded picture has its file name, nothing changes. The item
        /// is disposed in every case.
        /// </summary>
        protected virtual async Task AnnotateEnclosure(BatMobile.SDK.Controls.PhotoGallery.UpdateEnclosuresInfos item, string enclosureTag = null)
        {
            using (item)
            {
				IGalleryPhoto baseItem = item.Pjvm;
                PieceJointeViewModel itemPJ = item.Pjvm as PieceJointeViewModel;
				if (itemPJ != null)
				{
					string newFileName = Guid.NewGuid().ToString() + ".jpg";
                    BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture newPicture = new BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture(IdFactory.CreateId(typeof(BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture)), _section.IdRoot, _section.SiteMinuteId, _minuteInfos.ReportNumber);
					// Matches on file name because each gallery item wraps its own attachment
					// object rather than the _pictures entry.
					BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture pjToModify = _pictures.FirstOrDefault(p => p.Photo.FileName == itemPJ.PJ.FileName);
					if (pjToModify != null)
					{
						PieceJointe newPj = await PieceJointe.Create(item.FinalSource, newFileName, newPicture.GetAttachmentKey(newFileName),enclosureTag);
						PieceJointeViewModel newPjVM = new PieceJointeViewModel(newPicture, newPj);

						_photosHistory.Add(new MinuteElementGalleryAction(this._initialElementVM.Element as MinuteElementNote, pjToModify, GalleryPossibleAction.Modified));
						_photosHistory.Add(new MinuteElementGalleryAction(this._initialElementVM.Element as MinuteElementNote, newPicture, GalleryPossibleAction.Added));
						
						newPicture.AddPieceJointe(newPj);

						// Each list gets the new entry at the old one's index. For example, a
						// photo at index 2 of [a, b, c] gives [a, b, new], so the order is
						// unchanged.
						int pictureIndex = _pictures.IndexOf(pjToModify);
						_pictures.Remove(pjToModify);
						_pictures.Insert(pictureIndex, newPicture);

                        int clonePictureIndex = Clone.Pictures.IndexOf(pjToModify.Id);
                        Clone.Pictures.RemoveAt(clonePictureIndex);
                        Clone.Pictures.Insert(clonePictureIndex, newPicture.Id);

						// Finds the gallery entry by attachment reference, then assigns it through
						// the indexer, which raises a single Replace change.
						IGalleryPhoto oldItem = Pictures.FirstOrDefault(p => (p as PieceJointeViewModel).PJ == itemPJ.PJ);
						int index = Pictures.IndexOf(oldItem);
						Pictures[index] = newPjVM;
						// Points the full-screen gallery at the new version so the annotated photo
						// stays on screen.
						CurrentItemGallery = newPjVM;
					}
				}
			}
        }

        /// <summary>
        /// After the user confirms, the photo is removed from the gallery. If it matches a loaded
        /// picture, that picture is logged as Deleted and its id is removed from the clone; the
        /// entry itself stays in _pictures.
        /// </summary>
        protected virtual async Task DeleteEnclosure(IGalleryPhoto item)
        {
            if (await BatMobile.Skeleton.ApplicationServices.Messager.MessageAsync(Wording.Skeleton.imageCancelTitle, Wording.Skeleton.imageCancelMsg, Wording.Skeleton.ok, Wording.Skeleton.cancel)
					&& item is PieceJointeViewModel itemPJ)
			{
                BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture pjToDelete = _pictures.FirstOrDefault(p => p.Photo.FileName == itemPJ.PJ.FileName);
				if (pjToDelete != null)
				{
                    _photosHistory.Add(new MinuteElementGalleryAction(this._initialElementVM.Element as MinuteElementNote, pjToDelete, GalleryPossibleAction.Deleted));
                    Clone.Pictures.Remove(pjToDelete.Id);

				}
                Pictures.Remove(item);
			}
		}

        /// <summary>
        /// Builds a new picture with a new id and a GUID-based .jpg file name from the captured
        /// source. It is appended to _pictures, Clone.Pictures and Pictures and logged as Added;
        /// nothing is saved until validation.
        /// </summary>
        protected virtual async Task AddEnclosure(UpdateEnclosuresInfos item, string enclosuresTag = null)
        {
            using (item)
            {
                string newFileName = Guid.NewGuid().ToString() + ".jpg";
                BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture newPicture =
                    new BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture(
                        IdFactory.CreateId(typeof(BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture)), _section.IdRoot,
                        _section.SiteMinuteId, _minuteInfos.ReportNumber);
                PieceJointe newPj =
                    await PieceJointe.Create(item.FinalSource, newFileName,
                        newPicture.GetAttachmentKey(newFileName),enclosuresTag);
                PieceJointeViewModel newPjVM = new PieceJointeViewModel(newPicture, newPj);

                newPicture.AddPieceJointe(newPj);

                _pictures.Add(newPicture);

				_photosHistory.Add(new MinuteElementGalleryAction(this._initialElementVM.Element as MinuteElementNote, newPicture, GalleryPossibleAction.Added));

                Clone.Pictures.Add(newPicture.Id);

				Pictures.Add(newPjVM);
            }
        }

		/// <summary>
		/// Builds the title, loads the minute infos that new pictures need for their report number,
		/// and loads the clone's pictures into the working lists. IsLoading stays true until every
		/// step has finished.
		/// </summary>
		protected virtual async Task LoadVMAsync()
        {
            IsLoading = true;
            // For example, with a subsection named Roof, the title becomes the noteEdition wording
            // followed by " (Roof)".
            PopupTitle = Wording.Minutes.noteEdition + " (" + (await _subSection.GetNameAsync()) + ")";
 
            SiteMinute minute = await _section.SiteMinuteId.GetAsync<SiteMinute>();
			_minuteInfos = await minute.SiteMinuteInfosId.GetAsync<SiteMinuteInfos>();
            List<BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture> pictures = (await Clone.Pictures.GetBulkAsync<BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture>()).ToList();

            // Pictures are cloned so that in-session edits never alter the instances returned by
            // the bulk load.
            _pictures = new List<BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture>(pictures).Select(p => p.Clone()).ToList();
			foreach (BatMobile.Site.CompteRendu.Models.Elements.MinuteElementPicture picture in _pictures)
			{
				// Only the first attachment of each picture is shown. A picture with no attachment
				// stays in _pictures but gets no gallery entry.
				PieceJointe pj = picture.GetPieceJointes().FirstOrDefault();
				if (pj != null)
				{
					Pictures.Add(new PieceJointeViewModel(picture, pj));
				}
			}

			IsLoading = false;
		}

		/// <summary>
		/// Call when the view goes away, so the collection no longer notifies this view model.
		/// </summary>
		public void Unload()
		{
			Pictures.CollectionChanged -= _picturesCollectionChangedHandler.Handler;
		}
		#endregion

		public override void SetResult(MinuteElementEditionType editionType)
		{
			_tcs.TrySetResult(editionType);
		}

		public async Task SetEditorFocus(bool value)
		{
			// bool.ToString gives "True" or "False"; lowering it yields the JavaScript literal,
			// for example setEditMode(true);. IsEditorFocused is updated only after the script
			// call completes.
			await EvaluateJavascript.Invoke($"setEditMode({value.ToString().ToLower()});");
			IsEditorFocused = value;
		}
	}
}
