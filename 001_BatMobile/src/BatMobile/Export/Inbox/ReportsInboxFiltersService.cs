/*
 * Describes the report inbox's five filters and computes the choices each one offers.
 * GetFilterItemsAsync builds view models for site, export date and export type, which read
 * pipelines, and for format and status, which read jobs. Each view model gets a GetDataAsync that
 * reads the view model's current AvailablePipelines when called. It also gets a GetSourceString
 * that turns an element into the string matched against the selected values. FilterCategories
 * groups the ids into pipeline and job levels, and GetFiltersByCategory uses it to pick the
 * filters for one level.
 */
using BatMobile.Export.Jobs;
using BatMobile.Export.Options;
using BatMobile.SDK.Controls.Filters;
using BatMobile.Site;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Utils;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Export.Inbox
{
    public class ReportsInboxFiltersService
    {
        // Declare filter categories
        public const string JobFiltersCategory = "Job_ReportsInboxFilters";
        public const string PipelineFiltersCategory = "Pipeline_ReportsInboxFilters";

        //Declare filter id's
        public const string SiteFilterId = "ReportsInboxFilter_Pipeline_Context";
        public const string ExportDateFilterId = "ReportsInboxFilter_Pipeline_ExportDate";
        public const string ExportTypeFilterId = "ReportsInboxFilter_Pipeline_ExportType";
        public const string FormatFilterId = "ReportsInboxFilter_Job_Format";
        public const string StatusFilterId = "ReportsInboxFilter_Job_Status";

        /// <summary>
        /// A filter id missing from both lists is never returned by GetFiltersByCategory, so it is
        /// applied at neither level.
        /// </summary>
        public static readonly Dictionary<string, IEnumerable<string>> FilterCategories = new Dictionary<string, IEnumerable<string>>
        {
            { PipelineFiltersCategory, new List<string> { SiteFilterId, ExportDateFilterId, ExportTypeFilterId } },
            { JobFiltersCategory, new List<string> { FormatFilterId, StatusFilterId } }
        };

        private ReportsInboxViewModel _inboxViewModel;

        public ReportsInboxFiltersService(ReportsInboxViewModel inboxVM)
        {
            _inboxViewModel = inboxVM;
        }

        //Site Filter
        private async Task<IEnumerable<FilterItem>> GetContextItemsAsync()
        {
            // Root ids are deduplicated first; only those starting with SiteModel.Prefix are
            // loaded as sites, and any other root yields no choice.
            var items = _inboxViewModel.AvailablePipelines.Select(ap => ap.Model.IdRoot).Distinct().ToList();
            var sites = await LazySerialization.GetBulkAsync<SiteModel>(items.Where(item => item.StartsWith(SiteModel.Prefix)).ToList()).NoSync();

            var taskSiteInfos = sites.Select(site => site.GetSiteInfosAsync()).ToList();
            // Site infos are requested for all sites at once and awaited together rather than one
            // after another.
            var siteInfosList = await Task.WhenAll(taskSiteInfos);

            // Labels are site names, sorted alphabetically; the value is IdRoot, the same string
            // the site filter's GetSourceString reads from a pipeline.
            return siteInfosList.Select(siteInfo => new FilterItem(siteInfo.Name, siteInfo.IdRoot)).OrderBy(site => site.Label).ToList();
        }

        //Export date Filter
        private IEnumerable<DateFilterItem> GetExportDateItems() => new DateFilterItem(Wording.Business.date, string.Empty) { IsValueDate = true }.AsEnumerable();

        /// <summary>
        /// Min and Max throw on an empty sequence, so this may only run when at least one pipeline
        /// exists.
        /// </summary>
        private (DateTime Min, DateTime Max) GetExportDateData() => (_inboxViewModel.AvailablePipelines.Min(ap => ap.Model.Date), _inboxViewModel.AvailablePipelines.Max(ap => ap.Model.Date));

        //Export type Filter
        private IEnumerable<FilterItem> GetExportTypeItems() => _inboxViewModel.AvailablePipelines
            .Select(ap => ap.Model.ExportType)
            .GroupBy(et => et.GetValueToString())
            .Select(g => g.First())
            .Select(et => new FilterItem(et.GetValueToString(), et.GetValueToString()))
            .ToList();

        //Format Filter
        private IEnumerable<FilterItem> GetFormatItems() => _inboxViewModel.AvailablePipelines
            .SelectMany(ap => ap.GetAvailableJobs())
            .Select(job => job.Model.FileFormat)
            .Distinct()
            .Select(ff => new FilterItem(ff.ValueToString(), ff.ToString()))
            .ToList();

        //Status Filter
        private IEnumerable<FilterItem> GetStatusItem() => _inboxViewModel.AvailablePipelines
            .SelectMany(ap => ap.GetAvailableJobs())
            .Select(job => job.Model.ExportStatus.ValueToFilterString())
            .Distinct()
            .Select(es => new FilterItem(es, es))
            .ToList();

        /// <summary>
        /// Each call builds new view model instances, and their choices are computed lazily. Export
        /// types are deduplicated by display string, so two types with the same label give one
        /// item. Pending and Running share one filter string, so status offers a single choice for
        /// both.
        /// </summary>
        public async Task<IEnumerable<FilterViewModelBase>> GetFilterItemsAsync()
        {
            return new List<FilterViewModelBase>
            {
                new StringFilterViewModel(SiteFilterId, Wording.Business.site, false)
                {
                    // The choice values here are IdRoot strings, matching GetSourceString below so
                    // a selected site compares equal to its pipelines.
                    GetDataAsync = async () => await GetContextItemsAsync(),
                    GetSourceString = (p) => (p as ExportPipelineViewModelBase).Model.IdRoot
                },

                new DateFilterViewModel( ExportDateFilterId, Wording.Business.exportDate )
                {
                    GetDataAsync = async () => GetExportDateItems(),
                    GetDateDataAsync = async () => {
                        // With no pipelines the date range is (null, null) instead of letting
                        // GetExportDateData throw.
                        if (!_inboxViewModel.AvailablePipelines.Any())
                            return (null, null);
                        var data = this.GetExportDateData();
                        return (data.Min, data.Max);
                    },
                    GetSourceString = (p) => (p as ExportPipelineViewModelBase).Model.Date.ToString()
                },

                new StringFilterViewModel(ExportTypeFilterId, Wording.Business.reportKind, false)
                {
                    GetDataAsync = async () => GetExportTypeItems(),
                    GetSourceString = (p) => (p as ExportPipelineViewModelBase).Model.ExportType.GetValueToString()
                },

                new StringFilterViewModel(FormatFilterId, Wording.Business.reportFormatTitle, false)
                {
                    GetDataAsync = async () => GetFormatItems(),
                    GetSourceString = (j) => (j as ExportJobViewModel).Model.FileFormat.ToString()
                },

                new StringFilterViewModel(StatusFilterId, Wording.Business.status, false)
                {
                    GetDataAsync = async () => GetStatusItem(),
                    GetSourceString = (j) => (j as ExportJobViewModel).Model.ExportStatus.ValueToFilterString()
                }
            };
        }

        /// <summary>
        /// An unknown category gives an empty list rather than an error; e.g. JobFiltersCategory
        /// returns the format and status filters in the order they appear in the input.
        /// </summary>
        public IEnumerable<FilterViewModelBase> GetFiltersByCategory(IEnumerable<FilterViewModelBase> filters, string category)
        {
            var filtersByCategory = !FilterCategories.ContainsKey(category)
            ? new List<string>()
            : FilterCategories[category];

            return filters.Where(f => filtersByCategory.Contains(f.FilterId)).ToList();
        }
    }
}
