/*
 * Shows the cached audit element copies and lets the user add, remove and inspect them. AddElement
 * puts a copy into the CachedAuditElements model and persists it, but it does not touch the
 * displayed Cache list. That list is rebuilt only when LaunchElementsCacheSelector refreshes it,
 * just before it opens the selector popup and waits for the user's choice. Removals update both
 * the model and the displayed list, then persist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.FormTemplates.Audit;
using BatMobile.Services;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Utils;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BatMobile.Site.Audit.Elements.Copy
{
	public class CachedAuditElementsViewModel: ObservableObject
	{
		protected SiteModel _chantier;
		protected CachedAuditElements _model;
		protected AuditAccessService _auditAccessService;

		public ObservableCollectionExtended<AuditElementItemInfosViewModel> Cache { get; set; }

		public Command AddElementCommand { get; set; }
		public Command RemoveElementCommand { get; set; }
		public Command MoreElementInfosCommand { get; set; }

		/// <summary>
		/// While a removal or an info popup is still in progress, these flags make repeated
		/// commands do nothing.
		/// </summary>
		private bool _isRemoving = false;
		private bool _isShowingInfos = false;

		public CachedAuditElementsViewModel (SiteModel chantier, AuditAccessService accessService, CachedAuditElements cache)
		{
			_chantier = chantier;
			_auditAccessService = accessService;
			_model = cache;

			AddElementCommand = new Command<object> (async o => await AddElement (o));

			RemoveElementCommand = new Command<object> (RemoveElement);
			MoreElementInfosCommand = new Command<object> (async o => await OpenMoreElementInfos (o));
			Cache = new ObservableCollectionExtended<AuditElementItemInfosViewModel> ();
		}

		async Task OpenMoreElementInfos (object o)
		{
			if (!_isShowingInfos) {
				_isShowingInfos = true;
				var vm = o as AuditElementItemInfosViewModel;
				if (vm != null) {
					await DisplayPopupService.Instance.PushPopupAsync (new AuditElementsCacheInfos (vm));
				}
				_isShowingInfos = false;
			}
		}

		async Task RefreshAsync ()
		{
			// LoadVMAsync only appends, so the list is cleared first to avoid showing items twice.
			Cache.Clear ();
			await LoadVMAsync ();
		}

		protected async void RemoveElement (object obj)
		{
			if (!_isRemoving) {
				_isRemoving = true;
				var vm = obj as AuditElementItemInfosViewModel;
				if (vm != null) {
					_model.RemoveElement (vm.Model);
					Cache.Remove (vm);
					await _model.SaveForImport ();
				}
				_isRemoving = false;
			}
		}

		public async Task AddElement (object obj)
		{
			var vm = obj as AuditElementItemViewModel;
			if (vm != null) {
				_model.AddElement (vm.Model);
				await _model.SaveForImport ();
				// Confirms the copy with a message formatted with the element's
				// NumberPresentation.
				await NotificationPopup.LaunchNewNotificationAsync (string.Format (Wording.Business.notifDefectCopied, vm.NumberPresentation), NotificationMode.Success, 4000);
			}
		}

		public async Task<(AuditElementItemViewModel element, AuditFormType auditType)> LaunchElementsCacheSelector ()
		{
			await RefreshAsync ();
			var selector = new AuditElementsCacheSelector (this);
			await DisplayPopupService.Instance.ShowPopupAsync (selector);
			// Completes with the element and form type that the user picks in the selector.
			return await selector.WaitForChoice();
		}

		public async Task LoadVMAsync ()
		{
			var templates = await AuditFormTemplateAccessor.GetAuditFormTemplatesAsync (_auditAccessService.SiteId, _auditAccessService.Module.Id);
			// Keeps only elements whose form template is found among the site and module templates
			// and is not disabled. Elements that fail this check stay in the model but are not
			// shown.
			Cache.AddRange (_model.AuditElements.Where (ae => {
				var template = templates.FirstOrDefault (t => t.Id == ae.AuditFormTemplateId);
				return (template != null && !template.IsDisabled);
			}).Select (ae => {
				return new AuditElementItemInfosViewModel (ae);
			}));
			// Each item loads its own data at the same time as the others, and the method finishes
			// once all of them are done.
			await Task.WhenAll (Cache.Select (c => c.LoadVMAsync ()).ToList ());
		}
	}
}
