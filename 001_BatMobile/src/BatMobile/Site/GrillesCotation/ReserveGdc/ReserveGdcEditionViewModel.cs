using BatMobile.Referentiel;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.GrillesCotation.PointsControle;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.History;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.GrillesCotation.ReserveGdc
{
    /// <summary>
    /// Edition of a reserve linked to a control point (PointControleId) and a room
    /// (PieceChantierId) of an inspection grid.
    /// </summary>
    public class ReserveGdcEditionViewModel : ReserveEditionViewModel
    {
		private BienModel _bien;

		private PtcSelectorHelper _ptcSelector;

        public PositionnableItemModel ToCreatePoi { get; private set; }
        
        public string OldPieceId { get; protected set; }
        public string OldPTCId { get; protected set; }
        
        public new ReserveGdcModel ModelGDC
        {
            get => Model as ReserveGdcModel;
            set => Model = value;
        }

		/// <summary>
		/// Writes through to the model and raises the form-changed notification, so the form treats
		/// a relink as an edit.
		/// </summary>
		public string PointControleId
		{
		    get => ModelGDC.PointControleId;
			set
			{
				ModelGDC.PointControleId = value;
				OnPropertyChanged(nameof(PointControleId));
				OnFormValuesChanged();
			}
		}

	    public string PieceChantierId
	    {
		    get => ModelGDC.PieceChantierId;
		    set
		    {
				ModelGDC.PieceChantierId = value;
				OnPropertyChanged(nameof(PieceChantierId));
				OnFormValuesChanged();
			}
	    }

		public PtcSelectorHelper PtcSelector
		{
			get => _ptcSelector;
			set
			{
				_ptcSelector = value;
				OnPropertyChanged(nameof(PtcSelector));
			}
		}
		
		/// <summary>
		/// Linked shows "room - point"; unlinked and editable shows a prompt; otherwise empty.
		/// </summary>
		public string PointControlePresentation =>
			HasPointControle
				?PtcSelector?.SelectedPiece?.Title + " - " + PtcSelector?.SelectedPointControle?.Title
			    : CanEdit ? Wording.Business.emptyPtcMessage : string.Empty;

	    /// <summary>
	    /// Both commands' CanExecute depend on CanEdit, so they are re-evaluated whenever
	    /// editability changes.
	    /// </summary>
	    public override bool IsEditable
	    {
		    get => base.IsEditable;
		    set
		    {
			    base.IsEditable = value;
			    OnPropertyChanged(nameof(HasEditablePointControle));
			    UpdatePointControleCommand?.ChangeCanExecute();
			    OpenWizardPTCCommand?.ChangeCanExecute();
		    }
	    }

	    public bool HasPointControle => ModelGDC.HasPointControle();
	    public bool HasEditablePointControle => HasPointControle && CanEdit;

	    public Command UpdatePointControleCommand { get; set; }
	    public Command OpenWizardPTCCommand { get; set; }

	    public ReserveGdcEditionViewModel(ReserveGdcModel model, IReserveAccessService accessService, bool isNew = false) : base(model, accessService, isNew)
	    {
		    PtcSelector = new PtcSelectorHelper();

		    UpdatePointControleCommand = new Command(async () => await UpdatePointControle(), () => CanEdit);
		    OpenWizardPTCCommand = new Command(async () => await OpenWizardPTC(), () => CanEdit);
	    }

	    private async Task OpenWizardPTC()
	    {
		    await PtcSelector.StartAsync();

		    if (PtcSelector.SelectedPointControle?.Reference != null)
		    {
			    // Choosing the point already set leaves the fields and OldPieceId/OldPTCId
			    // untouched.
			    if (PointControleId != PtcSelector.SelectedPointControle.Reference.PointControleId ||
				    PieceChantierId != PtcSelector.SelectedPointControle.Reference.PieceChantierId)
			    {
				    // Old ids come from OriginalModel, the last saved state, so after several
				    // changes they still name the saved link.
				    if (OriginalModel is ReserveGdcModel gdcModel)
				    {
					    OldPieceId = gdcModel.PieceChantierId;
					    OldPTCId = gdcModel.PointControleId;
				    }
				    
				    PointControleId = PtcSelector.SelectedPointControle.Reference.PointControleId;
				    PieceChantierId = PtcSelector.SelectedPointControle.Reference.PieceChantierId;
			    }
		    }

		    // Reloaded even when the wizard picked nothing, so the selector reflects the model as
		    // it now stands.
		    await PtcSelector.LoadAsync(ModelGDC, _bien);

		    OnPropertyChanged(nameof(HasPointControle));
		    OnPropertyChanged(nameof(HasEditablePointControle));
		    OnPropertyChanged(nameof(PointControlePresentation));
	    }

        private async Task UpdatePointControle()
        {
            // Acts as a toggle: a linked reserve is detached, an unlinked one opens the wizard.
            if (HasPointControle)
            {
                if (OriginalModel is ReserveGdcModel gdcModel)
                {
                    OldPieceId = gdcModel.PieceChantierId;
                    OldPTCId = gdcModel.PointControleId;
                }
                
                PointControleId = null;
                PieceChantierId = null;
	            await PtcSelector.LoadAsync(ModelGDC, _bien);

                OnPropertyChanged(nameof(HasPointControle));
                OnPropertyChanged(nameof(HasEditablePointControle));
                OnPropertyChanged(nameof(PointControlePresentation));
	        }
			else
			{
				await OpenWizardPTC();
			}
        }

	    protected override async Task LoadVMAsync(
		    INavigationParameter initData,
		    CancellationToken ct = default
	    )
	    {
			await base.LoadVMAsync(initData, ct);

			// Null when the parent is not a BienModel. ValidateAsync saves _bien for a new
			// reserve, so that path needs a BienModel parent.
			_bien = await ModelGDC.GetParentProjectAsync() as BienModel;
			await PtcSelector.LoadAsync(ModelGDC, _bien);

			OnPropertyChanged(nameof(HasPointControle));
			OnPropertyChanged(nameof(HasEditablePointControle));
			OnPropertyChanged(nameof(PointControlePresentation));
	    }

        /// <summary>
        /// Chooses a plan only when none is set and the parent is a BienModel. It opens FromPlanId
        /// if given; otherwise the plan of the reserve's only item, or asks among its items' plans;
        /// and finally asks among all the bien's plans.
        /// </summary>
        protected override async Task<(string, Point)> GetPlanCropInfos()
        {
            BienModel bien = default;
            
            if (Plan == null && (bien = await Model.GetParentProjectAsync() as BienModel) != null)
            {
                // We can start directly with the plan, no need to check GDC
                if (!string.IsNullOrEmpty(FromPlanId))
                {
                    var plans = await bien.GetPlansAsync();
                    Plan = plans.FirstOrDefault(p => string.Equals(FromPlanId, p.Id));

                    if (Plan != null)
                    {
                        var poi = await bien.GetPositionableItemFromPlanReserveAsync(Model as ReserveGdcModel, Plan);

                        CenteredPosition = await poi.GetPositionAsync();
                    }
                }
				// Do we have to open a specific plan for this new reserve
				else
				{
					var pois = await bien.GetAllPositionableItemsFromReserveAsync(Model as ReserveGdcModel);
					PositionnableItemModel poi = null;
					if (pois.Any())
					{
						if (pois.Count() == 1)
						{
							poi = pois.First();
							Plan = await LazySerialization.GetAsync<PlanModel>(poi.IdPlan);
							
						}
						else
						{
							var selectorVM = new Reserve.GDC.PlanSelectorViewModel(pois.Select(p => p.IdPlan).ToList(), null);
							await selectorVM.InitAsync();
							Plan = await selectorVM.ChoosePlanAsync();

							if (Plan != null)
							{
								poi = pois.First(p => p.IdPlan == Plan.Id);
							}
							else
							{
								// Cancelling the choice among the reserve's plans ends here,
								// without offering the all-plans selector.
								return (null, Point.Zero);
							}
						}

						if (poi != null)
						{
							CenteredPosition = await poi.GetPositionAsync();
						}
					}
				}
				
                // The plan to redirect is not found
                if (Plan == null)
                {
                    var globalSelectorVM = new Reserve.GDC.PlanSelectorViewModel((await bien.GetPlansAsync()).Select(p => p.Id).ToList(), null);
                    await globalSelectorVM.InitAsync();
                    Plan = await globalSelectorVM.ChoosePlanAsync();
                }
            }

            var res = await base.GetPlanCropInfos();
            // Cleared after the base call, so the next call runs the selection again.
            Plan = null;
            return res;
        }

	    protected override void OnLoaded()
	    {
			base.OnLoaded();
			
			OnPropertyChanged(nameof(CanEdit));
			OnPropertyChanged(nameof(HasEditablePointControle));
			OnPropertyChanged(nameof(PointControlePresentation));

			UpdatePointControleCommand?.ChangeCanExecute();
			OpenWizardPTCCommand?.ChangeCanExecute();
	    }

        public override async Task<bool> ValidateAsync()
        {
            var reserveFormTemplate = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();
            // Warns only when the deadline field is enabled, holds a date, differs from the saved
            // one and lies before today. Declining aborts the save.
            if (reserveFormTemplate.EnabledFields.Any(f => string.Equals(f.Id, "DateButoirFieldId")) && DateButoirIsDate && OriginalModel.DateButoir.Date != DateButoir.Date && DateButoir.Date.CompareTo(DateTools.LocalTodayAtMidnightUtc()) < 0)
            {
                var result = await Messager.MessageAsync(Wording.Skeleton.dateErrorTitle, Wording.Skeleton.dateErrorMsg, Wording.Skeleton.ok, Wording.Skeleton.cancel);
                if(!result)
                {
                    IsLoading = false;
                    return false;
                }
            }
            // Both change flags must be computed before OriginalModel.Clone(Model); afterwards the
            // two models compare equal.
            var hasStateChanged = !(OriginalModel.State == Model.State);
            
            var hasPreviousReserveChanged = OriginalModel.PreviousReserveId != Model.PreviousReserveId;
            OriginalModel.Clone(Model);

            if (IsNewReserve)
            { 
                OriginalModel.AddFirstHistoElements();
            }
            else if (hasStateChanged || hasPreviousReserveChanged)
            {
                // Only a terminated state records the previous reserve id in its history entry.
                if (OriginalModel.State == (int)ReserveState.Terminated)
                {
                    OriginalModel.StateHistory.Add(new StateHistoryElement(Skeleton.ApplicationServices.Session.CurrentUser.UserKey, DateTime.UtcNow, OriginalModel.State, OriginalModel.PreviousReserveId));
                }
                else
                {
                    OriginalModel.StateHistory.Add(new StateHistoryElement(Skeleton.ApplicationServices.Session.CurrentUser.UserKey, DateTime.UtcNow, OriginalModel.State, null));
                }
            }
            
            foreach (var action in PhotosHistory)
            {
                // Cached files for deleted or replaced photos are evicted so the old image is not
                // served again.
                if (action.Action == SDK.Controls.PhotoGallery.GalleryPossibleAction.Deleted || action.Action == SDK.Controls.PhotoGallery.GalleryPossibleAction.Modified)
                {
                    await Services.ResourceBringerService.Instance.DeleteFileFromCacheAsync(Model.GetAttachmentKey(action.FileName), SolbeRia.PCL.ResourceBringer.ResourceFormat.FromInternet);
                }
            }

            // The new placed item and the modified bien are saved before the reserve itself.
            if (IsNewReserve)
            {
                if (ToCreatePoi != null)
                {
                    await ToCreatePoi.Save();
                }

                // Save the bien in base that have been modified if it's a new reserve
                await _bien.Save();
            }

            await OriginalModel.Save();
            await SaveSuggestionsAsync();
            
            Reserve.GDC.GdcFastCreationHelper.SaveReserveForFastCreation(OriginalModel);
            return true;
        }

        public override async Task CancelAsync()
        {
            await base.CancelAsync();
            
            // An abandoned new reserve also removes the item created locally for it.
            if (IsNewReserve && ToCreatePoi != null)
            {
                await ToCreatePoi.DeleteLocalAsync();
            }
        }

        public void InitCreationFields(PositionnableItemModel poi)
        {
            ToCreatePoi = poi;
        }
    }
}
