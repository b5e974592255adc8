/*
 * Drives the audit composition page. It shows the form templates of the current site and module as
 * a tree of groups and forms, and lets a permitted user change which templates make up the
 * composition through a popup. InitAsync rebuilds the tree through AuditCompositionServices on
 * load and after each non-null popup result. _formTemplateItems keeps a flat list of the forms
 * shown, so the popup can be seeded with their ids.
 */
using BatMobile.FormTemplates.Audit;
using BatMobile.Modules;
using BatMobile.Site.Audit.FormTemplates.Selection;
using BatMobile.SkeletonImpl.Users;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.FormTemplates.Composition
{
    using Wording = BatMobile.Wording.Skeleton;
	using Skeleton.Framework;
	using Skeleton.Navigation;
	using Xamarin.Forms;

	public class AuditFormTemplateCompositionViewModel : PageSkeletonViewModelBase
	{
		protected AuditAccessService _auditAccessService;
		protected List<AuditFormTemplateFormItemViewModel> _formTemplateItems;

		public override string NavigationId => "audit_composition";
		/// <summary>
		/// The getter always builds the text from the module name; the setter only writes to the
		/// base property.
		/// </summary>
		public override string Subtitle
		{
			get => string.Format(
				Wording.moduleAndName,
				_auditAccessService.Module.GetName()
			);
			set => base.Subtitle = value;
		}

		public ObservableCollectionExtended<AuditFormTemplateItemViewModelBase> RootItems { get; set; }

		public MutexAsyncCommand ModifyCompositionCommand { get; set; }
		public Command ExpandAllCommand { get; set; }
		public Command CollapseAllCommand { get; set; }

		/// <summary>
		/// Starts true and is replaced by the permission check in LoadVMAsync.
		/// ModifyCompositionCommand reads it as its can-execute condition.
		/// </summary>
		protected bool _isEditable = true;

		public AuditFormTemplateCompositionViewModel(AuditAccessService accessService) : base(true)
		{
			_auditAccessService = accessService;
			_formTemplateItems = new List<AuditFormTemplateFormItemViewModel>();
			RootItems = new ObservableCollectionExtended<AuditFormTemplateItemViewModelBase>();

			ModifyCompositionCommand = new MutexAsyncCommand(
				ModifyCompositionAsync,
				() => _isEditable
			);

			ExpandAllCommand = new Command(
				() => ModifyAllVisibilities(true)
			);

			CollapseAllCommand = new Command(
				() => ModifyAllVisibilities(false)
			);
		}

		/// <summary>
		/// Only top-level group items are visited, each through its own ModifyAllVisibilities; root
		/// forms are skipped.
		/// </summary>
		private void ModifyAllVisibilities(bool visibility)
		{
			foreach (AuditFormTemplateItemViewModelBase item in RootItems)
			{
				if (item is AuditFormTemplateGroupItemViewModel groupItem)
				{
					groupItem.ModifyAllVisibilities(visibility);
				}
			}
		}

		private async Task ModifyCompositionAsync()
		{
			IsLoading = true;
			CompositionModificationPopup compositionModificationPage = new CompositionModificationPopup(_auditAccessService);

			List<AuditFormTemplateFormItemViewModel> result = await compositionModificationPage.LaunchCompositionModificationAsync(
				_formTemplateItems
					.OfType<AuditFormTemplateFormItemViewModel>()
					.Select(form => form.Id)
					.ToList()
			);

			// A null result leaves the composition unchanged and skips the reload.
			if (result != null)
			{
				List<string> selectedResult = result
					.Where(
						item => item.IsSelected
					)
					.Select(
						item => item.Id
					)
					.ToList();

				List<string> currentPage = _formTemplateItems
					.Select(
						item => item.Id
					)
					.ToList();

				// We have modifications
				if (!currentPage.SequenceEqual(selectedResult))
				{
					// SequenceEqual also compares order, so the same ids in a different order
					// still trigger an update: current [a, b] against selected [b, a] counts as a
					// change.
					await _auditAccessService.UpdateCompositionItemsAsync(
						result
						.Where(
							item => item.IsSelected
						)
						.Select(
							item => item.Id
						)
					);
				}

				await InitAsync();
			}

			IsLoading = false;
		}

		/// <summary>
		/// Templates are sorted by name before grouping, so forms are added to their groups in that
		/// order. Top-level groups come first and then root forms, each list sorted by label.
		/// </summary>
		protected async Task InitAsync(bool isAllExpanded = false)
		{
			var templates = (await AuditFormTemplateAccessor.GetAuditFormTemplatesAsync(
				_auditAccessService.SiteId,
				_auditAccessService.Module.Id
			)).OrderBy(
				template => template.GetName()
			);

			(var rootGroups, var rootForms, var allForms, _) =
				await AuditCompositionServices.GetCompositionItemsFromTemplatesAsync(
					templates);

			_formTemplateItems.Clear();
			_formTemplateItems.AddRange(allForms);

			RootItems.Clear();
			var listToAdd = new List<AuditFormTemplateItemViewModelBase>();
			listToAdd.AddRange(rootGroups.OrderBy(g => g.LabelToDisplay));
			listToAdd.AddRange(rootForms.OrderBy(g => g.LabelToDisplay));
			RootItems.AddRange(listToAdd);

			await Task.WhenAll(RootItems
				.OfType<AuditFormTemplateGroupItemViewModel>()
				.Select(ri => ri.RefreshAsync(CompositionSort.GroupThenForm))
				.ToList()
			);
		}



		protected override async Task LoadVMAsync(
			INavigationParameter initData,
			CancellationToken ct = default
		)
		{
			await this.InitAsync();

			// Permission is checked only after the first load, so the command starts enabled.
			// ChangeCanExecute makes bound controls pick up the new value.
			_isEditable = await PermissionsController.CanEditModuleAsync(
				await _auditAccessService.GetSiteAsync(),
				ApplicationModule.Audit
			);
			ModifyCompositionCommand?.ChangeCanExecute();
		}


	}
}
