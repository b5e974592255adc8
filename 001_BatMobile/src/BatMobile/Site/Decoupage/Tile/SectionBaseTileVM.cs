/*
 * Base tile for a section that shows no description and, when opened, builds the section view
 * model for the current access service, passing on its tile resolver, and navigates to a section
 * page.
 */
using System.Threading.Tasks;

using BatMobile.Site.Audit;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Reserve;

namespace BatMobile.Site.Decoupage.Tile
{
    public abstract class SectionBaseTileVM : PartBaseTileVM
    {
        /// <summary>
        /// Resolver handed on unchanged to the section view model built in OpenAsync.
        /// </summary>
        protected IDecoupageResolver<DecoupageBaseTileViewModel> _tileFactory;

        public SectionBaseModel Section => _iIllustratedDoc as SectionBaseModel;

        #region Misc

        public override string Description => string.Empty;

        #endregion Misc

        public SectionBaseTileVM(SectionBaseModel item, SiteModel chantier, IAccessService accessService, IDecoupageResolver<DecoupageBaseTileViewModel> tileFactory)
            : base(item, chantier, accessService)
        {
            _tileFactory = tileFactory;
        }

        public override async Task OpenAsync()
        {
            SectionViewModelBase sectionVM=null;
            if (_accessService is ReserveAccessServiceBase rasb)
            {
                sectionVM = new ReservesSectionViewModel(Site, Section, rasb, _tileFactory);
            }
            // The audit branch runs last, so it wins if a service is both kinds; any other service
            // leaves the view model null and nothing opens.
            if (_accessService is AuditAccessService aas)
            {
                sectionVM = new AuditSectionViewModel(Site, Section, aas, _tileFactory);
            }

            if (sectionVM != null)
            {
                var page = new SectionPage(sectionVM);
                await AppViewModel.Instance.NavigateAsync(page, true, true, null);
            }
        }
    }
}
