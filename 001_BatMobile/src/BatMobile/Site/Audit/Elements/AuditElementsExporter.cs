/*
 * Gathers a user's audit-element report choices from an options popup, turns them into an export
 * options object and submits it to an export web service. ExportAuditElementsAsync drives the
 * flow: it loads and shows the options view model, then for each result the user submits it builds
 * options through GetOptionsAsync and FillOptionsForExport. It then rewrites display-value filters
 * into id filters through the ManageComplex methods and adds the container section filter last.
 * The view model field is shared by every step and is set to null after a successful export, so
 * the next run rebuilds it from the global context.
 */
using BatMobile.Export;
using BatMobile.Export.Filters;
using BatMobile.Export.Options;
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.FormTemplates.Audit;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Controls.Notification;
using BatMobile.SDK.Loc;
using BatMobile.Services;
using BatMobile.Site.Audit.Elements.Export.Columns;
using BatMobile.Site.Audit.Elements.Export.Options;
using BatMobile.Site.Audit.Elements.Options;
using AuditColumnOptions = BatMobile.Site.Audit.Elements.Options.ColumnOptionExtensions;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Export.Filters;
using BatMobile.Site.Reserve.Export.Options;
using ReportColumnOption = BatMobile.Site.Audit.Elements.Options.ReportColumnOption;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Utils;
using BatMobile.Synchronization.Services.Audit.Export;
using BatMobile.Synchronization.Services.Export;
using BatMobile.Utils;
using BatMobile.Wording;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements
{
	/// <summary>
	/// Subclasses can change the options object through the virtual GetNewExportsOptions and
	/// FillOptionsForExport.
	/// </summary>
	public class AuditElementsExporter : ExporterBase
	{
		/// <summary>
		/// Holds the user's choices, is read by every option builder, and becomes null after a
		/// successful export.
		/// </summary>
		protected AuditElementsExportOptionsViewModel _auditElementsExportOptionsVM;
		/// <summary>
		/// Per-report context; its Site and ContainerId scope the filter translation, and its
		/// filtered subtype supplies sorting and list filters.
		/// </summary>
		protected AuditElementsExportContext _exportContext;
		/// <summary>
		/// Kept so the options view model can be rebuilt after it has been cleared.
		/// </summary>
		protected IAuditElementsExportContext _exportGlobalContext;

		public AuditElementsExporter(IAuditElementsExportContext context)
		{
            _exportGlobalContext = context;
            // The cast yields null if the context for the audit report is of another type, and
            // later steps dereference this field.
            _exportContext = context.GetExportContext(BatMobile.Export.Options.Report.Audit) as AuditElementsExportContext;
            _auditElementsExportOptionsVM = new AuditElementsExportOptionsViewModel(context);
        }

		Dictionary<ExportTag, string> GetDefaultTagsForOptions()
		{
			Dictionary<ExportTag, string> valuesTag = new Dictionary<ExportTag, string>();
			return valuesTag;
		}

		private string GetSort()
		{
            // Reads the list's sorted visual column only when the context is the filtered subtype,
            // then maps it to its report column id.
            var sortColumnId = (_exportContext as FilteredAuditElementsExportContext)?.GetSortedColumnId() is string sortedId ? AuditColumnOptions.GetReportColumnIdFromVisualColumn(sortedId) : null;
            // Sorting by the plan list column is not passed on; it falls back to the Number column
            // tag, as does having no sort at all.
            if(string.Equals(sortColumnId, AuditColumnOptions.GetReportColumnIdFromVisualColumn("PlanListId")))
            {
                sortColumnId = null;
            }
            return sortColumnId ?? ColumnTags.GetReportColumnTag(ReportColumnOption.Number);
		}

		private Dictionary<string, FilterBase> GetFilterOptions()
		{
            // Keeps filters that are active or click-selected, keys each by its report column id,
            // and drops those whose filter type has no report equivalent (null DTO).
            var sortColumnTag = (_exportContext as FilteredAuditElementsExportContext)?.GetFilters().Where(f => f.IsFiltered || f.ClickSelected).Select(f => (filterTag: AuditColumnOptions.GetReportColumnIdFromVisualColumn(f.FilterId), filterDto: GetReportFilterFromListFilter(f))).Where(tup => tup.filterDto != null);
			
			// ToDictionary throws if two kept filters map to the same report id; without a
			// filtered context the result is an empty dictionary.
			return sortColumnTag?.ToDictionary(tup => tup.filterTag, tup => tup.filterDto) ?? new Dictionary<string, FilterBase>();
		}

		DocumentInclusions GetReportDocumentInclusions(AuditElementsExportOptionsViewModel exportViewModel)
		{
            var inclusions = new DocumentInclusions();
			// Each included section turns on one inclusion flag, and sections not listed stay
			// false.
			List<Section> includedSections = exportViewModel.SelectedSections.Select(section => section.Section).ToList();
			
			inclusions.HasFrontPage = includedSections.Contains(Section.FrontPage);
			inclusions.HasIntervenants = includedSections.Contains(Section.Intervenants);
			inclusions.HasTable = includedSections.Contains(Section.Table);
			inclusions.HasPhotos = includedSections.Contains(Section.Photos);
			inclusions.HasPlans = includedSections.Contains(Section.Plans);
			inclusions.HasContacts = includedSections.Contains(Section.Contacts);
			
			return inclusions;
		}
		
		/// <summary>
		/// Builds one column list per form template id, with every column present and flagged by
		/// whether the user selected it; duplicate template ids would make ToDictionary throw.
		/// </summary>
		private Dictionary<string, List<ColumnOption>> GetColumnOptions(AuditElementsExportOptionsViewModel exportViewModel) => exportViewModel.Forms.ToDictionary(f => f.AuditFormTemplate.Id, f => f.ColumnOptions.Select(c =>
        {
            var fieldIsSelected = f.SelectedColumnOptions.Contains(c);

            // Field-based columns are built from their field, and other columns from their plain
            // column option.
            return c is Site.Audit.Elements.Options.FieldColumnOptionViewModel fieldOption ? ColumnOptionFactory.CreateFromFieldColumn(fieldOption.Field, fieldIsSelected)
                                : ColumnOptionFactory.CreateFromColumn(c.ColumnOption, fieldIsSelected);
        }).ToList());

		private FilterBase GetReportFilterFromListFilter(FilterViewModelBase filterVM)
		{
			switch (filterVM)
			{
                case DateFilterViewModel dateVM:
                    // The deadline date column gets a filter that covers every DateButoirModes
                    // value; a missing bound becomes the type's default value.
                    if (dateVM.FilterId == "DateButoirFieldId")
                        return new DateButoirFilterDto(Enum.GetValues(typeof(DateButoirModes)).Cast<DateButoirModes>(), dateVM.FromDate ?? default, dateVM.ToDate ?? default);
                    else
					    return new DateFilterDto(dateVM.FromDate ?? default, dateVM.ToDate ?? default);
				case StringFilterViewModel stringVM:
					// Only checked, visible values are sent.
					var filterDto = new ListFilterDto(stringVM.VisibleFilterItems.Where(vfi => vfi.IsChecked).Select(vfi => vfi.Value));
					// If any checked value is blank, both the empty string and null are added so
					// either stored form matches; for example {"A", ""} becomes {"A", "", null}.
					if (filterDto.Items.Any(value => string.IsNullOrEmpty(value)))
					{
						if(!filterDto.Items.Contains(string.Empty))
							filterDto.Items.Add(string.Empty);
						if(!filterDto.Items.Contains(null))
							filterDto.Items.Add(null);
					}
					return filterDto;
				case SDK.Controls.Filters.Filter.RangeFilterViewModel rangeVM:
					// The range bounds are converted to Int32 for the integer range filter.
					return new IntegerRangeFilterDto(Convert.ToInt32(rangeVM.FromValue), Convert.ToInt32(rangeVM.ToValue));
			}
			
			// Any other filter type yields null and is dropped by GetFilterOptions.
			return null;
		}

		protected virtual AuditExportsOptionsDto GetNewExportsOptions() => new AuditExportsOptionsDto(new AuditExportOptionsDto());

		protected virtual void FillOptionsForExport(AuditExportOptionsDto options)
		{
			options.Name = _auditElementsExportOptionsVM.ReportName;
			options.Inclusions = GetReportDocumentInclusions(_auditElementsExportOptionsVM);
			options.PaperFormat = _auditElementsExportOptionsVM.SelectedFormat.Format.ToString();
			options.IsLandscape = _auditElementsExportOptionsVM.SelectedOrientation.Orientation == Orientation.Landscape;
			// int.Parse throws if the selected photo count is not an integer string.
			options.PhotoCount = int.Parse(_auditElementsExportOptionsVM.SelectedPhotosCount);
			options.Compression = _auditElementsExportOptionsVM.SelectedCompression.Compression.ToString();
			options.HasPageBreak = _auditElementsExportOptionsVM.SelectedPageBreak.PageBreak == PageBreak.Yes;
			options.ExtractCluster = _auditElementsExportOptionsVM.SelectedExtract.Extract == Extract.Yes;
			options.Organization = _auditElementsExportOptionsVM.SelectedOrganization.Organization;
            options.SplitOptions = _auditElementsExportOptionsVM.SelectedSplitOption.SplitOption.ToString();
            options.TableOrientation = _auditElementsExportOptionsVM.SelectedTableOrientation.TableOrientation;
            options.CanSkipEmptyColumns = _auditElementsExportOptionsVM.CanSkipEmptyColumns;
			// Read through .Value, so the report date is expected to be set by the time the user
			// submits.
			options.Date = _auditElementsExportOptionsVM.ReportDate.Value;
			// Sends the current translation language and the device's local time zone id with the
			// request.
			options.Culture = Translator.Language;
			options.TimeZone = TimeZoneInfo.Local.Id;
            options.Columns = GetColumnOptions(_auditElementsExportOptionsVM);
			// Sorting and filters come from the list context, not from the popup.
			options.SortBy = GetSort();
            options.Filters = GetFilterOptions();
            options.Wordings = new Dictionary<string, string>();
        }

		/// <summary>
		/// Contains no await, so it completes synchronously; it is async only to match the base
		/// signature.
		/// </summary>
		protected override async Task<ExportsOptionsBase> GetOptionsAsync()
		{
			var exportsOptions = GetNewExportsOptions();
			// The cast relies on GetNewExportsOptions having built an AuditExportOptionsDto.
			FillOptionsForExport(exportsOptions.ExportOptions as AuditExportOptionsDto);
			exportsOptions.Name = _auditElementsExportOptionsVM.ReportName;
			exportsOptions.Formats = new List<ReportFileFormat>(_auditElementsExportOptionsVM.SelectedReportFileFormats.Select(sr => sr.ReportFileFormat));
			exportsOptions.Tags = GetDefaultTagsForOptions();
			return exportsOptions;
		}
		
		/// <summary>
		/// Runs after ManageComplexFiltersAsync, so the container id added here is not taken for a
		/// plan label and rewritten by ManageComplexPlanFilterAsync.
		/// </summary>
		private void ManageDefaultFiltersOnOptions(AuditExportsOptionsDto options)
		{
			var filters = options.GetAuditExportOptions().Filters;

			// A section filter the user chose takes precedence, and the container id is added only
			// when no section filter exists.
			if (!string.IsNullOrWhiteSpace(_exportContext.ContainerId) && !filters.ContainsKey(ColumnTags.SectionTag))
			{
				filters.Add(ColumnTags.SectionTag, new ListFilterDto(_exportContext.ContainerId.AsEnumerable<string>()));
			}
		}
		
		/// <summary>
		/// Manages LotFieldId filter.
		/// Lot values are labels and not guids, we need to adapt the visual selection to a more meaningful one.
		/// </summary>
		private async Task ManageComplexLotRoleFilterAsync(AuditExportsOptionsDto options)
		{
			var filters = options.GetAuditExportOptions().Filters;
			// Without a site the lot filter keeps its label values.
			if (_exportContext.Site != null)
			{
				if (filters.ContainsKey("LotFieldId")
					&& filters["LotFieldId"] is ListFilterDto lotFilter)
				{
					// Each selected name is escaped and looked up as a lot of this site, and the
					// same names are looked up again as roles.
					var lotRequest = $"SELECT Id FROM LotChantierModel WHERE IdRoot = '{_exportContext.Site.Id.EscapeCharactersForSQL()}' AND (Nom IN ({string.Join(",", lotFilter.Items.Select(id => $"'{id.EscapeCharactersForSQL()}'").ToList())}))";
					var lotIds = await UserSpaceDatabaseManager.Instance.Query(lotRequest).NoSync();

					var roleRequest = $"SELECT Id FROM RoleChantierModel WHERE IdRoot = '{_exportContext.Site.Id.EscapeCharactersForSQL()}' AND (Nom IN ({string.Join(",", lotFilter.Items.Select(id => $"'{id.EscapeCharactersForSQL()}'").ToList())}))";
					var roleIds = await UserSpaceDatabaseManager.Instance.Query(roleRequest).NoSync();

					// Lot and role ids are merged into one list, so names "A" and "B" that match
					// one lot and one role give a two-id filter.
					filters["LotFieldId"] = new ListFilterDto(lotIds.Concat(roleIds));
				}
			}
		}

		/// <summary>
		/// Manages EntrepriseFieldId filter.
		/// Entreprise values are about names and not guids, we need to adapt the visual selection to a more meaningful one.
		/// </summary>
		private async Task ManageComplexEntrepriseFilterAsync(AuditExportsOptionsDto options)
		{
			var filters = options.GetAuditExportOptions().Filters;
			if (filters.ContainsKey("EntrepriseFieldId")
				&& filters["EntrepriseFieldId"] is ListFilterDto entrepriseFilter)
			{
				// Unlike the lot query, this lookup is not limited to the current site.
				var request = $"SELECT Id FROM EntrepriseModel WHERE (Nom IN ({string.Join(",", entrepriseFilter.Items.Select(id => $"'{id.EscapeCharactersForSQL()}'").ToList())}))";
				var entrepriseIds = await UserSpaceDatabaseManager.Instance.Query(request).NoSync();
				
				filters["EntrepriseFieldId"] = new ListFilterDto(entrepriseIds);
			}
		}

		/// <summary>
		/// Manages SectionTag filter.
		/// Section values are plans labels, we need to obtain plan ids. (Only relevant on FilteredAuditElementsExportContext
		/// </summary>
		private async Task ManageComplexPlanFilterAsync(AuditExportsOptionsDto options)
		{
			var filters = options.GetAuditExportOptions().Filters;
			if (filters.ContainsKey(ColumnTags.SectionTag) && filters[ColumnTags.SectionTag] is ListFilterDto plansFilter)
			{
                // The container id selects where plans are searched: empty means the site's root
                // zone, and a zone or property prefix loads that part.
                var sectionId = _exportContext.ContainerId;
                Decoupage.Model.PartBaseModel section = null;
                if (string.IsNullOrEmpty(sectionId))
                {
                    section = await _exportContext.Site.GetRootZoneAsync().NoSync();
                }
                else if (sectionId.StartsWith(TypeNameHelper.GetServerTypeName(typeof(Site.Decoupage.Model.ZoneModel))))
                {
                    section = await LazySerialization.GetAsync<Site.Decoupage.Model.ZoneModel>(sectionId).NoSync();
                }
                else if (sectionId.StartsWith(TypeNameHelper.GetServerTypeName(typeof(Site.Decoupage.Model.BienModel))))
                {
                    section = await LazySerialization.GetAsync<Site.Decoupage.Model.BienModel>(sectionId).NoSync();
                }

                // An id with any other prefix leaves the section null, so the filter keeps its
                // labels.
                if (section != null)
                {
                    var plans = await section.GetChildrenOfTypeAsync<Site.Decoupage.Model.PlanModel>().NoSync();

                    // Labels that match no child plan drop out, and if none match the filter
                    // becomes an empty id list.
                    var planIds = plans.Where(plan => plansFilter.Items.Contains(plan.Label)).Select(plan => plan.Id).ToList();
                    filters[ColumnTags.SectionTag] = new ListFilterDto(planIds);
                }
            }
		}

		/// <summary>
		/// Manages Issuer place-holder filter.
		/// Issuer values are about names and not userKeys, we need to adapt the visual selection to a more meaningful one.
		/// </summary>
		private async Task ManageComplexUserKeyFilterAsync(AuditExportsOptionsDto options, ReportColumnOption columnOption)
		{
			var filters = options.GetAuditExportOptions().Filters;
			if (filters.ContainsKey(ColumnTags.GetReportColumnTag(columnOption))
				&& filters[ColumnTags.GetReportColumnTag(columnOption)] is ListFilterDto issuerFilter)
			{
				var users = await UsersAccessor.GetAllUsersAsync().NoSync();
				// Every user whose full name is selected is kept, so two users with the same name
				// both match.
				var userIds = users.Where(u => issuerFilter.Items.Contains(u.GetUserFullName())).Select(u => u.UserKey).ToList();
				filters[ColumnTags.GetReportColumnTag(columnOption)] = new ListFilterDto(userIds);
			}
		}

		/// <summary>
		/// Manages EtapeFieldId filter.
		/// Etape values are about labels and garanties and not ids, we need to adapt the visual selection.
		/// </summary>
		private async Task ManageComplexEtapeFilterAsync(AuditExportsOptionsDto options)
		{
			var filters = options.GetAuditExportOptions().Filters;
			if (filters.ContainsKey("EtapeFieldId")
				&& filters["EtapeFieldId"] is ListFilterDto etapesFilter)
			{
				// The original step labels are kept alongside the guarantee keys.
				var filterItems = etapesFilter.Items;
				var defaultGarantiesNames = (await _exportContext.Site.GetEtapesAsync()).GetDefaultGarantiesWordings();
				// Guarantee keys are added whose default wording equals one of the selected
				// labels.
				var filterGaranties = defaultGarantiesNames.Where(dgn => etapesFilter.Items.Contains(dgn.Value)).Select(dgn => dgn.Key).ToList();

				filters["EtapeFieldId"] = new EtapeFilterDto(filterItems, filterGaranties);
			}
		}

		/// <summary>
		/// Manages Status place-holder filter.
		/// Status ids are not being display, names are, we need to adapt the visual selection to a more meaningful one.
		/// </summary>
		private async Task ManageComplexStatusFilterAsync(AuditExportsOptionsDto options)
		{
			var filters = options.GetAuditExportOptions().Filters;
			if (filters.ContainsKey(ColumnTags.GetReportColumnTag(ReportColumnOption.State))
				&& filters[ColumnTags.GetReportColumnTag(ReportColumnOption.State)] is ListFilterDto statusFilter)
			{
				var templates = await AuditFormTemplateAccessor.GetAllAvailableAuditFormTemplatesAsync(_exportContext.Site.Id);
				// Statuses are matched by name across every template available on the site, so a
				// name shared by three templates yields three ids; templates without statuses are
				// skipped.
				var correspondingStatus = templates.SelectMany(t => t.ColorsStatus != null ? t.ColorsStatus.Where(cs => statusFilter.Items.Contains(cs.Name)).ToList() : new List<ColorStatus>()).ToList();

				filters[ColumnTags.GetReportColumnTag(ReportColumnOption.State)] = new ListFilterDto(correspondingStatus.Select(cs => cs.Id));
			}
		}

		/// <summary>
		/// Manages Group place-holder filter.
		/// Group ids are not being display, names are, we need to adapt the visual selection to a more meaningful one.
		/// </summary>
		private async Task ManageComplexGroupFilterAsync(AuditExportsOptionsDto options)
		{
			var filters = options.GetAuditExportOptions().Filters;
			if (filters.ContainsKey(ColumnTags.GetReportColumnTag(ReportColumnOption.Group))
				&& filters[ColumnTags.GetReportColumnTag(ReportColumnOption.Group)] is ListFilterDto statusFilter)
			{
                var templateGroups = await AuditFormTemplateAccessor.GetAuditFormTemplateGroupsAsync();
				// Groups are matched by name across all template groups.
				var correspondingGroups = templateGroups.Where(g => statusFilter.Items.Contains(g.Name)).ToList();

				filters[ColumnTags.GetReportColumnTag(ReportColumnOption.Group)] = new ListFilterDto(correspondingGroups.Select(cg => cg.Id));
			}
		}

        /// <summary>
        /// Each step reads and replaces only its own filter key and leaves absent keys untouched,
        /// and all of them run before the default section filter is added.
        /// </summary>
        private async Task ManageComplexFiltersAsync(AuditExportsOptionsDto options)
        {
            await ManageComplexEntrepriseFilterAsync(options).NoSync();
            await ManageComplexLotRoleFilterAsync(options).NoSync();
            await ManageComplexPlanFilterAsync(options).NoSync();
            await ManageComplexEtapeFilterAsync(options).NoSync();
            // The issuer column is the one translated from full names to user keys.
            await ManageComplexUserKeyFilterAsync(options, ReportColumnOption.Emetteur).NoSync();
            await ManageComplexStatusFilterAsync(options).NoSync();
            await ManageComplexGroupFilterAsync(options).NoSync();
        }

		public async Task ExportAuditElementsAsync()
		{
			// The field is null after an earlier successful export, so the view model is rebuilt
			// from the global context.
			if (_auditElementsExportOptionsVM == null)
			{
				_auditElementsExportOptionsVM = new AuditElementsExportOptionsViewModel(_exportGlobalContext);
			}

			await _auditElementsExportOptionsVM.LoadVMAsync();
			await _auditElementsExportOptionsVM.LaunchExportOptionsPopupAsync();
			// Each true result is one submission from the open popup, and a false result ends the
			// loop.
			while (await _auditElementsExportOptionsVM.WaitForNewResultAsync())
			{
				var options = await GetOptionsAsync() as AuditExportsOptionsDto;

                // Filters are rewritten after the options are built because the list filters carry
                // display values.
                await ManageComplexFiltersAsync(options);
				ManageDefaultFiltersOnOptions(options);
				// The service is created through a factory with the site id and the access module
				// id.
				var exportStatus = await ExportHelper.TryExportAsync(() => new AuditElementsExportService(_exportContext.Site.Id, _exportContext.AccessService.Module.Id), options);

				// Only success closes and unloads the popup and shows the ten-second confirmation.
				if (exportStatus == HandleWebServiceStatus.Success)
				{
					await _auditElementsExportOptionsVM.CloseCurrentOptionsPopupAsync();
					_auditElementsExportOptionsVM.Unload();
					// The view model is set to null, so the loop ends here (the while's next
					// WaitForNewResultAsync would read the null field).
					_auditElementsExportOptionsVM = null;
					await NotificationPopup.LaunchNewNotificationAsync(BatMobile.Wording.Skeleton.exportRequestSent, NotificationMode.Success, duration: 10000);
					break;
				}

				// These two statuses end the loop without closing the popup; any other failure
				// loops back so the user can submit again.
				if (exportStatus == HandleWebServiceStatus.NewOnlineVersion || exportStatus == HandleWebServiceStatus.CriticalError)
				{
					break;
				}
			}
		}
	}
}
