/*
 * Turns the choices made in the reserves export popup into a ReserveExportsOptions request and
 * sends it to the export service. ExportReservesAsync drives the flow: it loads and shows the
 * options view model, then, for each submitted result, GetOptionsAsync fills report settings,
 * columns, sort, list filters and wordings from the view model and the export context.
 * ManageComplexFiltersAsync then swaps filter values holding display names (companies, lots,
 * plans, stages, users) for ids looked up locally, and ManageDefaultFiltersOnOptions adds module,
 * section, subcontractor and single-reserve filters last. The options view model field is shared
 * state, cleared after a successful export and rebuilt on the next call.
 */
using BatMobile.Database;
using BatMobile.Database.Accessors;
using BatMobile.Export;
using BatMobile.Export.Filters;
using BatMobile.Export.Options;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Controls.Notification;
using BatMobile.SDK.Loc;
using static BatMobile.Skeleton.ApplicationServices;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Synchronization.Services.Export;
using BatMobile.Utils;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Export.Columns;
using BatMobile.Site.Reserve.Export.Filters;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Site.Reserve.Forms.LegacyFields.Fix;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Skeleton.Utils;
using Humanizer;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using ListFilterDto = BatMobile.Export.Filters.ListFilterDto;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Reserve.Export
{
    public class ReservesExporter : ExporterBase
    {
        /// <summary>
        /// Supplies the site, container, access service and, for list exports, the current filters
        /// and sort; the choice between list filters and a single reserve depends on its runtime
        /// type.
        /// </summary>
        protected ReservesExportContext _exportContext = null;
        /// <summary>
        /// Holds the user's popup choices; it is null between a successful export and the next
        /// ExportReservesAsync call.
        /// </summary>
        protected ReservesExportOptionsViewModel _reservesExportOptionsVM = null;
        protected Report _report;
        protected ReportRequestSource _reportRequestSource;

        public ReservesExporter(Report report, ReportRequestSource requestSource, ReservesExportContext context)
        {
            _exportContext = context;
            _report = report;
            _reportRequestSource = requestSource;

            _reservesExportOptionsVM = CreateNewOptionsViewModel();
        }

        /// <summary>
        /// Keeps only wordings the user actually changed: a wording whose value is null or equal to
        /// its default is dropped, so a title left at its default never reaches the request.
        /// </summary>
        private Dictionary<string, string> GetWordingOptions(ReservesExportOptionsViewModel exportOptionVM)
        {
            return Enum.GetValues(typeof(WordingOption)).Cast<WordingOption>()
                .Select(wordingOption => (wordingOption, wordingOption.GetWordingValue(exportOptionVM)))
                .Where(pair => pair.Item2 != null && !string.Equals(pair.wordingOption.GetDefaultWording(), pair.Item2))
                .ToDictionary(pair => pair.wordingOption.GetWordingKey(), pair => pair.Item2);
        }

        /// <summary>
        /// A subcontractor's exports are tagged with their own company id; every other user gets an
        /// empty tag set.
        /// </summary>
        private Dictionary<ExportTag, string> GetDefaultTagsForOptions()
        {
            if (Session.CurrentUser.IsSubcontractor())
            {
                return new Dictionary<ExportTag, string>
                {
                    { ExportTag.Entreprise, Session.CurrentUser.GetUserEntrepriseId() }
                };
            }

            return new Dictionary<ExportTag, string>();
        }

        /// <summary>
        /// Every column offered is sent, with isSelected marking the chosen ones; field-based
        /// columns are built from their field, the others from the column option and the report.
        /// </summary>
        private IEnumerable<ColumnOption> GetColumnOptions(ReservesExportOptionsViewModel exportViewModel) =>
            exportViewModel.ColumnOptions.Select(c =>
            {
                var isSelected = exportViewModel.SelectedColumnOptions.Contains(c);

                if (c is FieldColumnOptionViewModel fcovm)
                {
                    return ColumnOptionFactory.CreateFromFieldColumn(fcovm.Field, isSelected);
                }
                else
                {
                    return ColumnOptionFactory.CreateFromColumn(c.ColumnOption, _report, isSelected);
                }
            }).ToList();

        /// <summary>
        /// Only filters that are active or click-selected are exported, keyed by report column id;
        /// filter types GetReportFilterFromListFilter does not handle return null and are dropped.
        /// Values are still display names here and are converted later by the ManageComplex
        /// methods.
        /// </summary>
        private Dictionary<string, FilterBase> GetFilterOptions(Report report)
        {
            if (_exportContext is FilteredExportContext listContext)
            {
                return listContext.GetFilters()
                    .Where(f => f.IsFiltered || f.ClickSelected)
                    .Select(f => (
                        filterId: f.FilterId.GetReportColumnIdFromVisualColumn(),
                        export2020Filter: GetReportFilterFromListFilter(f)
                    ))
                    .Where(tup => tup.export2020Filter != null)
                    .ToDictionary(tup => tup.filterId, tup => tup.export2020Filter);
            }
            else
            {
                return new Dictionary<string, FilterBase>();
            }
        }

        /// <summary>
        /// Uses the list's current sort column, except the plan list column, which is discarded;
        /// with no usable column, the Number column tag is the fallback.
        /// </summary>
        private string GetSort(Report report)
        {
            var sortedColumn = _exportContext is FilteredExportContext listContext
                ? listContext.GetSortedColumnId().GetReportColumnIdFromVisualColumn()
                : null;

            if (string.Equals(sortedColumn, "PlanListId".GetReportColumnIdFromVisualColumn()))
            {
                sortedColumn = null;
            }

            return sortedColumn ?? ColumnTags.GetReportColumnTag(ReportColumnOption.Number);
        }

        /// <summary>
        /// Each inclusion flag is true exactly when its section was selected in the popup;
        /// unselected sections leave the flag false.
        /// </summary>
        private DocumentInclusions GetReportDocumentInclusions(ReservesExportOptionsViewModel exportViewModel)
        {
            var documentInclusions = new DocumentInclusions();

            var sections = exportViewModel.SelectedSections.Select(section => section.Section).ToList();
            documentInclusions.HasFrontPage = sections.Contains(Section.FrontPage);
            documentInclusions.HasIntervenants = sections.Contains(Section.Intervenants);
            documentInclusions.HasGrilles = sections.Contains(Section.Grilles);
            documentInclusions.HasTable = sections.Contains(Section.Table);
            documentInclusions.HasPhotos = sections.Contains(Section.Photos);
            documentInclusions.HasCorrectionPhotos = sections.Contains(Section.CorrectionPhotos);
            documentInclusions.HasPlans = sections.Contains(Section.Plans);
            documentInclusions.HasContacts = sections.Contains(Section.Contacts);
            documentInclusions.HasQuitus = sections.Contains(Section.Quitus);

            return documentInclusions;
        }

        /// <summary>
        /// Maps a list filter view model to its export DTO according to its type and FilterId; any
        /// other view model type yields null.
        /// </summary>
        private FilterBase GetReportFilterFromListFilter(FilterViewModelBase filterVM)
        {
            switch (filterVM)
            {
                case DateFilterViewModel dfvm:
                    // The deadline date filter also sends the deadline modes whose visible items
                    // are checked, along with the date range.
                    if (dfvm.FilterId == "DateButoirFieldId")
                    {
                        var selectedDateButoirModes = Enum.GetValues(typeof(DateButoirModes))
                            .Cast<DateButoirModes>()
                            .Where(dbm => dfvm.VisibleFilterItems
                                .Any(vfi => vfi.Item is DateButoirFilterItem dbfi && dbfi.Mode == dbm && vfi.IsChecked))
                            .ToList();

                        // Unset dates fall back to default(DateTime) through GetValueOrDefault
                        // rather than failing.
                        return new DateButoirFilterDto(selectedDateButoirModes, dfvm.FromDate.GetValueOrDefault(), dfvm.ToDate.GetValueOrDefault());
                    }

                    return new DateFilterDto(dfvm.FromDate.GetValueOrDefault(), dfvm.ToDate.GetValueOrDefault());

                case StringFilterViewModel sfvm:
                    switch (sfvm.FilterId)
                    {
                        // Status and reminder values are numeric strings, so "3" becomes 3; a
                        // non-numeric value makes Convert.ToInt32 throw.
                        case "EtatListId":
                        case "RemindersId":
                            return new IntegerListFilterDto(
                                sfvm.VisibleFilterItems
                                    .Where(vfi => vfi.IsChecked)
                                    .Select(vfi => Convert.ToInt32(vfi.Value))
                                );
                        case "NextContributorId":
                            // Each checked value must be a NextContributorState member name, since
                            // Enum.Parse throws on any other text.
                            return new NextContributorFilterDto(
                                sfvm.VisibleFilterItems
                                    .Where(vfi => vfi.IsChecked)
                                    .Select(vfi => (NextContributorState)Enum.Parse(typeof(NextContributorState), vfi.Value))
                                    .ToList()
                            );
                    }

                    // Any other string filter sends the checked display values as they are; the
                    // ManageComplex methods may later swap them for ids.
                    var listFilter = new ListFilterDto(
                        sfvm.VisibleFilterItems
                            .Where(vfi => vfi.IsChecked)
                            .Select(vfi => vfi.Value)
                        );

                    // An empty choice matches both empty and null values, so both are made
                    // present: checked ["A", ""] becomes ["A", "", null], and [null] becomes
                    // [null, ""].
                    if (listFilter.Items.Any(value => string.IsNullOrEmpty(value)))
                    {
                        if (!listFilter.Items.Contains(string.Empty))
                        {
                            listFilter.Items.Add(string.Empty);
                        }

                        // Note: null or empty strings should be taken into account.
                        if (!listFilter.Items.Contains(null))
                        {
                            listFilter.Items.Add(null);
                        }
                    }

                    return listFilter;
            }

            return null;
        }

        /// <summary>
        /// Runs after ManageComplexFiltersAsync, so the ids added here are never looked up as
        /// names. The module and section filters are added only when missing, which leaves user
        /// choices in place.
        /// </summary>
        private void ManageDefaultFiltersOnOptions(ReserveExportsOptions options, string sectionId)
        {
            // Only an OprReserveAccessService context has a reserve module; for any other access
            // service the id is null and no module filter is added.
            var reserveModuleUid = (_exportContext.AccessService as OprReserveAccessService)?.ReserveModule.Id;
            if (!string.IsNullOrWhiteSpace(reserveModuleUid) && !options.GetReserveExportOptions().Filters.ContainsKey(ColumnTags.GetReportColumnTag(ReportColumnOption.Module)))
            {
                options.GetReserveExportOptions().Filters.Add(ColumnTags.GetReportColumnTag(ReportColumnOption.Module), new ListFilterDto(reserveModuleUid.AsEnumerable()));
            }

            if (_report.CanHaveSectionFilter() && !string.IsNullOrWhiteSpace(sectionId) && !options.GetReserveExportOptions().Filters.ContainsKey(ColumnTags.SectionTag))
            {
                options.GetReserveExportOptions().Filters.Add(ColumnTags.SectionTag, new ListFilterDto(sectionId.AsEnumerable()));
            }

            // The indexer overwrites any company choice, so a subcontractor's export is always
            // limited to their own company id.
            if (Session.CurrentUser.IsSubcontractor())
            {
                options.GetReserveExportOptions().Filters["EntrepriseFieldId"] = new ListFilterDto(new List<string> { Session.CurrentUser.GetUserEntrepriseId() });
            }

            // Exporting one reserve restricts the report to that reserve's id.
            if (_exportContext is ReserveExportContext rec)
            {
                options.GetReserveExportOptions().Filters.Add("ReserveIdFieldId", new ListFilterDto(rec.Reserve.Id.AsEnumerable()));
            }
        }

        /// <summary>
        /// Hooks for derived exporters to supply their own view model, options container and option
        /// filling.
        /// </summary>
        protected virtual ReservesExportOptionsViewModel CreateNewOptionsViewModel()
        {
            return new ReservesExportOptionsViewModel(_exportContext, _report, _reportRequestSource);
        }

        protected virtual ReserveExportsOptions GetNewExportsOptions()
        {
            return new ReserveExportsOptions(new ReserveExportOptions());
        }

        /// <summary>
        /// Copies popup choices into the request; the photo count is parsed from its text with
        /// int.Parse, and culture and time zone come from the device.
        /// </summary>
        protected virtual void FillOptionsForExport(ReserveExportOptions options)
        {
            options.Name = _reservesExportOptionsVM.ReportName;
            options.Inclusions = GetReportDocumentInclusions(_reservesExportOptionsVM);
            options.PaperFormat = _reservesExportOptionsVM.SelectedFormat.Format.ToString();
            options.IsLandscape = _reservesExportOptionsVM.SelectedOrientation.Orientation == Options.Orientation.Landscape;
            options.PhotoCount = int.Parse(_reservesExportOptionsVM.SelectedPhotosCount);
            options.Compression = _reservesExportOptionsVM.SelectedCompression.Compression.ToString();
            options.HasPageBreak = _reservesExportOptionsVM.SelectedPageBreak.PageBreak == Options.PageBreak.Yes;
            options.ExtractCluster = _reservesExportOptionsVM.SelectedExtract.Extract == Options.Extract.Yes;
            options.GroupByPlan = _reservesExportOptionsVM.SelectedOrganization.Organization == Options.Organization.ParentDesignation;
            options.SplitOptions = _reservesExportOptionsVM.SelectedSplitOption.SplitOption.ToString();
            options.Date = _reservesExportOptionsVM.ReportDate.Value;
            options.Culture = Translator.Language;
            options.TimeZone = TimeZoneInfo.Local.Id;
            options.Columns = GetColumnOptions(_reservesExportOptionsVM).ToList();
            options.SortBy = GetSort(_report);
            options.Filters = GetFilterOptions(_report);
            options.Wordings = GetWordingOptions(_reservesExportOptionsVM);
        }

        /// <summary>
        /// Builds the options container, fills its inner export options, then sets name, file
        /// formats, one export group per selected report type, and tags.
        /// </summary>
        protected override async Task<ExportsOptionsBase> GetOptionsAsync()
        {
            var exportsOptions = GetNewExportsOptions();
            FillOptionsForExport(exportsOptions.ExportOptions as ReserveExportOptions);
            exportsOptions.Name = _reservesExportOptionsVM.ReportName;
            exportsOptions.Formats = new List<ReportFileFormat>(_reservesExportOptionsVM.SelectedReportFileFormats.Select(sr => sr.ReportFileFormat));
            exportsOptions.ExportGroups = new List<ExportGroup>(_reservesExportOptionsVM.SelectedReportTypes.Select(srt => new ExportGroup(srt.ReportType)));
            exportsOptions.Tags = GetDefaultTagsForOptions();

            return exportsOptions;
        }

        /// <summary>
        /// Lot and role filters share one column, holding names; each name is looked up in both the
        /// site's lot and role tables, and the matching ids together replace the names.
        /// </summary>
        private async Task ManageComplexLotRoleFilterAsync(ReserveExportsOptions options)
        {
            // Without a site, the names are left unconverted.
            if (_exportContext.Site != null)
            {
                if (options.GetReserveExportOptions().Filters.ContainsKey("LotFieldId") && options.GetReserveExportOptions().Filters["LotFieldId"] is ListFilterDto lotFilter)
                {
                    var lotRequest = $"SELECT Id FROM LotChantierModel WHERE IdRoot = '{_exportContext.Site.Id.EscapeCharactersForSQL()}' AND (Nom IN ({string.Join(",", lotFilter.Items.Select(id => $"'{id.EscapeCharactersForSQL()}'").ToList())}))";
                    IEnumerable<string> lotIds = await UserSpaceDatabaseManager.Instance.Query(lotRequest).NoSync();

                    var roleRequest = $"SELECT Id FROM RoleChantierModel WHERE IdRoot = '{_exportContext.Site.Id.EscapeCharactersForSQL()}' AND (Nom IN ({string.Join(",", lotFilter.Items.Select(id => $"'{id.EscapeCharactersForSQL()}'").ToList())}))";
                    IEnumerable<string> roleIds = await UserSpaceDatabaseManager.Instance.Query(roleRequest).NoSync();

                    options.GetReserveExportOptions().Filters["LotFieldId"] = new ListFilterDto(lotIds.Concat(roleIds));
                }
            }
        }

        /// <summary>
        /// Replaces company names with the ids of companies of the same name; a name with no match
        /// is simply lost from the filter.
        /// </summary>
        private async Task ManageComplexEntrepriseFilterAsync(ReserveExportsOptions options)
        {
            if (options.GetReserveExportOptions().Filters.ContainsKey("EntrepriseFieldId") && options.GetReserveExportOptions().Filters["EntrepriseFieldId"] is ListFilterDto entrepriseFilter)
            {
                var request = $"SELECT Id FROM EntrepriseModel WHERE (Nom IN ({string.Join(",", entrepriseFilter.Items.Select(id => $"'{id.EscapeCharactersForSQL()}'").ToList())}))";
                IEnumerable<string> entrepriseIds = await UserSpaceDatabaseManager.Instance.Query(request).NoSync();

                options.GetReserveExportOptions().Filters["EntrepriseFieldId"] = new ListFilterDto(entrepriseIds);
            }
        }

        /// <summary>
        /// Plan labels are resolved against plans under the export's container: with no container
        /// id, the site's root zone is used; otherwise the id's server type prefix chooses
        /// ZoneModel or BienModel.
        /// </summary>
        private async Task ManageComplexPlanFilterAsync(ReserveExportsOptions options)
        {
            if (_report.CanHaveSectionFilter() && options.GetReserveExportOptions().Filters.ContainsKey(ColumnTags.SectionTag) && options.GetReserveExportOptions().Filters[ColumnTags.SectionTag] is ListFilterDto plansFilter)
            {
                var sectionId = _exportContext.Container?.Id;

                PartBaseModel section = null;

                if (string.IsNullOrEmpty(sectionId))
                {
                    section = await _exportContext.Site.GetRootZoneAsync().NoSync();
                }
                else if (sectionId.StartsWith(TypeNameHelper.GetServerTypeName(typeof(ZoneModel))))
                {
                    section = await LazySerialization.GetAsync<ZoneModel>(sectionId).NoSync();
                }
                else if (sectionId.StartsWith(TypeNameHelper.GetServerTypeName(typeof(BienModel))))
                {
                    section = await LazySerialization.GetAsync<BienModel>(sectionId).NoSync();
                }

                // Any other prefix leaves section null, and the filter keeps its labels
                // unconverted.
                if (section != null)
                {
                    var plans = await section.GetChildrenOfTypeAsync<PlanModel>().NoSync();
                    // Keeps the ids of plans whose Label was checked, so a checked label matching
                    // no plan under this section is dropped.
                    var planIds = plans.Where(plan => plansFilter.Items.Contains(plan.Label)).Select(plan => plan.Id).ToList();

                    options.GetReserveExportOptions().Filters[ColumnTags.SectionTag] = new ListFilterDto(planIds);
                }
            }
        }

        /// <summary>
        /// Swaps user full names for user keys in the given user column's filter; used for both the
        /// issuer and last editor columns.
        /// </summary>
        private async Task ManageComplexUserKeyFilterAsync(ReserveExportsOptions options, ReportColumnOption columnOption)
        {
            if (options.GetReserveExportOptions().Filters.ContainsKey(ColumnTags.GetReportColumnTag(columnOption)) && options.GetReserveExportOptions().Filters[ColumnTags.GetReportColumnTag(columnOption)] is ListFilterDto issuerFilter)
            {
                IEnumerable<AbstractUserDto> users = await UsersAccessor.GetAllUsersAsync().NoSync();
                var userIds = users.Where(u => issuerFilter.Items.Contains(u.GetUserFullName())).Select(u => u.UserKey).ToList();

                options.GetReserveExportOptions().Filters[ColumnTags.GetReportColumnTag(columnOption)] = new ListFilterDto(userIds);
            }
        }

        /// <summary>
        /// Stage names stay in the filter, and each guarantee whose default wording appears among
        /// them is sent as well, so the server gets both names and guarantees.
        /// </summary>
        private async Task ManageComplexEtapeFilterAsync(ReserveExportsOptions options)
        {
            if (options.GetReserveExportOptions().Filters.ContainsKey("EtapeFieldId") && options.GetReserveExportOptions().Filters["EtapeFieldId"] is ListFilterDto etapesFilter)
            {
                var filterItems = etapesFilter.Items;

                var etapes = await _exportContext.Site.GetEtapesAsync();
                Dictionary<Garanties, string> defaultGarantiesNames = etapes.GetDefaultGarantiesWordings();

                var filterGaranties = defaultGarantiesNames.Where(dgn => etapesFilter.Items.Contains(dgn.Value)).Select(dgn => dgn.Key).ToList();

                options.GetReserveExportOptions().Filters["EtapeFieldId"] = new EtapeFilterDto(filterItems, filterGaranties);
            }
        }

        /// <summary>
        /// Each step reads and rewrites its own filter key; running them before the default filters
        /// keeps the ids added there from being treated as names.
        /// </summary>
        private async Task ManageComplexFiltersAsync(ReserveExportsOptions options)
        {
            await ManageComplexEntrepriseFilterAsync(options).NoSync();
            await ManageComplexLotRoleFilterAsync(options).NoSync();
            await ManageComplexPlanFilterAsync(options).NoSync();
            await ManageComplexEtapeFilterAsync(options).NoSync();

            await ManageComplexUserKeyFilterAsync(options, ReportColumnOption.Emetteur).NoSync();
            await ManageComplexUserKeyFilterAsync(options, ReportColumnOption.LastEditor).NoSync();
        }

        public virtual async Task ExportReservesAsync()
        {
            // The view model is null after an earlier successful export, so it is rebuilt to make
            // the exporter reusable.
            if(_reservesExportOptionsVM is null)
            {
                _reservesExportOptionsVM = CreateNewOptionsViewModel();
            }

            await _reservesExportOptionsVM.LoadVMAsync();
            await _reservesExportOptionsVM.LaunchExportOptionsPopupAsync();

            // Each new result is one submission of the popup; statuses other than those handled
            // below loop back and wait for the user to submit again with the popup still open.
            while (await _reservesExportOptionsVM.WaitForNewResultAsync())
            {
                var options = (await GetOptionsAsync() as ReserveExportsOptions);

                await ManageComplexFiltersAsync(options);
                ManageDefaultFiltersOnOptions(options, _exportContext.Container?.Id);

                // The service is created through a factory lambda bound to the report, site id and
                // container id.
                var exportStatus = await ExportHelper.TryExportAsync(() => new ReservesExportService(_report, _exportContext.Site.Id, _exportContext.Container?.Id), options);

                if (exportStatus == Services.HandleWebServiceStatus.Success)
                {
                    await _reservesExportOptionsVM.CloseCurrentOptionsPopupAsync();
                    _reservesExportOptionsVM.Unload();
                    // The view model is set to null, so the loop ends here (the while's next
                    // WaitForNewResultAsync would read the null field).
                    _reservesExportOptionsVM = null;

                    await NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.exportRequestSent, NotificationMode.Success, 10000);
                    break;
                }

                // On no connection or a critical error, the loop ends without closing or unloading
                // the popup.
                if (exportStatus == Services.HandleWebServiceStatus.NoInternet || exportStatus == Services.HandleWebServiceStatus.CriticalError)
                {
                    break;
                }
            }
        }
    }
}
