/*
 * Gives one audit of one site access to its elements and numbering: it creates audit elements from
 * a form template, numbers them through the site's numerotation, and loads the audit's elements
 * for a part or for the whole site. Creation goes through LaunchCreationAsync. It picks a
 * template, builds the element with CreateElementAsync, which takes a number and saves the
 * numerotation, and then presets the due date and copies fields from the site's fast-creation
 * memory. The element itself is not saved here. GetElementsAsync filters elements through the
 * overridable ElementPredicate, and GetElementsToComputeAsync uses it to find elements that still
 * carry the temporary suffix.
 */
using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit.Elements;
using BatMobile.Site.Audit.Elements.Edition;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Audit.FormTemplates.Composition;
using BatMobile.Site.Audit.FormTemplates.Selection;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Numerotations;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.Forms.LegacyFields.Etape;
using BatMobile.Site.Reserve.Forms.LegacyFields.Localisation;
using BatMobile.Site.Reserve.Forms.Values;
using BatMobile.Skeleton.Save;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Audit
{
	public class AuditAccessService : IAccessService
	{
		private readonly AuditModule _module;
		private readonly string _siteId;
		/// <summary>
		/// Audit whose elements and number sequence this instance handles; it is passed to every
		/// accessor and numerotation call below.
		/// </summary>
		private string _auditId;

		public string SiteId => _siteId;
		public string AuditId => _auditId;
		public AuditModule Module => _module;
		public Modules.ModuleContext ModuleContext { get; }

		public AuditAccessService(AuditModule auditModule, Modules.ModuleContext moduleContext, string siteId, string auditId)
		{
			_module = auditModule;
			_siteId = siteId;
			_auditId = auditId;
			ModuleContext = moduleContext;
		}

		/// <summary>
		/// Default filter keeps non-null elements that are not flagged for deletion; subclasses can
		/// override it to narrow what GetElementsAsync returns.
		/// </summary>
		protected virtual async Task<bool> ElementPredicate(AuditElementBase element)
		{
			return element != null && !element.ToDelete;
		}

		/// <summary>
		/// Copies due date, step and location into the new element from the elements remembered on
		/// the site by AuditFastCreationHelper. Each value is read through the same helper from the
		/// remembered element.
		/// </summary>
		private async Task InitNewElementWithLastCreatedElementValuesAsync(AuditElementBase element)
		{
			AuditFormTemplate? template = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(element.AuditFormTemplateId).NoSync();
			SiteFastCreationAuditElements? siteFastCreationValues = (await element.GetRootAsync().NoSync()).SiteFastCreationAuditElements;

			// Each block runs only when a remembered element exists, the template enables the
			// field, and the factory returns the matching helper type; a missing field makes the
			// property pattern fail, and the block is skipped.
			if (siteFastCreationValues.LastElementWithDateButoir != null &&
				template.EnabledFields.FirstOrDefault(f => string.Equals(f.Id, "DateButoirFieldId")) is { } dateButoirField &&
				ValueHelperFactory.GetHelper(dateButoirField) is DateButoirValueHelper dateButoirValueHelper)
			{
				dateButoirValueHelper.SetValue(element, dateButoirValueHelper.GetValue(siteFastCreationValues.LastElementWithDateButoir));
			}
			if (siteFastCreationValues.LastElementWithEtape != null &&
				template.EnabledFields.FirstOrDefault(f => string.Equals(f.Id, "EtapeFieldId")) is { } etapeField &&
				ValueHelperFactory.GetHelper(etapeField) is EtapeValueHelper etapeValueHelper)
			{
				etapeValueHelper.SetValue(element, etapeValueHelper.GetValue(siteFastCreationValues.LastElementWithEtape));
			}

			if (siteFastCreationValues.LastElementWithLocalisation != null &&
				template.EnabledFields.FirstOrDefault(f => string.Equals(f.Id, "LocalisationFieldId")) is { } localisationField &&
				ValueHelperFactory.GetHelper(localisationField) is LocalisationValueHelper localisationValueHelper)
			{
				localisationValueHelper.SetValue(element, localisationValueHelper.GetValue(siteFastCreationValues.LastElementWithLocalisation));
			}
		}

		/// <summary>
		/// Returns null when template selection gives a null or empty id. The caller is expected to
		/// save the returned element.
		/// </summary>
		public async Task<AuditElementBase?> LaunchCreationAsync(AuditFormType type, string? idPlan)
		{
			var sitetofetchfrom = (await GetSiteAsync().NoSync());
			var siteFastCreation = sitetofetchfrom.SiteFastCreationAuditElements;
			var lastFormTemplateId = siteFastCreation.LastFormTemplateId; // Fetch last form ID if any
			// The site's last used template id is handed to the selection service along with the
			// form type.
			var formTemplateIdForCreation = await AuditFormTemplateSelectionService.SelectTemplateFromListAsync(this, type, lastFormTemplateId).NoSync();
			if (!string.IsNullOrEmpty(formTemplateIdForCreation))
			{
				// Last setting used ColorStatus that to be identical to new template
				var formTemplate = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(formTemplateIdForCreation!).NoSync();
				// CreateElementAsync has already incremented and saved the numerotation, so the
				// number is taken even though the element is not saved here.
				var element = await CreateElementAsync(type, idPlan, formTemplateIdForCreation!).NoSync();
				// State starts as the template's first colour status; it is null when the
				// template, its list or the list's first entry is missing.
				element.StateId = formTemplate?.ColorsStatus?.FirstOrDefault()?.Id ?? null;
				// Checks all template fields, not only enabled ones, for the due-date field.
				if (formTemplate.Fields
					.Any(f => f.Id == "DateButoirFieldId") &&
					ValueHelperFactory.GetHelper(formTemplate.Fields.First(f => f.Id == "DateButoirFieldId")) is DateButoirValueHelper dateButoirValueHelper)
				{
					// Default due date is local today at midnight, expressed in UTC, plus 15 days,
					// in Date mode. The copy step that follows overwrites it when a remembered
					// element with a due date exists and the field is enabled.
					dateButoirValueHelper.SetValue(element, new DateButoirValue(DateTools.LocalTodayAtMidnightUtc().AddDays(15), DateButoirModes.Date));
				}

				// Fetch explicit fields to initialize from last editing session
				await InitNewElementWithLastCreatedElementValuesAsync(element).NoSync();
				return element;
				// Do not save here, return the element for upper layer do it in edit mode
			}
			return null;
		}

		/// <summary>
		/// Polyline builds a MeterAuditElement, Surface builds a SurfaceAuditElement, and Point or
		/// any other type builds an AuditElement. Each gets a fresh id from IdFactory and the next
		/// audit number.
		/// </summary>
		public async Task<AuditElementBase> CreateElementAsync(AuditFormType type, string? idPlan, string formTemplateId)
		{
			switch (type)
			{
				case AuditFormType.Point:
					return new AuditElement(_siteId, IdFactory.CreateId(typeof(AuditElement)), await IncrementCurrentNumberAsync(), _module.Id, _auditId, idPlan, formTemplateId);

				case AuditFormType.Polyline:
					return new MeterAuditElement(_siteId, IdFactory.CreateId(typeof(MeterAuditElement)), await IncrementCurrentNumberAsync(), _module.Id, _auditId, idPlan, formTemplateId);

				case AuditFormType.Surface:
					return new SurfaceAuditElement(_siteId, IdFactory.CreateId(typeof(SurfaceAuditElement)), await IncrementCurrentNumberAsync(), _module.Id, _auditId, idPlan, formTemplateId);

				default:
					return new AuditElement(_siteId, IdFactory.CreateId(typeof(AuditElement)), await IncrementCurrentNumberAsync(), _module.Id, _auditId, idPlan, formTemplateId);
			}
		}

		/// <summary>
		/// Advances by one the counter kept under the audit module key and this audit id, and saves
		/// the numerotation before returning the value it gives.
		/// </summary>
		public async Task<int> IncrementCurrentNumberAsync()
		{
			var site = await GetSiteAsync().NoSync();
			var numerotation = await site.GetNumerotationChantierAsync().NoSync();
			var number = numerotation.IncrementCurrentNumber(NumerotationModulesHelper.audit, _auditId, 1);
			await numerotation.Save().NoSync();
			return number;
		}

		/// <summary>
		/// Moves the same counter back by one and saves it.
		/// </summary>
		public async Task<int> DecrementCurrentNumberAsync()
		{
			var site = await GetSiteAsync().NoSync();
			var numerotation = await site.GetNumerotationChantierAsync().NoSync();
			var number = numerotation.DecrementCurrentNumber(NumerotationModulesHelper.audit, _auditId, 1);
			await numerotation.Save().NoSync();
			return number;
		}

		/// <summary>
		/// Passes the site's root zone to GetElementsAsync, which uses the site-wide query unless
		/// that zone has a PredecessorId. Returns a single group holding the elements that still
		/// have the temporary suffix and are flagged ToUpdate.
		/// </summary>
		public async Task<IEnumerable<ItemsToNumber>> GetElementsToComputeAsync(SiteModel chantier, CancellationToken token = default(CancellationToken))
		{
			var site = await chantier.GetRootZoneAsync();

			var elements = await GetElementsAsync(site, token);

			return new List<ItemsToNumber>
			{
				new ItemsToNumber(NumerotationModulesHelper.audit, _auditId,
					elements.Where(elt => elt.Suffixe.Equals(Numerotation.TemporarySuffixe) && elt.ActionFlag == CouchDB.Document.ActionFlag.ToUpdate))
			};
		}

		public async Task OpenAuditFormTemplatesCompositionAsync()
		{
			// The composition page is bound to this service through its view model.
			var compositionPage = new AuditFormTemplatesCompositionPage(new AuditFormTemplateCompositionViewModel(this));
			await AppViewModel.Instance.NavigateAsync(compositionPage);
		}

		/// <summary>
		/// Does nothing when the site has no audit composition settings; otherwise it replaces this
		/// module's form list and saves.
		/// </summary>
		public async Task UpdateCompositionItemsAsync(IEnumerable<string> items)
		{
			var settings = await AuditAccessor.GetAuditSiteCompositionAsync(SiteId);
			if (settings != null)
			{
				await settings.UpdateFormsAsync(Module.Id, items).NoSync();
				await settings.Save().NoSync();
			}
		}

		public Task<SiteModel> GetSiteAsync()
		{
			return _siteId.GetAsync<SiteModel>();
		}

		/// <summary>
		/// The HashSet drops duplicates according to the element type's equality, so the order of
		/// the returned list is not guaranteed to match the query order.
		/// </summary>
		public async Task<IList<AuditElementBase>> GetElementsAsync(PartBaseModel partBaseModel, CancellationToken token)
		{
			var elements = new HashSet<AuditElementBase>();

			IEnumerable<AuditElementBase> elementsToCompute;
			// Only a part that has a predecessor id is queried by part. A null part, or one
			// without a predecessor, falls back to every element of this site, module and audit.
			if (partBaseModel != null && !string.IsNullOrEmpty(partBaseModel.PredecessorId))
			{
				elementsToCompute = await AuditAccessor.GetElementsByPartAsync(partBaseModel.Id, _module.Id, _auditId).NoSync();
			}
			else
			{
				elementsToCompute = await AuditAccessor.GetElementsBySiteAndModuleAsync(_siteId, _module.Id, _auditId).NoSync();
			}

			foreach (var element in elementsToCompute)
			{
				if (element != null && await ElementPredicate(element))
				{
					elements.Add(element);
				}
			}

			return elements.ToList();
		}
	}
}
