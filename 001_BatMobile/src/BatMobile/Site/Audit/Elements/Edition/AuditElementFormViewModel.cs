/*
 * Drives the edit page for a single audit element. It wraps the element in an
 * AuditElementEditionViewModel, loads it, works out edit permission, and exposes commands to
 * delete the element, cancel, or step to the previous or next element held by a
 * DocumentEditionSequenceManager. Stepping to another element first validates any pending changes,
 * then rebuilds the description view model and re-raises the notifications that depend on it.
 * Leaving the page either validates or cancels, depending on IsSavable. The back navigation
 * receives the recorded action history, a static list shared by every instance and cleared after
 * each GoBack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Modules;
using BatMobile.Services;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Navigation;
using BatMobile.SkeletonImpl.Users;
using SolbeRia.XForms.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Audit.Elements.Edition
{
    using Wording = BatMobile.Wording.Skeleton;
	public class AuditElementFormViewModel : PageSkeletonViewModelBase
	{
		#region Constructors

		/// <summary>
		/// _accessService is assigned before InitNewElementForm because that method passes it into
		/// the new AuditElementEditionViewModel. With no sequence manager supplied, one built over
		/// an empty list is used instead.
		/// </summary>
		public AuditElementFormViewModel(AuditElementBase element, AuditAccessService accessService, DocumentEditionSequenceManager sequenceManager = null, FormAction formAction = FormAction.Edition)
            : base(true)
        {
			_accessService = accessService;
			_formAction = formAction;
			InitNewElementForm (element);
			ElementsSequenceManager = sequenceManager ?? new DocumentEditionSequenceManager(new List<DocumentBase>());
			CancelCommand = new MutexAsyncCommand(CancelFormPageAsync);
			// Deleting needs edit rights and an element that already exists; the IsEditable setter
			// re-evaluates this predicate once permissions are known.
			DeleteCommand = new MutexAsyncCommand (DeleteAsync, () => IsEditable && _formAction != FormAction.Creation);
			EditPreviousElementCommand = new MutexAsyncCommand (EditPreviousElementAsync, () => ElementsSequenceManager.HasPreviousDocument(OriginalModel));
			EditNextElementCommand = new MutexAsyncCommand (EditNextElementAsync, () => ElementsSequenceManager.HasNextDocument(OriginalModel));
		}
		#endregion

		#region Properties

		public AuditElementBase OriginalModel { get; set; }
		public event EventHandler EditedAuditElementChanged;

		public AuditElementEditionViewModel DescriptionVM { get; protected set; }

		public DocumentEditionSequenceManager ElementsSequenceManager { get; }

		public override string NavigationId => OriginalModel.Id;

		public override string Title => $"{Wording.numberUppercase}{DescriptionVM.NumberPresentation}";

		public bool CanCurrentlyEdit => IsEditable && !IsLoading;

        private bool _isEditable;
		public bool IsEditable
		{
			get => _isEditable;
			// CanCurrentlyEdit and the command predicates are derived from this flag, so each of
			// them is re-raised here as well.
			set
			{
				_isEditable = value;
				OnPropertyChanged(nameof(IsEditable));
				OnPropertyChanged(nameof(CanCurrentlyEdit));
				DeleteCommand?.ChangeCanExecute();
				DescriptionVM?.ModifyAuditFormTemplateCommand?.ChangeCanExecute();
			}
		}

		private bool _hasChanged;

		public bool HasChanged
		{
			get
			{
				return _hasChanged;
			}
			set
			{
				// IsSavable depends on HasChanged, so it is notified alongside it.
				_hasChanged = value;
				OnPropertyChanged(nameof(HasChanged));
				OnPropertyChanged(nameof(IsSavable));
			}
		}

		public override bool IsLoading
		{
			// Annotation counts as loading, which is why the IsAnnotating setter also raises
			// IsLoading.
			get => base.IsLoading || IsAnnotating;
			set => base.IsLoading = value;
		}

		private bool _isAnnotating;

		public bool IsAnnotating
		{
			get => _isAnnotating;
			set
			{
				_isAnnotating = value;
				OnPropertyChanged(nameof(IsAnnotating));
				OnPropertyChanged(nameof(IsLoading));
			}
		}

		/// <summary>
		/// A new element is always savable even when untouched, so leaving a creation form
		/// validates it rather than cancelling it.
		/// </summary>
		public bool IsSavable => _formAction == FormAction.Creation || HasChanged;

		public MutexAsyncCommand CancelCommand { get; protected set; }

		public MutexAsyncCommand DeleteCommand { get; protected set; }

		public MutexAsyncCommand EditNextElementCommand { get; set; }

		public MutexAsyncCommand EditPreviousElementCommand { get; set; }

		protected readonly FormAction _formAction;

		protected AuditAccessService _accessService;
		#endregion

		#region Elements navigation

		/// <summary>
		/// Replaces both the model and its description view model; callers must call
		/// UnsubscribeEvent on the previous DescriptionVM first, as LaunchEditionForElementAsync
		/// does.
		/// </summary>
		protected void InitNewElementForm(AuditElementBase element)
		{
			OriginalModel = element;
			DescriptionVM = new AuditElementEditionViewModel(element, this, _accessService);
		}

		private async Task EditNextElementAsync()
		{
			var document = ElementsSequenceManager.GetNextDocument(DescriptionVM.Model);
			await LaunchEditionForElementAsync(document as AuditElementBase);
		}

		private async Task EditPreviousElementAsync()
		{
			var document = ElementsSequenceManager.GetPreviousDocument(DescriptionVM.Model);
			await LaunchEditionForElementAsync(document as AuditElementBase);
		}

		/// <summary>
		/// If validation of a changed form fails, the page stays on the current element and nothing
		/// is replaced.
		/// </summary>
		private async Task LaunchEditionForElementAsync(AuditElementBase element)
		{
			IsLoading = true;

			// Short-circuit evaluation means an unchanged form skips validation entirely.
			bool success = !HasChanged || await ValidateCurrentFormAsync();

			if (success)
			{
				UnsubscribeEvent();

				InitNewElementForm(element);
				await InitAsync();
                EditedAuditElementChanged?.Invoke(this, null);
                OnPropertyChanged(nameof(DescriptionVM));
				OnPropertyChanged(nameof(Title));
				OnPropertyChanged(nameof(Subtitle));
				// HasChanged is recomputed against the new OriginalModel so the save state does
				// not carry over from the previous element.
				await RefreshHasChangedStateAsync();

                // These predicates read OriginalModel, which has just changed, so the UI has to
                // re-query them.
                DeleteCommand?.ChangeCanExecute();
                EditPreviousElementCommand?.ChangeCanExecute();
                EditNextElementCommand?.ChangeCanExecute();
			}
			IsLoading = false;
		}
		#endregion

		#region Actions

		protected Task<bool> GetHasChangedStateAsync()
		{
			return DescriptionVM.HasChanged(OriginalModel);
		}

		protected async Task DeleteAsync()
		{
			IsLoading = true;
			// The element number is formatted into the confirmation message, and nothing is
			// removed unless the user accepts.
			bool result = await Messager.MessageAsync(Wording.removeReserveTitle, string.Format(Wording.removeFormMsg, DescriptionVM.Model.Number), Wording.ok, Wording.cancel);

			if (result)
			{
				SegmentAnalyticsService.TrackAction(TrackingAction.DeleteAuditItem);
				await RemoveElementAsync();
				await GoBack(DocumentAction.Deleted);
			}

			IsLoading = false;
		}

		protected async Task RemoveElementAsync()
		{
			// Deletes first, then calls SaveForRemove on the same model.
			await OriginalModel.DeleteAsync();
			await OriginalModel.SaveForRemove();
		}

		protected async Task<bool> CanValidateFormAsync()
		{
			return await DescriptionVM.CanValidateFormAsync();
		}

		/// <summary>
		/// Validates the current form.
		/// </summary>
		/// <returns><c>true</c>, if we can save and continue, <c>false</c>otherwise.</returns>
		protected virtual async Task<bool> ValidateCurrentFormAsync()
		{
			// The action starts as Modified. In creation mode Added is OR-ed in, so the history
			// item carries both flags. The analytics event fires whether or not validation then
			// succeeds.
			var elementAction = DocumentAction.Modified;
			SegmentAnalyticsService.TrackAction(TrackingAction.UpdateAuditItem);
			if (await CanValidateFormAsync())
			{
				await DescriptionVM.ValidateFormAsync();
				elementAction |= _formAction == FormAction.Creation ? DocumentAction.Added : 0;
				// Recorded in the shared history, which GoBack hands to the previous page.
				ActionsLocalHistory.Add(GetCurrentElementActionItem(elementAction));

				if (_formAction == FormAction.Creation)
				{
					await AuditFastCreationHelper.SaveLastCreatedElementValuesAsync(OriginalModel);
				}

				return true;
			}
			return false;
		}

		protected async Task<bool> CanCancelFormAsync()
		{
			// Creation always asks for confirmation. Editing asks only when there are changes, and
			// otherwise cancels without a prompt.
			bool result = true;
			if (_formAction == FormAction.Creation)
			{
				result = await Messager.MessageAsync(Wording.cancelNavFormCancelCreationTitle, Wording.cancelNavFormCancelCreation, Wording.yes, Wording.no);
			}
			else if (await GetHasChangedStateAsync())
			{
				result = await Messager.MessageAsync(Wording.cancelNavFormCancelModifTitle, Wording.cancelNavFormCancelModif, Wording.yes, Wording.no);
			}
			return result;
		}

		protected virtual async Task<bool> CancelFormPageAsync()
		{
			IsLoading = true;
			bool hasNavigated = false;

			if (await CanCancelFormAsync())
			{
				if (_formAction == FormAction.Creation)
				{
					// Cancelling a creation gives back the number reserved for the element and
					// deletes its local copy.
					await _accessService.DecrementCurrentNumberAsync();
					await OriginalModel.DeleteLocalAsync();
				}
				await DescriptionVM.CancelFormAsync();
				await GoBack(DocumentAction.Cancelled);
				hasNavigated = true;
			}
			IsLoading = false;
			return hasNavigated;
		}

		public async Task RefreshHasChangedStateAsync()
		{
			HasChanged = await GetHasChangedStateAsync();
		}

		public async Task<bool> ValidateFormPageAsync()
		{
			IsLoading = true;
			bool success = await ValidateCurrentFormAsync();
			if (success)
			{
				await GoBack();
			}
			IsLoading = false;
			return success;
		}

		protected virtual DocumentActionItem<AuditElementBase> GetCurrentElementActionItem(DocumentAction action)
        => new DocumentActionItem<AuditElementBase>(OriginalModel, OriginalModel.IdPlan, action);

        /// <summary>
        /// When an action is given, it is appended to a new list, so the shared history only gains
        /// it in the navigation parameter. For example, one stored Modified item plus Deleted sends
        /// two items. The shared list is cleared only after navigation completes.
        /// </summary>
        protected async Task GoBack(DocumentAction action = DocumentAction.None)
		{
			UnsubscribeEvent();

			var actions = ActionsLocalHistory;

			if (action != DocumentAction.None)
			{
				var currentAction = GetCurrentElementActionItem(action);
				actions = actions.Append(currentAction).ToList();
			}

			await AppViewModel.Instance.NavigateBackAsync(new DocumentActionParameter<AuditElementBase>(actions));
			ActionsLocalHistory.Clear();
		}

		/// <summary>
		/// Returns true only when the page actually navigated away.
		/// </summary>
		public override async Task<bool> NavigateBackAsync()
		{
			if (IsSavable)
            {
                return await ValidateFormPageAsync();
            }
            else
            {
                return await CancelFormPageAsync();
            }
        }

        /// <summary>
        /// The hardware back button always takes the cancel path, even when the form holds changes.
        /// </summary>
        public override async Task NavigateBackPhysicallyAsync()
        {
            await CancelFormPageAsync();
        }

        protected async Task LoadDescriptionAsync()
		{
			IsLoading = true;
			await DescriptionVM.LoadVMAsync();
			IsLoading = false;
		}

		/// <summary>
		/// Unsubscribes the events handles.
		/// </summary>
		protected virtual void UnsubscribeEvent()
		{
			DescriptionVM.Unload();
        }
		#endregion

		#region InitVM

		protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
		{
			// The description must load first because the permission check reads the root of
			// DescriptionVM.Model.
			await LoadDescriptionAsync();
			IsEditable = await PermissionsController.CanEditModuleAsync(await DescriptionVM.Model.GetRootAsync(), ApplicationModule.Audit);
		}
		#endregion

		#region Session.ActionsHistory

		/// <summary>
		/// Static, so items accumulate across every form instance until a GoBack clears them.
		/// </summary>
		protected static List<DocumentActionItem<AuditElementBase>> ActionsLocalHistory = new List<DocumentActionItem<AuditElementBase>>();
		#endregion
	}
}
