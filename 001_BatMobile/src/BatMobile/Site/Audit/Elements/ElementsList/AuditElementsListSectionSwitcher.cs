/*
 * Lets an audit elements list tied to a section switch over to that section's view. It keeps the
 * tile resolver it was given at construction. On SwitchToAltViewAsync it wraps the base's part as
 * a section in an AuditSectionViewModel and navigates to a SectionPage.
 */
using BatMobile.Site.Decoupage;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Decoupage.View;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements.ElementsList
{
    /// <summary>
    /// Switch to audit elements list used in sections
    /// </summary>
    public class AuditElementsListSectionSwitcher : AuditElementsListSwitcher
    {
        /// <summary>
        /// Only passed on to AuditSectionViewModel when the section view is built.
        /// </summary>
        private IDecoupageResolver<DecoupageBaseTileViewModel> _tileFactory;

        public AuditElementsListSectionSwitcher(SiteModel site, SectionBaseModel section, AuditAccessService accessService, IDecoupageResolver<DecoupageBaseTileViewModel> tileFactory) :
            base(site, section, accessService)
        {
            _tileFactory = tileFactory;
        }

        public override async Task SwitchToAltViewAsync()
        {
            // The cast gives back a section here, because the constructor takes a SectionBaseModel
            // and passes it to the base as the part. A null section would stay null.
            SectionPage page = new SectionPage(new AuditSectionViewModel(_site, _partBase as SectionBaseModel, _auditAccessService, _tileFactory));
            await AppViewModel.Instance.NavigateAsync(page);
        }
    }
}
