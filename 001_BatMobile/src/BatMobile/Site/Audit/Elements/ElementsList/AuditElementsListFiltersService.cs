/*
 * Builds the column filters for an audit element list and applies them to the rows.
 * SetAuditElements stores the element list that every item-building helper reads. Each filter
 * pairs a GetDataAsync callback with a GetSourceStringAsync callback. GetDataAsync lists the
 * distinct choices found across that list. GetSourceStringAsync computes the same kind of string
 * for one row, so selected items can be matched against it. SetAuditElements must run before any
 * GetDataAsync callback, because those helpers enumerate _auditElements directly.
 * ApplyFiltersToAuditElementsAsync hands matching to FiltersHelper and then sorts the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.FormTemplates.Audit;
using BatMobile.SDK.Controls.Filters;
using BatMobile.SDK.Controls.Filters.Filter;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Audit.FormTemplates.Composition;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve.Forms;
using BatMobile.Skeleton.Users;
using BatMobile.Skeleton.Utils;
using BatMobile.Utils;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Fields.Custom;
using SolbeRia.Forms.Core.Fields.Dates;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Audit.Elements.ElementsList
{
    public class AuditElementsListFiltersService
    {
        protected readonly AuditAccessService _auditAccessService;
        /// <summary>
        /// Element list shared by all item helpers. It is read again each time a callback runs, so
        /// calling SetAuditElements later changes the choices offered even by filter view models
        /// that were built earlier.
        /// </summary>
        protected IEnumerable<AuditElementItemViewModel> _auditElements;

        public AuditElementsListFiltersService(AuditAccessService auditAccessService)
        {
            _auditAccessService = auditAccessService;
        }

        /// <summary>
        /// Joins the group names with "/" in list order; for example, groups A, B and C give
        /// "A/B/C". A null or empty tree gives an empty string. Both the group items and the group
        /// row source string use it, so their values line up.
        /// </summary>
        public static string GetGroupsName(List<AuditFormTemplateGroup> templateTree)
        {
            var groupsName = string.Empty;
            if (templateTree != null && templateTree.Any())
            {
                groupsName = templateTree.First().Name;
                foreach (var templateGroup in templateTree.Skip(1).ToList())
                    groupsName += $"/{templateGroup.Name}";
            }

            return groupsName;
        }

        public void SetAuditElements(IEnumerable<AuditElementItemViewModel> elements)
        {
            _auditElements = elements;
        }

        /// <summary>
        /// The row source string is empty when the row's own template does not enable this field.
        /// GetAuditElementFilterFieldValue applies the same rule, so such rows match the empty item
        /// it produces.
        /// </summary>
        private StringFilterViewModel CreateFieldStringFilterViewModel(IField field)
        {
            var filterVm = new StringFilterViewModel(
                field.Id,
                ValueHelperFactory.GetHelper(field).GetLabel(), true, true)
            {
                GetDataAsync = async () => await GetFieldItemsAsync(field),
                GetSourceStringAsync = async r =>
                {
                    var element = (r as AuditElementItemViewModel).Model;
                    var template = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(element.AuditFormTemplateId).NoSync();
                    return template.EnabledFields.Any(f => string.Equals(f.Id, field.Id)) ? ValueHelperFactory.GetHelper(field).ValueToString(element) : string.Empty;
                }
            };

            return filterVm;
        }

        /// <summary>
        /// Elements are ordered by the field's sort key before their values are resolved.
        /// Task.WhenAll keeps that order, and Distinct keeps the first occurrence. As a result, the
        /// items come out in the sort order of the first element that carries each value.
        /// </summary>
        private async Task<IEnumerable<FilterItem>> GetFieldItemsAsync(IField field)
        {
            var fieldHelper = ValueHelperFactory.GetHelper(field);
            var values = await Task.WhenAll(_auditElements
                .OrderBy(r => fieldHelper.ValueToSort(r.Model))
                .Select(r =>
                    GetAuditElementFilterFieldValue(r, field)));
            return values.Distinct().Select(v => new FilterItem(v.filterViewModel, v.filterModel)).ToList();
        }

        /// <summary>
        /// The same string serves as both label and value, so a selected item compares directly
        /// with the row source string.
        /// </summary>
        private async Task<(string filterViewModel, string filterModel)> GetAuditElementFilterFieldValue(AuditElementItemViewModel element, IField field)
        {
            var template = await AuditFormTemplateAccessor.GetAuditFormTemplateAsync(element.Model.AuditFormTemplateId).NoSync();
            var value = template.EnabledFields.Any(f => string.Equals(f.Id, field.Id)) ? ValueHelperFactory.GetHelper(field).ValueToString(element.Model) : string.Empty;
            return (value, value);
        }

        /// <summary>
        /// Gives at most two items for a DateField. One is a "no value" item, added when any
        /// element's string is null. The other is a date item, added when any string parses as a
        /// DateTime. Any other field type gives an empty list.
        /// </summary>
        private IEnumerable<DateFilterItem> GetDateFieldItems(IField field)
        {
            var dateFilterItems = new List<DateFilterItem>();
            if (field is DateField)
            {
                var fieldHelper = ValueHelperFactory.GetHelper(field);
                var values = _auditElements.Select(r => fieldHelper.ValueToString(r.Model)).ToList();

                if (values.Any(v => v == null))
                    dateFilterItems.Add(new DateFilterItem(BatMobile.Wording.Business.noValue, (string) null));

                if (values.Any(v => DateTime.TryParse(v, out _)))
                    dateFilterItems.Add(new DateFilterItem(BatMobile.Wording.Business.date, string.Empty) {IsValueDate = true});
            }

            return dateFilterItems;
        }

        /// <summary>
        /// Returns the earliest and latest value of a date field across the elements, both null
        /// when there are no elements. Null values are skipped by Min and Max over nullable dates,
        /// so the bounds stay null only when every value is null.
        /// </summary>
        private (DateTime? startDate, DateTime? endDate) GetDatesForElement(IField field)
        {
            var elements = _auditElements;
            var dates = (startDate: (DateTime?) null, endDate: (DateTime?) null);

            switch (field)
            {
                // Custom fields get no bounds; this case is tested before the DateField case.
                case CustomField _:
                    break;
                case DateField _:
                    if (elements.Any())
                    {
                        dates.startDate = elements.Min(r =>
                            (DateTime?) ValueHelperFactory.GetHelper(field).GetObjectValue(r.Model));

                        dates.endDate = elements.Max(r =>
                            (DateTime?) ValueHelperFactory.GetHelper(field).GetObjectValue(r.Model));
                    }

                    break;
            }

            return dates;
        }

        /// <summary>
        /// Creation date offers only a single date item; the range bounds come from
        /// GetCreationDatesForElement.
        /// </summary>
        private IEnumerable<DateFilterItem> GetCreationDateItems()
        {
            return new DateFilterItem(BatMobile.Wording.Business.date, string.Empty) {IsValueDate = true}.AsEnumerable();
        }

        private (DateTime? startDate, DateTime? endDate) GetCreationDatesForElement()
        {
            var dates = (startDate: (DateTime?) null, endDate: (DateTime?) null);
            // This guard keeps both bounds null for an empty list instead of calling Min or Max on
            // no elements.
            if (_auditElements.Any())
            {
                dates.startDate = _auditElements.Min(r => r.Model.CreationDate);
                dates.endDate = _auditElements.Max(r => r.Model.CreationDate);
            }

            return dates;
        }

        /// <summary>
        /// Each distinct template id is loaded once, with all loads run concurrently. Items are
        /// labelled with the template name and valued with its id, which matches the form row
        /// source string, then sorted by label.
        /// </summary>
        private async Task<IEnumerable<FilterItem>> GetAuditFormTemplateItems()
        {
            var templatesTask = _auditElements
                .Select(r => r.Model.AuditFormTemplateId)
                .Distinct()
                .Select(id => AuditFormTemplateAccessor.GetAuditFormTemplateAsync(id));

            var templates = await Task.WhenAll(templatesTask);

            return templates
                .Select(m => new FilterItem(m.GetName(), m.Id))
                .OrderBy(f => f.Label)
                .ToList();
        }

        /// <summary>
        /// Each label is resolved through the element's own template, so the same state id can
        /// yield different labels in different templates. Deduplication happens on the label, not
        /// on the id.
        /// </summary>
        private IEnumerable<FilterItem> GetAuditStatesItems()
        {
            return _auditElements
                .Select(ae => ae.GetAuditFormTemplate().GetColorStatusFromId(ae.Model.StateId).Label)
                .Distinct()
                .Select(value => new FilterItem(value, value))
                .OrderBy(f => f.Label)
                .ToList();
        }

        /// <summary>
        /// Types keep first-seen order and are not sorted, unlike the form and state items.
        /// </summary>
        private IEnumerable<FilterItem> GetAuditTypeItems()
        {
            var uniqueTypes = _auditElements
                .Select(auditElement => auditElement.Model.GetFormTypeFromElement().TypeToString())
                .Distinct()
                .ToList();
            return uniqueTypes.Select(type => new FilterItem(type, type)).ToList();
        }

        /// <summary>
        /// The parent plan is fetched once per element, not per distinct plan. A missing plan
        /// becomes an empty label, matching the ?? string.Empty in the plan row source string.
        /// </summary>
        private async Task<IEnumerable<FilterItem>> GetAuditPlanItems()
        {
            var parentPlanList = await Task
                .WhenAll(_auditElements.Select(auditElement => auditElement.Model.GetParentPlanAsync()));

            var plansLabel = parentPlanList.Select((PlanModel plan) => plan?.Label ?? string.Empty)
                .Distinct()
                .ToList();

            return plansLabel.Select(planLabel => new FilterItem(planLabel, planLabel)).ToList();
        }

        /// <summary>
        /// One template tree is loaded per element, and the joined names are then deduplicated.
        /// </summary>
        private async Task<IEnumerable<FilterItem>> GetAuditGroupItems()
        {
            var templateTreeList = await Task
                .WhenAll(_auditElements
                    .Select(auditElement =>
                        AuditCompositionServices.GetTemplateTreeAsync(auditElement.GetAuditFormTemplate())));

            var groups = templateTreeList
                .Select(templateTree => GetGroupsName(templateTree))
                .Distinct()
                .ToList();

            return groups.Select(group => new FilterItem(group, group)).ToList();
        }

        /// <summary>
        /// DefaultIfEmpty makes an empty list give 0, so Max does not run on an empty sequence; the
        /// result is the upper bound of the number range.
        /// </summary>
        private int GetMaxNumberForElements()
        {
            return _auditElements.Select(ae => ae.Model.Number).DefaultIfEmpty().Max();
        }

        /// <summary>
        /// Users are looked up once per distinct issuer key. An unknown user becomes an item with
        /// an empty label and an empty value. The item value is the user key, which is compared
        /// with the row's IssuerName.
        /// </summary>
        private async Task<IEnumerable<FilterItem>> GetIssuerItems()
        {
            var issuerNames = _auditElements.Select(r => r.Model.IssuerName).Distinct().ToList();
            var issuerTasks = issuerNames.Select(iss => UsersAccessor.GetUserByKeyAsync(iss));
            var issuers = (await Task.WhenAll(issuerTasks)).Distinct();

            return issuers
                .Select(i => new FilterItem(i?.GetUserFullName() ?? string.Empty, i?.UserKey ?? string.Empty))
                .OrderBy(f => f.Label)
                .ToList();
        }

        /// <summary>
        /// The filters are built in a fixed order: number, form, type, plan, group, measure and
        /// state. Next come the selected custom-field filters, then creation date and issuer. The
        /// measure range sets no callbacks.
        /// </summary>
        public async Task<IEnumerable<FilterViewModelBase>> GetFilterItemsAsync()
        {
            var filters = new List<FilterViewModelBase>
            {
                new RangeFilterViewModel("AuditListColumn_Number", BatMobile.Wording.Skeleton.numberUppercase, true, true)
                {
                    // Rows that are not AuditElementListItemViewModel give an empty string,
                    // through the null-conditional.
                    GetMaxValueAsync = async () => GetMaxNumberForElements(),
                    GetSourceStringAsync = async r => (r as AuditElementListItemViewModel)?.Model.Number.ToString() ?? string.Empty,
                },
                new StringFilterViewModel("AuditListColumn_AuditForm", BatMobile.Wording.Audit.formTitle, true, true)
                {
                    GetDataAsync = async () => await GetAuditFormTemplateItems(),
                    GetSourceStringAsync = async r => (r as AuditElementItemViewModel).GetAuditFormTemplate().Id ,
                },
                new StringFilterViewModel("AuditListColumn_Type", BatMobile.Wording.Audit.type, true, true)
                {
                    GetDataAsync = async () => GetAuditTypeItems(),
                    GetSourceStringAsync = async r => (r as AuditElementItemViewModel).Model.GetFormTypeFromElement().TypeToString(),
                },
                new StringFilterViewModel("AuditListColumn_Plan", BatMobile.Wording.Business.planTitle, true, true)
                {
                    GetDataAsync = async () => await GetAuditPlanItems(),
                    GetSourceStringAsync = async r => (await (r as AuditElementItemViewModel).Model.GetParentPlanAsync())?.Label ?? string.Empty,
                },
                new StringFilterViewModel("AuditListColumn_Group", BatMobile.Wording.Audit.group, true, true)
                {
                    GetDataAsync = async () => await GetAuditGroupItems(),
                    GetSourceStringAsync = async r => GetGroupsName(await AuditCompositionServices.GetTemplateTreeAsync((r as AuditElementItemViewModel).GetAuditFormTemplate()))
                },
                new RangeFilterViewModel("AuditListColumn_Measure", BatMobile.Wording.Audit.measure, true, false),
                new StringFilterViewModel("AuditListColumn_State", BatMobile.Wording.Audit.statusTitle, true, true)
                {
                    GetDataAsync = async () => GetAuditStatesItems(),
                    GetSourceStringAsync =
                        async r => r is AuditElementItemViewModel ae
                            ? ae.GetAuditFormTemplate().GetColorStatusFromId(ae.Model.StateId).Label
                            : string.Empty
                },
            };

            // Which custom-field filters exist is decided by the initial template's enabled
            // fields, in that template's order. Per-row values still check each element's own
            // template.
            var formTemplate = await AuditFormTemplateAccessor.GetInitialAuditFormTemplateAsync().NoSync();
            foreach (var field in formTemplate.EnabledFields)
            {
                if (field is CustomField)
                {
                    // Only these six custom field ids get a filter; other enabled custom fields
                    // and all non-custom fields are skipped.
                    switch (field.Id)
                    {
                        case "LotFieldId":
                        case "EntrepriseFieldId":
                        case "IntituleFieldId":
                        case "ObservationFieldId":
                        case "LocalisationFieldId":
                        case "EtapeFieldId":
                            filters.Add(CreateFieldStringFilterViewModel(field));
                            break;
                    }
                }
            }

            filters.Add(new DateFilterViewModel("AuditListColumn_CreationDate", BatMobile.Wording.Audit.creationDate, true, true)
            {
                GetDateDataAsync = async () => GetCreationDatesForElement(),
                GetDataAsync = async () => GetCreationDateItems(),
                GetSourceStringAsync = async r => (r as AuditElementItemViewModel).Model.CreationDate.ToString("d"),
            });

            filters.Add(new StringFilterViewModel("AuditListColumn_IssuerName", BatMobile.Wording.Business.issuer, true, true)
            {
                GetDataAsync = async () => await GetIssuerItems(),
                GetSourceStringAsync = async r => (r as AuditElementItemViewModel).Model.IssuerName,
            });
            return filters;
        }

        /// <summary>
        /// Filtered rows are sorted by ascending Number and materialized into a list, so callers
        /// get a stable order whatever FiltersHelper returns.
        /// </summary>
        public async Task<IEnumerable<AuditElementItemViewModel>> ApplyFiltersToAuditElementsAsync(IEnumerable<AuditElementItemViewModel> source, IEnumerable<FilterViewModelBase> filters)
        {
            var sourceFiltered = await FiltersHelper.ApplyFiltersToElementsAsync(source, filters);
            return sourceFiltered.OrderBy(r => r.Model.Number).ToList();
        }
    }
}
