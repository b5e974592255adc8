/*
 * Holds the shared state for moving between an audit elements list and another view of one site
 * part. That state is the site, the part and the access service, plus the list's current columns,
 * filters and search word. SwitchToAuditElementsListCommand runs SwitchToElementsAsync, which
 * builds an AuditElementsListViewModel around this switcher and navigates to its page. Subclasses
 * supply SwitchToAltViewAsync for the other direction.
 */
using BatMobile.Site.Audit.Elements.ElementsList.Columns;
using BatMobile.Site.Decoupage.Model;
using BatMobile.SDK.Controls.DataList;
using BatMobile.SDK.Controls.Filters;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements.ElementsList
{
    /// <summary>
    /// Switch to audit elements list used to avoid to create file with such similar code
    /// </summary>
    public abstract class AuditElementsListSwitcher
    {
        protected readonly SiteModel _site;
        protected readonly PartBaseModel _partBase;
        protected readonly AuditAccessService _auditAccessService;

        public abstract Task SwitchToAltViewAsync();
        public virtual string SwitchIcon => '\ue196'.ToString();
        public virtual FontAwesomeTypes SwitchIconFontType => FontAwesomeTypes.Solid;
        /// <summary>
        /// Defaults to the part's id; the plan switcher replaces it with the plan id.
        /// </summary>
        public virtual string NavigationId => _partBase.Id;
        public List<AuditElementListItemViewModel> ListItemsVM { get; set; }
        public ColumnsInfos ColumnsInfos { get; set; }

        /// <summary>
        /// The searching word string value
        /// </summary>
        public string SearchingWord { get; set; }

        /// <summary>
        /// A null or empty word both count as not searching, so Reset clears the search.
        /// </summary>
        public bool IsSearching => !string.IsNullOrEmpty(SearchingWord);

        /// <summary>
        /// Filters and ColumnsInfos are null until UpdateData runs and again after Reset, so these
        /// report false then.
        /// </summary>
        public bool IsFiltering => Filters?.IsFiltering ?? false;
        public bool IsSorting => ColumnsInfos?.IsSorting ?? false;

        public bool IsChangingVisualization => IsSearching || IsSorting || IsFiltering;

        public FiltersViewModel Filters { get; set; }

        public MutexAsyncCommand SwitchToAuditElementsListCommand { get; set; }

        protected AuditElementsListSwitcher(SiteModel site, PartBaseModel partBase, AuditAccessService accessService)
        {
            _site = site;
            _partBase = partBase;
            _auditAccessService = accessService;
            ListItemsVM = new List<AuditElementListItemViewModel>();
            SwitchToAuditElementsListCommand = new MutexAsyncCommand(SwitchToElementsAsync);
        }

        public virtual Task SwitchToElementsAsync()
        {
            var auditViewModel = new AuditElementsListViewModel(_site, _auditAccessService, this);
            var navigationPage = new AuditElementsListPage(auditViewModel, true);
            return AppViewModel.Instance.NavigateAsync(navigationPage);
        }

        public PartBaseModel GetParent() => _partBase;

        /// <summary>
        /// Builds a new ColumnsInfos on each call instead of changing the current one.
        /// </summary>
        public void UpdateData(IEnumerable<DataListColumn> columns, FiltersViewModel filters, string searchWord)
        {
            ColumnsInfos = new ColumnsInfos(columns);
            Filters = filters;
            SearchingWord = searchWord;
        }

        public void Reset()
        {
            ColumnsInfos = null;
            Filters = null;
            SearchingWord = null;
        }
    }
}
