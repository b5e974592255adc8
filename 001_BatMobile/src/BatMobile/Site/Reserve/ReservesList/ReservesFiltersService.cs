/*
 * Builds the filter panel for a list of reserves and applies the chosen filters back to that list.
 * SetReserves must run first, because it stores the reserves and their distinct site ids, and
 * every data callback and the site filter's enabled check read them. GetFilterItemsAsync builds
 * the filters in a fixed order. Some are always present, and others come from the enabled fields
 * of the current reserve form template. Each filter carries lazy callbacks: GetDataAsync for its
 * selectable items, GetDateDataAsync for a date range, and GetSourceString for the string read
 * from each reserve. ApplyFiltersToReserves hands these filters to FiltersHelper and sorts the
 * survivors by reserve number.
 */
using BatMobile.Database.Accessors;
using BatMobile.Referentiel;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Controls.Filters.Filter;
using FilterItem = BatMobile.SDK.Controls.Filters.FilterItem;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms.LegacyFields.Fix;
using BatMobile.Site.Reserve.Forms.Values;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.MultiLevel;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Utils;
using BatMobile.Utils;
using BatMobile.Wording;
using MoreLinq;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.Forms.Core.Fields.Dates;
using SolbeRia.Forms.Core.Fields.Lists;
using SolbeRia.Forms.Core.Forms;
using SolbeRia.Forms.Core.Values;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Site.Reserve.ReservesList
{
    /// <summary>
    /// Holds the reserves last passed to SetReserves. All item lists and date ranges are computed
    /// from them when a filter's callback is invoked, not when the filter is created.
    /// </summary>
    public class ReservesFiltersService
    {
        /// <summary>
        /// Only its concrete type matters here: IsFilterEnabled tests it with type checks to enable
        /// or disable the module and appointment filters.
        /// </summary>
        private readonly IReserveAccessService _reserveAccessService;

        /// <summary>
        /// Null until SetReserves runs. GetFilterItemsAsync calls IsFilterEnabled("SiteListId")
        /// immediately, and that calls Count on this field, so SetReserves has to come first.
        /// </summary>
        private IEnumerable<string> _siteIds;
        /// <summary>
        /// The lambdas read this field through the instance, so a later SetReserves call changes
        /// what filters that were already built return.
        /// </summary>
        private IEnumerable<ReserveItemViewModel> _reserves;

        public ReservesFiltersService(IReserveAccessService accessService)
        {
            _reserveAccessService = accessService;
        }

        /// <summary>
        /// Builds a multiselect string filter for a form field. Its items and its per-reserve
        /// source string both come from the same helper's ValueToString, so an item's value equals
        /// the string produced for a matching reserve. The label comes from the helper's GetLabel,
        /// not from field.Label.
        /// </summary>
        private StringFilterViewModel CreateFieldStringFilterViewModel(IField field)
        {
            return new StringFilterViewModel(field.Id, ReserveValueHelperFactory.GetHelper(field).GetLabel(), isMultiselect: true, isEnabled: true)
            {
                GetDataAsync = async () => GetFieldItems(field),
                GetSourceString = r => ReserveValueHelperFactory.GetHelper(field).ValueToString((r as ReserveItemViewModel).Model)
            };
        }

        /// <summary>
        /// Virtual, so a derived service can change which filters start enabled. Ids not listed are
        /// always enabled.
        /// </summary>
        protected virtual bool IsFilterEnabled(string filterId)
        {
            switch (filterId)
            {
                case "ModuleListId":
                    return _reserveAccessService is GlobalReserveAccessService; // Uniquement sur la liste des réserves Chantier
                case "RDVFixedId":
                    return _reserveAccessService is GlobalReserveAccessService || _reserveAccessService is SubcontractorReserveAccessService || _reserveAccessService is OBVOBEX.ObvobexReserveAccessService; // Uniquement sur la liste des réserves Chantier, Sous-traitant ou OBVOBEX
                case "SiteListId":
                    // With reserves on sites A, A and B, _siteIds is [A, B]: the count is 2, so
                    // the site filter is enabled. With a single site it is disabled.
                    return _siteIds.Count() > 1; // Uniquement si plusieurs sites
                default:
                    return true;
            }
        }

        public void SetReserves(IEnumerable<ReserveItemViewModel> reserves)
        {
            _reserves = reserves;
            // Materialized with ToList so that Count and the bulk site load run over a fixed list
            // and do not re-run the query. Reserves on sites A, A, B give [A, B].
            _siteIds = _reserves.Select(r => r.Model.IdRoot).Distinct().ToList();
        }

        /// <summary>
        /// Loads the site models in one bulk call, then fetches their infos. Each item is labelled
        /// with the site name and valued with IdRoot, which is the same string the SiteListId
        /// filter reads from a reserve. Items are sorted by label.
        /// </summary>
        private async Task<IEnumerable<FilterItem>> GetSitesItemsAsync()
        {
            var sites = await LazySerialization.GetBulkAsync<SiteModel>(_siteIds).NoSync();
            // ToList starts every GetSiteInfosAsync call before Task.WhenAll awaits them together.
            var taskSiteInfos = sites.Select(site => site.GetSiteInfosAsync()).ToList();
            var SiteInfosList = await Task.WhenAll(taskSiteInfos);
            return SiteInfosList
                    .Select(siteInfo => new FilterItem(siteInfo.Name, siteInfo.IdRoot))
                    .OrderBy(site => site.Label)
                    .ToList();
        }

        /// <summary>
        /// Module items use the distinct ReserveModuleId values of the reserves, so only modules
        /// that occur appear. Each item's value is the module id, matching the ModuleListId source
        /// string, and the list is sorted by module name.
        /// </summary>
        private async Task<IEnumerable<FilterItem>> GetModulesItems()
        {
            var moduleIds = _reserves.Select(r => r.Model.ReserveModuleId).Distinct().ToList();
            var modules = await ReserveModulesAccessor.GetBulkReserveModulesAsync(moduleIds).NoSync();
            return modules.Select(m => new FilterItem(m.GetName(), m.Id))
                   .OrderBy(f => f.Label)
                   .ToList();
        }

        /// <summary>
        /// Sorts reserves by State before Distinct. Distinct keeps first occurrences in order, so
        /// the items stay in State order. The value is State.ToString(), the same string the
        /// EtatListId filter reads.
        /// </summary>
        private IEnumerable<FilterItem> GetStatesItems()
        {
            return _reserves.OrderBy(r => r.State)
                            .Select(r => r.State)
                            .Distinct()
                            .Select(s => new FilterItem(s.StateToString(), s.ToString()))
                            .ToList();
        }

        /// <summary>
        /// Sorts before replacing null, so null and empty names both become one empty item. Parent
        /// names null, B, "" and A give the items "", A and B.
        /// </summary>
        private IEnumerable<FilterItem> GetPlansItems()
        {
            return _reserves.Select(r => r.ParentName)
                            .OrderBy(v => v)
                            .Select(r => string.IsNullOrEmpty(r) ? string.Empty : r)
                            .Distinct()
                            .Select(pn => new FilterItem(pn, pn))
                            .ToList();
        }

        /// <summary>
        /// Fonction permettant d'obtenir un IEnumerable de FilterItem contenant les émetteurs des réserves.
        /// </summary>
        private async Task<IEnumerable<FilterItem>> GetIssuerItemsAsync()
        {
            // Runs one user lookup per reserve by issuer key, so reserves that share an issuer are
            // looked up once each.
            var issuers = await _reserves.SelectAsync(r => UsersAccessor.GetUserByKeyAsync(r.Model.GetIssuerKey()));

            // An issuer key with no user becomes an empty name. Names are deduplicated and then
            // sorted, and each name is both label and value.
            return issuers.Select(i => i?.GetUserFullName() ?? string.Empty)
                           .Distinct()
                           .OrderBy(n => n)
                           .Select(n => new FilterItem(n, n)).ToList();
        }

        private async Task<IEnumerable<FilterItem>> GetLastEditorItemsAsync()
        {
            // Unlike issuers, an editor key with no matching user keeps the raw key as its name,
            // so unknown editors stay distinct in the list rather than merging into one empty
            // item.
            Func<string, Task<string>> getLastEditorName = async s =>
            {
                var user = await UsersAccessor.GetUserByKeyAsync(s);
                return user?.GetUserFullName() ?? s;
            };

            // Despite its name, this holds last-editor names, one per reserve.
            var issuers = await _reserves.SelectAsync(r => getLastEditorName(r.Model.LastEditor));

            return issuers.Distinct()
                          .OrderBy(n => n)
                          .Select(n => new FilterItem(n, n)).ToList();
        }

        /// <summary>
        /// Fonction permettant d'obtenir un IEnumerable de FilterItem contenant les prochains intervenants des réserves.
        /// </summary>
        private async Task<IEnumerable<FilterItem>> GetNextContributorItemsAsync()
        {
            // Each reserve's next-contributor value is computed; ToList starts all tasks before
            // WhenAll awaits them.
            var nextContributorsTasks = _reserves.Select(reserve => reserve.Model.GetUserNextContributorStateAsync()).ToList();
            var nextContributors = await Task.WhenAll(nextContributorsTasks).NoSync();

            // Values are deduplicated and sorted on the values themselves. The label is
            // ValueToString and the value is ToString, which matches the NextContributorId source
            // string built from GetObjectValue(...).ToString().
            return nextContributors.Distinct()
                                   .OrderBy(r => r)
                                   .Select(r => new FilterItem(r.ValueToString(), r.ToString())).ToList();
        }

        /// <summary>
        /// Orders reserves by the helper's sort key, not by display text, then keeps the first
        /// occurrence of each display string. Two reserves showing the same text give one item,
        /// placed where the first of them sorts.
        /// </summary>
        private IEnumerable<FilterItem> GetFieldItems(IField field)
        {
            var fieldHelper = ReserveValueHelperFactory.GetHelper(field);
            // Ordering before Distinct keeps the sort-key order in the result, because Distinct
            // preserves first occurrences.
            var res = _reserves.OrderBy(r => fieldHelper.ValueToSort(r.Model))
                    .Select(r => GetReserveFilterFieldValue(r, field))
                    .Distinct()
                    .Select(v => new FilterItem(v.Item1, v.Item2))
                    .ToList();
            return res;
        }

        /// <summary>
        /// Returns items only for DateButoirFieldId; any other field gets an empty list. There is
        /// one item per distinct DateButoirMode, ordered by the field's sort key.
        /// </summary>
        private IEnumerable<DateFilterItem> GetDateButoirFieldItems(IField field)
        {
            var filterItems = new List<DateFilterItem>();
            if (field.Id == "DateButoirFieldId")
            {
                var fieldHelper = ReserveValueHelperFactory.GetHelper(field);

                // Only the Date mode is flagged IsValueDate, so it is the item that pairs with the
                // range from GetDatesForReserves.
                filterItems.AddRange(_reserves
                    .OrderBy(r => fieldHelper.ValueToSort(r.Model))
                    .Select(r => r.DateButoirMode)
                    .Distinct()
                    .Select(m => new DateButoirFilterItem(m, m.ValueToString(), m.ValueToString()) { IsValueDate = m == DateButoirModes.Date })
                    .ToList());
            }

            return filterItems;
        }

        /// <summary>
        /// Produces at most two items: a no-value item if any reserve's string is null or empty,
        /// and a date item if any string parses as a DateTime under the current culture. Reserves
        /// with values empty, empty and one parseable date give both items. If every value is
        /// empty, only the no-value item appears.
        /// </summary>
        private IEnumerable<DateFilterItem> GetDateFieldItems(IField field)
        {
            var filterItems = new List<DateFilterItem>();
            var fieldHelper = ReserveValueHelperFactory.GetHelper(field);
            var reserveFilterFieldValues = _reserves.Select(r => fieldHelper.ValueToString(r.Model)).ToList();
            if (reserveFilterFieldValues.Any(v => string.IsNullOrEmpty(v)))
            {
                // The no-value item carries a null value.
                filterItems.Add(new DateFilterItem(Business.noValue, null));
            }

            if (reserveFilterFieldValues.Any(v => DateTime.TryParse(v, out _)))
            {
                // The date item has an empty value and IsValueDate set; it stands for any date,
                // not for a particular one.
                filterItems.Add(new DateFilterItem(Business.date, string.Empty) { IsValueDate = true });
            }

            return filterItems;
        }

        private (string, string) GetReserveFilterFieldValue(ReserveItemViewModel reserve, IField field)
        {
            var s = ReserveValueHelperFactory.GetHelper(field).ValueToString(reserve.Model);
            return (s, s);
        }

        /// <summary>
        /// Returns the earliest and latest date for a field, or (null, null) when there are no
        /// reserves to measure.
        /// </summary>
        private (DateTime?, DateTime?) GetDatesForReserves(IField field)
        {
            var reservesToFilter = _reserves as IEnumerable<ReserveItemViewModel>;
            (DateTime?, DateTime?) result = (null, null);
            if (field.Id == "DateButoirFieldId")
            {
                // For the deadline field, only reserves in Date mode count, so reserves in other
                // modes do not widen the range.
                reservesToFilter = _reserves.Where(r => r.DateButoirMode == DateButoirModes.Date).ToList();
                if (reservesToFilter.Any())
                {
                    // Truncated with .Date, so the range covers whole days.
                    result.Item1 = reservesToFilter.Min(r => r.DateButoir).Date;
                    result.Item2 = reservesToFilter.Max(r => r.DateButoir).Date;
                }
            }
            else
            {
                if (reservesToFilter.Any())
                {
                    var valueHelper = ReserveValueHelperFactory.GetHelper(field);
                    // A value that is not a DateTime becomes null. The nullable Min and Max skip
                    // nulls and return null only if every value is null. These bounds keep their
                    // time part, unlike the deadline branch.
                    result.Item1 = reservesToFilter.Min(r => valueHelper.GetObjectValue(r.Model) as DateTime?);
                    result.Item2 = reservesToFilter.Max(r => valueHelper.GetObjectValue(r.Model) as DateTime?);
                }
            }

            return result;
        }

        /// <summary>
        /// Range of client-accepted appointment dates. Each reserve contributes the date of its
        /// first appointment in the ClientAccepted state, or null if it has none.
        /// </summary>
        private async Task<(DateTime?, DateTime?)> GetRDVDatesForReservesAsync()
        {
            (DateTime?, DateTime?) result = (null, null);

            var appointments = await Task.WhenAll(_reserves.Select(reserve => reserve.Model.GetReserveAppointmentsAsync()));
            var dates = appointments.Select(apps => apps?.ListAppointment?.FirstOrDefault(app => app.State == AppointmentStateEnum.ClientAccepted))
                                     .Select(appointment => appointment?.Date)
                                     .ToList();

            // Any is true whenever there are reserves, even if every date is null. Min and Max
            // then skip the nulls, so the range stays null when no appointment was accepted.
            if (dates.Any())
            {
                result.Item1 = dates.Min();
                result.Item2 = dates.Max();
            }

            return result;
        }

        /// <summary>
        /// Builds every filter. List order is insertion order, except the next-contributor filter,
        /// which is placed by position afterwards.
        /// </summary>
        public async Task<IEnumerable<FilterViewModelBase>> GetFilterItemsAsync()
        {
            var filters = new List<FilterViewModelBase>
            {
                new StringFilterViewModel("SiteListId", Business.site, isMultiselect: false, isEnabled: IsFilterEnabled("SiteListId"))
                {
                    // The site filter is single-select and its enabled state is fixed here from
                    // the site count at build time.
                    GetDataAsync = async () => await GetSitesItemsAsync(),
                    GetSourceString = r => (r as ReserveItemViewModel).Model.IdRoot
                },
                new StringFilterViewModel("EtatListId", Business.stateTitle, isMultiselect: false, isEnabled: true)
                {
                    GetDataAsync = async () => GetStatesItems(),
                    GetSourceString = r => (r as ReserveItemViewModel).State.ToString()
                },
                new StringFilterViewModel("ModuleListId", Wording.Skeleton.module, isMultiselect: true, isEnabled: IsFilterEnabled("ModuleListId"))
                {
                    GetDataAsync = async () => await GetModulesItems(),
                    GetSourceString = r => (r as ReserveItemViewModel).Model.ReserveModuleId
                },
            };

            // Adds filters only for CustomFields with the ids listed below, for DateFields, and
            // for StringListField or OpenStringListField. Other enabled fields get no filter.
            var formTemplate = await ReferentielHelper.Instance.ReserveFormTemplates.GetCurrentFormTemplateAsync();
            foreach (var field in formTemplate.EnabledFields)
            {
                if (field is CustomField)
                {
                    switch (field.Id)
                    {
                        case "LotFieldId":
                        case "EntrepriseFieldId":
                        case "IntituleFieldId":
                        case "ObservationFieldId":
                        case "EtapeFieldId":
                        case "LocalisationFieldId":
                        case "PriorityFieldId":
                            filters.Add(CreateFieldStringFilterViewModel(field));
                            break;
                        case "DateButoirFieldId":
                            // The deadline filter offers mode items and a range drawn only from
                            // Date-mode reserves.
                            filters.Add(new DateFilterViewModel("DateButoirFieldId", Business.dateTitle)
                            {
                                GetDateDataAsync = async () => GetDatesForReserves(field),
                                GetDataAsync = async () => GetDateButoirFieldItems(field),
                                GetSourceString = r => ReserveValueHelperFactory.GetHelper(field).ValueToString((r as ReserveItemViewModel).Model)
                            });
                            break;
                    }
                }
                else if (field is DateField)
                {
                    // Template date fields use field.Label, while the string filters label
                    // themselves through the helper.
                    filters.Add(new DateFilterViewModel(field.Id, field.Label)
                    {
                        GetDataAsync = async () => GetDateFieldItems(field),
                        GetDateDataAsync = async () => GetDatesForReserves(field),
                        GetSourceString = r => ReserveValueHelperFactory.GetHelper(field).ValueToString((r as ReserveItemViewModel).Model)
                    });
                }
                else if (field is StringListField stringField
                            || field is OpenStringListField openStringField)
                {
                    filters.Add(CreateFieldStringFilterViewModel(field));
                }
            }

            // The source string maps a null ParentName to empty, the same value as the empty item
            // GetPlansItems builds.
            filters.Add(new StringFilterViewModel("PlanListId", Business.planTitle, isMultiselect: true)
            {
                GetDataAsync = async () => GetPlansItems(),
                GetSourceString = r => (r as ReserveItemViewModel).ParentName?.ToString() ?? string.Empty
            });

            // A CustomField with only an Id stands for a reserve value that has no field in the
            // template. The helper obtained for it supplies the label and the per-reserve strings.
            var subcontractorField = new CustomField() { Id = "SubcontractorObservationId" };
            var subcontractorObsFieldHelper = ReserveValueHelperFactory.GetHelper(subcontractorField);

            filters.Add(new StringFilterViewModel(subcontractorField.Id, subcontractorObsFieldHelper.GetLabel(), isMultiselect: true)
            {
                GetDataAsync = async () => GetFieldItems(subcontractorField),
                GetSourceString = r => subcontractorObsFieldHelper.ValueToString((r as ReserveItemViewModel).Model)
            });

            var rdvField = new CustomField() { Id = "RDVFixedId" };
            // Its items come from GetDateFieldItems over rdvField, but its range comes from the
            // accepted appointments, not from GetDatesForReserves.
            filters.Add(new DateFilterViewModel("RDVFixedId", Business.clientAccepted, IsFilterEnabled("RDVFixedId"))
            {
                GetDataAsync = async () => GetDateFieldItems(rdvField),
                GetDateDataAsync = GetRDVDatesForReservesAsync,
                GetSourceString = r => ReserveValueHelperFactory.GetHelper(rdvField).ValueToString((r as ReserveItemViewModel).Model)
            });

            // Items are issuer full names, with an empty name for unknown issuers.
            filters.Add(new StringFilterViewModel("IssuerId", Business.issuer, isMultiselect: true)
            {
                GetDataAsync = async () => await GetIssuerItemsAsync(),
                GetSourceString = r => ReserveValueHelperFactory.GetHelper(new CustomField() { Id = "IssuerId" }).ValueToString((r as ReserveItemViewModel).Model)
            });

            // Present only when the template enabled EntrepriseFieldId; otherwise null.
            var entrepriseFilter = filters.FirstOrDefault(filter => filter.FilterId == "EntrepriseFieldId");

            var intervenantFilter = new StringFilterViewModel("NextContributorId", Business.nextContributor, isMultiselect: true)
            {
                GetDataAsync = async () => await GetNextContributorItemsAsync(),
                GetSourceString = r => ReserveValueHelperFactory.GetHelper(new CustomField() { Id = "NextContributorId" }).GetObjectValue((r as ReserveItemViewModel).Model).ToString()
            };

            // Add NextContributor filter right after Enterprise filter
            if (entrepriseFilter != null)
            {
                // If the company filter sits at index 5, the contributor filter goes to index 6
                // and every later filter shifts by one.
                filters.Insert(filters.IndexOf(entrepriseFilter) + 1, intervenantFilter);
            }
            else
            {
                filters.Add(intervenantFilter);
            }

            // The creation, correction, validation and edition date filters all follow the same
            // pattern: a synthetic field, a helper for its label and strings, the
            // GetDateFieldItems items, and the GetDatesForReserves range.
            var creationDateField = new CustomField() { Id = "CreationDateId" };
            var creationDateFieldHelper = ReserveValueHelperFactory.GetHelper(creationDateField);
            filters.Add(new DateFilterViewModel(creationDateField.Id, creationDateFieldHelper.GetLabel())
            {
                GetDataAsync = async () => GetDateFieldItems(creationDateField),
                GetDateDataAsync = async () => GetDatesForReserves(creationDateField),
                GetSourceString = r => creationDateFieldHelper.ValueToString((r as ReserveItemViewModel).Model)
            });

            var correctionDateField = new CustomField() { Id = "CorrectionDateId" };
            var correctionDateFieldHelper = ReserveValueHelperFactory.GetHelper(correctionDateField);
            filters.Add(new DateFilterViewModel(correctionDateField.Id, correctionDateFieldHelper.GetLabel())
            {
                GetDataAsync = async () => GetDateFieldItems(correctionDateField),
                GetDateDataAsync = async () => GetDatesForReserves(correctionDateField),
                GetSourceString = r =>
                {
                    string dateString = correctionDateFieldHelper.ValueToString((r as ReserveItemViewModel).Model);
                    // An empty string becomes null, the same value the no-value item from
                    // GetDateFieldItems carries.
                    return string.IsNullOrEmpty(dateString) ? null : dateString;
                }
            });

            var validationDateField = new CustomField() { Id = "ValidationDateId" };
            var validationDateFieldHelper = ReserveValueHelperFactory.GetHelper(validationDateField);
            filters.Add(new DateFilterViewModel(validationDateField.Id, validationDateFieldHelper.GetLabel())
            {
                GetDataAsync = async () => GetDateFieldItems(validationDateField),
                GetDateDataAsync = async () => GetDatesForReserves(validationDateField),
                GetSourceString = r =>
                {
                    string dateString = validationDateFieldHelper.ValueToString((r as ReserveItemViewModel).Model);
                    // Same empty-to-null mapping as the correction date filter.
                    return string.IsNullOrEmpty(dateString) ? null : dateString;
                }
            });

            var editionDateField = new CustomField() { Id = "EditionDateId" };
            var editionDateFieldHelper = ReserveValueHelperFactory.GetHelper(editionDateField);
            filters.Add(new DateFilterViewModel(editionDateField.Id, editionDateFieldHelper.GetLabel())
            {
                GetDataAsync = async () => GetDateFieldItems(editionDateField),
                GetDateDataAsync = async () => GetDatesForReserves(editionDateField),
                GetSourceString = r => editionDateFieldHelper.ValueToString((r as ReserveItemViewModel).Model)
            });

            // Last-editor items fall back to raw keys for unknown users, while this source string
            // comes from the LastEditorId helper.
            filters.Add(new StringFilterViewModel("LastEditorId", Business.defectLastEditor, isMultiselect: true)
            {
                GetDataAsync = async () => await GetLastEditorItemsAsync(),
                GetSourceString = r => ReserveValueHelperFactory.GetHelper(new CustomField() { Id = "LastEditorId" }).ValueToString((r as ReserveItemViewModel).Model)
            });

            // Reminder items are the distinct helper strings for RemindersId, sorted by the
            // helper's sort key through GetFieldItems.
            var remindersField = new CustomField() { Id = "RemindersId" };
            var remindersObsFieldHelper = ReserveValueHelperFactory.GetHelper(remindersField);

            filters.Add(new StringFilterViewModel(remindersField.Id, remindersObsFieldHelper.GetLabel(), isMultiselect: true)
            {
                GetDataAsync = async () => GetFieldItems(remindersField),
                GetSourceString = r => remindersObsFieldHelper.ValueToString((r as ReserveItemViewModel).Model)
            });

            return filters;
        }

        /// <summary>
        /// Filtering is delegated to FiltersHelper, and the result is always reordered by reserve
        /// Number and materialized, whatever order the source had.
        /// </summary>
        public IEnumerable<ReserveItemViewModel> ApplyFiltersToReserves(IEnumerable<ReserveItemViewModel> source, IEnumerable<FilterViewModelBase> filters)
        {
            return FiltersHelper.ApplyFiltersToElements(source, filters)
                .OrderBy(r => r.Number)
                .ToList();
        }
    }
}
