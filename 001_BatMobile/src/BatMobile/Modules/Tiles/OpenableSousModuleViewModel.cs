/*
 * Opens the detail screen for a module tile on a site. When the command runs, the code checks
 * whether the tile's model is a reserve module or an audit module. It then builds the matching
 * access service, section view model and tile resolver from the stored site and root zone. Finally
 * it wraps the section in a page and navigates to it.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Site;
using BatMobile.Site.Audit;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Tile;
using BatMobile.Site.Decoupage.View;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.ReserveModules;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Modules.Tiles
{
    public class OpenableSousModuleViewModel : SousModuleViewModel
    {
        /// <summary>
        /// Site and root zone kept from construction and handed to each section view model and tile
        /// resolver that OpenAsync builds.
        /// </summary>
        protected SiteModel _site;
        protected ZoneModel _rootZone;
        
        public MutexAsyncCommand OpenCommand { get; set; }

        public OpenableSousModuleViewModel(
            IModule module, 
            SiteModel site, 
            ZoneModel rootZone)
            : base(module)
        {
            this._site = site;
            this._rootZone = rootZone;
            // The command runs OpenAsync, so the site and zone must be set before this.
            this.OpenCommand = new MutexAsyncCommand (OpenAsync);
        }

        protected async Task OpenAsync ()
        {
            // Stays null when the model is neither a reserve nor an audit module, and then no page
            // is opened.
            SectionViewModelBase sectionVM = null;

            if (this.Model is ReserveModule) 
            {
                ReserveModule reserveModule = this.Model as ReserveModule;

                // A default reserve module gets its service from its inner Module; any other
                // reserve module gets a new ReserveModuleAccessService.
                ReserveAccessServiceBase reserveAccessService = reserveModule is DefaultReserveModule
                ? (this.Model as DefaultReserveModule).Module.GetDefectModuleAccessService (new ModuleContext ())
                : new ReserveModuleAccessService(reserveModule, new ModuleContext ());
                
                sectionVM = new ReservesSectionViewModel (this._site, this._rootZone, reserveAccessService, new DecoupageTileResolver(this._site, reserveAccessService));
            }

            if (this.Model is AuditModule) 
            {
                AuditModule auditModule = this.Model as AuditModule;

                // Looks up the site's current audit by site id and module id; its Id scopes the
                // access service.
                Audit audit = await AuditAccessor.GetCurrentAuditAsync (this._site.Id, this.Model.Id);
                
                AuditAccessService auditAccessService = new AuditAccessService (auditModule, new ModuleContext (), this._site.Id, audit.Id);

                sectionVM = new AuditSectionViewModel (this._site, this._rootZone, auditAccessService, new DecoupageTileResolver(this._site, auditAccessService));
            }

            // Only navigates when one of the two type checks above built a section.
            if (sectionVM != null) 
            {
                SectionPage page = new SectionPage(sectionVM);

                await AppViewModel.Instance.NavigateAsync (page, true);
            }
        }
    }
}
