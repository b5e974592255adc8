/*
 * Drives the quick-creation wizard for a reserve and manages its photo attachments. The wizard has
 * up to three steps, lot then entreprise then intitulé, and only the steps whose fields the
 * current form template enables are shown. LoadVMAsync loads the base view model first. It then
 * reads the enabled fields through GetWizardFieldsAsync, builds ListELRVM from the root site's
 * assignation rights and suggestions, and fetches the parent plan. SelectorItemTapped advances the
 * wizard by setting WizardIndexToMoveTo. The photo commands keep Model, Photos and PhotosHistory
 * in step with each other.
 */
using BatMobile.Modules;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.SDK.Serialization;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Site.Assignation;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.ViewModels;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.Forms.Core;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Forms;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.Suggestions;
using MoreLinq;
using MoreLinq.Extensions;
using Newtonsoft.Json;
using PCLStorage;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using BatMobile.Referentiel;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.Edition
{
	public class ReserveQuickEditionViewModel : ReserveViewModelBase
	{
		#region NewForms

		private bool _isTakingPhoto = false;
		protected PieceJointeViewModel _currentItemGallery;
		private ListEntreprisesLotsReserveViewModel _listELRVM;
		private int _currentWizardIndex;
		/// <summary>
		/// Stays null until CenteredPosition is assigned. While it is null,
		/// GetCurrentCenteredPointAsync asks an OPR reserve for its stored position instead of
		/// returning Point.Zero.
		/// </summary>
		private Point? _centeredPosition;
		/// <summary>
		/// Stays null until GetWizardFieldsAsync runs. Until then every Is...Enabled property reads
		/// false, because the null-conditional Find yields null.
		/// </summary>
		private List<IField> _enabledFields;
		/// <summary>
		/// Set in LoadVMAsync only when a root is found and the parent project is a PlanModel.
		/// Otherwise it stays null and GetPlanCropInfos returns (null, Point.Zero).
		/// </summary>
		protected PlanModel _plan;

		public Command SelectorItemTappedCommand { get; set; }

		public SolbeRia.XForms.SDK.Utils.MutexAsyncCommand<object> OpenFullScreenCommand { get; protected set; }

		public MutexAsyncCommand<IGalleryPhoto> DeletePhotoCommand { get; set; }

		public MutexAsyncCommand<UpdateEnclosuresInfos> AddPhotoCommand { get; set; }

		public MutexAsyncCommand<UpdateEnclosuresInfos> AnnotatePhotoCommand { get; set; }

		public PieceJointeViewModel CurrentItemGallery
		{
			get { return _currentItemGallery; }
			set
			{
				_currentItemGallery = value;
				OnPropertyChanged(nameof(CurrentItemGallery));
			}
		}

		public bool IsTakingPhoto
		{
			get => _isTakingPhoto;
			set
			{
				_isTakingPhoto = value;
				OnPropertyChanged(nameof(IsTakingPhoto));
			}
		}

		/// <summary>
		/// Each photo change appends entries in order. An annotation appends two: Modified for the
		/// old file name, then Added for the new one.
		/// </summary>
		protected List<GalleryAction> PhotosHistory = new List<GalleryAction>();

		public Point CenteredPosition
		{
			get => _centeredPosition ?? Point.Zero;
			set => _centeredPosition = value;
		}

		/// <summary>
		/// Hands GetPlanCropInfos out as a delegate, so the caller can fetch the plan image path
		/// and centre point when it needs them.
		/// </summary>
		public Func<Task<(string Filepath, Point Center)>> GetPlanCropInfosAction
		{
			get => GetPlanCropInfos;
		}

		public bool IsLotEnabled
		{
			get => _enabledFields?.Find(@field => @field.Id.Equals("LotFieldId")) != null;
		}

		public bool IsEntrepriseEnabled
		{
			get => _enabledFields?.Find(@field => @field.Id.Equals("EntrepriseFieldId")) != null;
		}

		public bool IsIntituleEnabled
		{
			get => _enabledFields?.Find(@field => @field.Id.Equals("IntituleFieldId")) != null;
		}

		/// <summary>
		/// The first step is the first enabled field in the fixed order. For example, with lot
		/// disabled and entreprise and intitulé enabled, only IsEntrepriseFirstStep is true.
		/// </summary>
		public bool IsLotFirstStep => IsLotEnabled;

		public bool IsEntrepriseFirstStep => !IsLotEnabled && IsEntrepriseEnabled;

		public bool IsIntituleFirstStep => !IsLotEnabled && !IsEntrepriseEnabled && IsIntituleEnabled;

		public ListEntreprisesLotsReserveViewModel ListELRVM
		{
			get => _listELRVM;
			set
			{
				_listELRVM = value;
				OnPropertyChanged(nameof(ListELRVM));
			}
		}

		public int CurrentWizardIndex
		{
			get => _currentWizardIndex;
			set
			{
				_currentWizardIndex = value;
				OnPropertyChanged(nameof(CurrentWizardIndex));
				OnPropertyChanged(nameof(LotTitle));
				OnPropertyChanged(nameof(EntrepriseTitle));
			}
		}

		/// <summary>
		/// -1 means no move has been requested. SelectorItemTapped writes the target index here.
		/// </summary>
		int _wizardIndexToMoveTo = -1;
		public int WizardIndexToMoveTo
		{
			get => _wizardIndexToMoveTo;
			set
			{
				_wizardIndexToMoveTo = value;
				OnPropertyChanged(nameof(WizardIndexToMoveTo));
			}
		}

		private bool _intituleExpanded = true;
		public bool IntituleExpanded
		{
			get => _intituleExpanded;
			set
			{
				_intituleExpanded = value;
				OnPropertyChanged(nameof(IntituleExpanded));
			}
		}

		public string LotTitle
		{
			// On the lot step this asks for a choice. On later steps it shows the chosen lot after
			// the label and colon, and a null lot leaves just the label and colon.
			get => IsCurrentStepLot ? Wording.Business.LotChoice : Wording.Business.lotTitle + Wording.Skeleton.colon + ListELRVM?.CurrentLot?.LabelToDisplay;
		}

		public string EntrepriseTitle
		{
			get => IsCurrentStepEntreprise ? Wording.Business.EntrepriseChoice : Wording.Business.entrepriseTitle + Wording.Skeleton.colon + ListELRVM?.CurrentEntreprise?.NomToDisplay;
		}

		public string QuickTitle
		{
			// QuickTitleLot, QuickTitleEntreprise and QuickTitleIntitule show this text only above
			// the first wizard step and an empty string elsewhere.
			get => string.Format(Wording.Skeleton.quickCreationTitle, Title.ToLower());
		}

		public string QuickTitleLot
		{
			get => IsLotFirstStep ? QuickTitle : string.Empty;
		}

		public string QuickTitleEntreprise
		{
			get => IsEntrepriseFirstStep ? QuickTitle : string.Empty;
		}

		public string QuickTitleIntitule
		{
			get => IsIntituleFirstStep ? QuickTitle : string.Empty;
		}

		public bool IsCurrentStepLot => IsLotFirstStep && CurrentWizardIndex == 0;

		/// <summary>
		/// Entreprise is the current step at index 0 when it comes first. Otherwise it is current
		/// at index 1, right after the lot step.
		/// </summary>
		public bool IsCurrentStepEntreprise => (IsEntrepriseFirstStep && CurrentWizardIndex == 0) || (!IsEntrepriseFirstStep && CurrentWizardIndex == 1);
		#endregion

		public ReserveQuickEditionViewModel(ReserveModelBase model, ModuleContext moduleContext) : base(model, moduleContext)
		{
			SelectorItemTappedCommand = new Command(SelectorItemTapped);
			OpenFullScreenCommand = new SolbeRia.XForms.SDK.Utils.MutexAsyncCommand<object>(png);
			DeletePhotoCommand = new MutexAsyncCommand<IGalleryPhoto>(DeleteEnclosure);
			AddPhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(AddEnclosure);
			AnnotatePhotoCommand = new MutexAsyncCommand<UpdateEnclosuresInfos>(AnnotateEnclosure);
		}

		#region Methods

		private async Task<Point> GetCurrentCenteredPointAsync()
		{
			// An explicitly set centre takes priority. Without one, an OPR reserve supplies its
			// own position, and any other model gets Point.Zero.
			if (!_centeredPosition.HasValue && Model is ReserveOprModel reserve)
			{
				return await reserve.GetPositionAsync();
			}
			return CenteredPosition;
		}

		protected virtual async Task DeleteEnclosure(IGalleryPhoto item)
		{
			// Nothing is removed unless the user confirms. The history entry is written before the
			// attachment is removed from the model and the gallery.
			var result = await Messager.MessageAsync(Wording.Skeleton.imageCancelTitle, Wording.Skeleton.imageCancelMsg, Wording.Skeleton.ok, Wording.Skeleton.cancel);
			if (result && item is PieceJointeViewModel itemPJ)
			{
				PhotosHistory.Add(new GalleryAction(itemPJ.PJ.FileName, GalleryPossibleAction.Deleted));
				Model.RemovePieceJointe(itemPJ.PJ);
				Photos.Remove(item);
			}
		}

		protected async Task AddEnclosure(UpdateEnclosuresInfos item)
		{
			// The using block disposes item after the attachment is created, including when
			// creation throws.
			using (item)
			{
				// Each new photo gets a fresh GUID-based .jpg name, and its attachment key is
				// derived from the model using that name.
				var newFileName = Guid.NewGuid() + ".jpg";
				var newPj = await PieceJointe.Create(item.FinalSource, newFileName, Model.GetAttachmentKey(newFileName));
				var newPjVM = new PieceJointeViewModel(Model, newPj);
				PhotosHistory.Add(new GalleryAction(newPjVM.PJ.FileName, GalleryPossibleAction.Added));
				Model.AddPieceJointe(newPj);
				Photos.Add(newPjVM);
			}
		}

		protected virtual async Task AnnotateEnclosure(UpdateEnclosuresInfos item)
		{
			using (item)
			{
				var pjvm = item.Pjvm;
				// Only PieceJointeViewModel items are annotated. Any other item is skipped but
				// still disposed.
				if (pjvm is PieceJointeViewModel itemPJ)
				{
					var newFileName = Guid.NewGuid() + ".jpg";
					var newPj = await PieceJointe.Create(item.FinalSource, newFileName, Model.GetAttachmentKey(newFileName));
					var newPjVM = new PieceJointeViewModel(Model, newPj);
					PhotosHistory.Add(new GalleryAction(itemPJ.PJ.FileName, GalleryPossibleAction.Modified));
					PhotosHistory.Add(new GalleryAction(newPjVM.PJ.FileName, GalleryPossibleAction.Added));
					// The annotated image becomes a new attachment that replaces the old one in
					// the model. In Photos the old view model is swapped at the same index, so
					// gallery order is kept.
					Model.ReplacePieceJointe(itemPJ.PJ, newPj);
					var oldItem = Photos.FirstOrDefault(p => (p as PieceJointeViewModel).PJ == itemPJ.PJ);
					var index = Photos.IndexOf(oldItem);
					Photos[index] = newPjVM;
					// Both filtered views are refreshed so they reflect the replaced item.
					NonSTPhotos.Refresh();
					STPhotos.Refresh();
					// Moves the gallery selection to the new item, so the annotated photo stays on
					// screen.
					CurrentItemGallery = newPjVM;
				}
			}
		}

		protected virtual async Task<(string Filepath, Point Center)> GetPlanCropInfos()
		{
			if (_plan != null)
			{
				// Fetches the plan photo in its original format and shows messages on error. If
				// the resource is unavailable, execution falls through to (null, Point.Zero).
				BringResourceResult result = await ResourceBringerService.Instance.BringResourceFileAsync(_plan.GetAttachmentKey(_plan.Photo.FileName),
					_plan.GetAttachmentWebServiceRelativeURI(_plan.Photo.FileName), ResourceOutputFormat.ORIGINAL, BringResourceErrorHandling.ShowsMessages);
				if (result.ResourceAvailable)
				{
					return (result.ResourcePath, await GetCurrentCenteredPointAsync());
				}
			}
			return (null, Point.Zero);
		}

		private void SelectorItemTapped(object obj)
		{
			// From the lot step, the wizard jumps straight to intitulé (index 2) when entreprise
			// and intitulé are both enabled and there is nothing to choose. That means the
			// entreprise already differs from the default or fewer than two entreprises exist. For
			// example, a single entreprise leads to index 2.
			if (IsCurrentStepLot && IsEntrepriseEnabled && IsIntituleEnabled && (ListELRVM.CurrentEntreprise != ListELRVM.GetDefaultEntreprise() || ListELRVM.ListeEntreprises.Count < 2))
			{
				WizardIndexToMoveTo = 2;
			}
			else if ((IsCurrentStepLot && (IsEntrepriseEnabled || IsIntituleEnabled)) || (IsCurrentStepEntreprise && IsIntituleEnabled))
			{
				WizardIndexToMoveTo = CurrentWizardIndex + 1;
			}
			// The intitulé section stays expanded only while the model has no intitulé.
			IntituleExpanded = string.IsNullOrEmpty(Model.Intitule);
		}

		protected async override Task LoadVMAsync(INavigationParameter initData = null, CancellationToken ct = default)
		{
			await base.LoadVMAsync(initData, ct);
			// Loads the enabled fields before ListELRVM is built, so the step and title properties
			// are already notified.
			var fields = await GetWizardFieldsAsync();
			var site = await Model.GetRootAsync();
			if (site != null)
			{
				var lrvm = new ListEntreprisesLotsReserveViewModel(this, true);
				// Fills the list view model on a background task from the current user's
				// assignations and tasks and the site suggestions, then initialises its current
				// values. It is assigned to ListELRVM only afterwards, so bindings see a complete
				// list.
				await Task.Run(async () =>
				{
					await lrvm.InitSpecific(
						(await (await Model.GetRootAsync()).GetAssignationRightsAssignationsAsync(Session.CurrentUser)).Select(assign => new AssignationViewModel(assign)).ToList(),
						(await (await Model.GetRootAsync()).GetAssignationRightsTachesAsync(Session.CurrentUser)).Select(tache => new LotChantierViewModel(tache)).ToList(),
						await site.GetSuggestionsAsync());
					await lrvm.InitializeCurrentValues();
				}, ct);
				ListELRVM = lrvm;
				_plan = await Model.GetParentProjectAsync() as PlanModel;
			}
			// The collections are built only on the first load. NonSTPhotos holds untagged photos
			// and STPhotos holds ST photos, both filtered over the same Photos collection.
			if (Photos == null)
			{
				Photos = new ObservableCollectionExtended<IGalleryPhoto>(Model.GetPieceJointes().Select(pj => new PieceJointeViewModel(Model, pj)));
				NonSTPhotos = new CollectionViewSource<IGalleryPhoto>(Photos, p => (p as PieceJointeViewModel).PJ.IsUntagged());
				STPhotos = new CollectionViewSource<IGalleryPhoto>(Photos, p => (p as PieceJointeViewModel).PJ.IsSTPhoto());
				await NonSTPhotos.InitAsync();
				await STPhotos.InitAsync();
			}
		}

		public async Task<List<IField>> GetWizardFieldsAsync()
		{
			// Reads the form template once and keeps only the three wizard field ids. Every
			// dependent property is then notified, because all of them derive from this list.
			if (_enabledFields == null)
			{
				var ft = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();
				_enabledFields = ft.EnabledFields.Where(field => field.Id == "LotFieldId" || field.Id == "EntrepriseFieldId" || field.Id == "IntituleFieldId").ToList();
				OnPropertyChanged(nameof(IsLotEnabled));
				OnPropertyChanged(nameof(IsEntrepriseEnabled));
				OnPropertyChanged(nameof(IsIntituleEnabled));
				OnPropertyChanged(nameof(IsLotFirstStep));
				OnPropertyChanged(nameof(IsEntrepriseFirstStep));
				OnPropertyChanged(nameof(IsIntituleFirstStep));
				OnPropertyChanged(nameof(QuickTitleLot));
				OnPropertyChanged(nameof(QuickTitleIntitule));
				OnPropertyChanged(nameof(QuickTitleEntreprise));
				OnPropertyChanged(nameof(LotTitle));
				OnPropertyChanged(nameof(EntrepriseTitle));
			}
			return _enabledFields;
		}

		public async Task SaveSuggestionsAsync()
		{
			var currentTache = (Model as ReserveModelBase).Tache;
			var site = Model != null ? await Model.GetRootAsync() : null;

			if (site != null)
			{
				// Adds a reserve type suggestion for the current task only when Intitulé is
				// non-empty and not already among ListELRVM's reserve types. The suggestions are
				// saved whenever a site is found.
				if (!string.IsNullOrEmpty(Intitule) && currentTache != null && !ListELRVM.ListeReservesType.Select(x => x.Content).Contains(Intitule))
				{
					(await site.GetSuggestionsAsync()).AddReserveTypeSuggestion(currentTache.Id, Intitule);
				}
				await (await site.GetSuggestionsAsync()).Save();
			}
		}

		private async Task png(object param)
		{
			// Passes the parameter, the current gallery item and the full Photos collection to the
			// external viewer.
			await ApplicationServices.ExternalImageViewerService.OpenPieceJointeFullScreen(param, CurrentItemGallery, Photos);
		}

		#endregion
	}
}
