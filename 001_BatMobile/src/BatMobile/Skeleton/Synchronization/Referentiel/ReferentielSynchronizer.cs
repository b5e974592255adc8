/*
 * Brings the local reference data in line with the server. SynchronizeAsync first pushes the
 * locally changed option templates (report, site minute and audit report) whose ActionFlag is
 * ToUpdate. It then pulls a fixed list of reference services in order, followed by the site
 * structure and the data that depends on it, the application modules, each stored site minute
 * template, and the module metadata. Every step is awaited before the next begins. An exception
 * that is not caught inside a step stops the remaining steps and reaches the caller.
 */
namespace BatMobile.Skeleton.Synchronization.Referentiel
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using BatMobile.CouchDB.Document;
    using BatMobile.CouchDB.Exceptions;
    using BatMobile.Database.Accessors;
    using BatMobile.ObvobexClient;
    using BatMobile.Modules;
    using BatMobile.Site.Audit.Elements.Options;
    using BatMobile.Site.CompteRendu.Export;
    using BatMobile.Site.CompteRendu.Templates;
    using BatMobile.Site.Reserve.Export.Options;
    using BatMobile.Skeleton.Model;
    using BatMobile.Skeleton.Save;
    using BatMobile.Skeleton.Synchronization.Affectations;
    using BatMobile.Structure.Models;
    using BatMobile.Synchronization.Services.Referentiel;
    using BatMobile.Utils;
    using global::BatMobile.Skeleton.Synchronization.Sites;

    public class ReferentielSynchronizer
    {
        /// <summary>
        /// Only items that are DocumentBase with ActionFlag ToUpdate are committed, and all other
        /// items are skipped. The lambda gives the helper the model's Revision property.
        /// </summary>
        private async Task CommitReportOptionsAsync()
        {
            var reportOptionsTemplates = await ReferentielAccessor.GetAllReportOptionsTemplatesAsync().NoSync();
            foreach (var doc in reportOptionsTemplates)
            {
                if (doc is DocumentBase serializableDoc)
                    if (serializableDoc.ActionFlag == ActionFlag.ToUpdate)
                    {
                        await DocumentBaseSynchronizationHelper.CommitDocumentAsync<ReportOptionsTemplateModel>(doc, rotm => rotm.Revision).NoSync();
                    }
            }
        }

        /// <summary>
        /// Same filter as the report options commit, applied to site minute options templates and
        /// committed as SiteMinuteReportOptionsTemplate.
        /// </summary>
        private async Task CommitMinuteOptionsAsync()
        {
            var reportOptionsTemplates = await ReferentielAccessor.GetAllSiteMinuteOptionsTemplatesAsync().NoSync();

            foreach (var doc in reportOptionsTemplates)
            {
                if (doc is DocumentBase serializableDoc)
                    if (serializableDoc.ActionFlag == ActionFlag.ToUpdate)
                    {
                        await DocumentBaseSynchronizationHelper.CommitDocumentAsync<SiteMinuteReportOptionsTemplate>(doc, rotm => rotm.Revision).NoSync();
                    }
            }
        }

        /// <summary>
        /// Same filter again, for audit report options templates committed as
        /// AuditReportOptionsTemplateModel.
        /// </summary>
        private async Task CommitAuditReportOptionsAsync()
        {
            var reportOptionsTemplates = await ReferentielAccessor.GetAllAuditReportOptionsTemplatesAsync().NoSync();

            foreach (var doc in reportOptionsTemplates)
            {
                if (doc is DocumentBase serializableDoc)
                    if (serializableDoc.ActionFlag == ActionFlag.ToUpdate)
                    {
                        await DocumentBaseSynchronizationHelper.CommitDocumentAsync<AuditReportOptionsTemplateModel>(doc, rotm => rotm.Revision).NoSync();
                    }
            }
        }

        /// <summary>
        /// The three template kinds are committed one after another, so a failure in the report
        /// options commit prevents the other two from running.
        /// </summary>
        private async Task CommitAsync()
        {
            await this.CommitReportOptionsAsync().NoSync();
            await this.CommitMinuteOptionsAsync().NoSync();
            await this.CommitAuditReportOptionsAsync().NoSync();
        }

        /// <summary>
        /// Downloads the module configuration and saves it for import. When the API says the
        /// document is missing, the local ApplicationModules instance is reset and saved instead.
        /// Any other ApiException propagates and stops UpdateAsync.
        /// </summary>
        private async Task SynchronizeModulesAsync()
        {
            try
            {
                ApplicationModulesService applicationModulesService = new ApplicationModulesService();
                ApplicationModules applicationModules = await applicationModulesService.GetApplicationModulesAsync().NoSync();
                await GenericSaver.SaveForImport(applicationModules).NoSync();
            }
            catch (ApiException ae) when (ae.IsDocumentMissing())
            {
                (await ApplicationModules.GetInstanceAsync()).Reset();
                await (await ApplicationModules.GetInstanceAsync().NoSync()).Save().NoSync();
            }
        }

        /// <summary>
        /// Runs a separate synchronizer for each locally stored site minute template, one at a
        /// time. It is called after the service list, which includes SiteMinuteTemplatesService.
        /// </summary>
        private async Task SynchronizeSiteMinuteTemplatesAsync()
        {
            var siteMinuteTemplates = await ReferentielAccessor.GetAllSiteMinuteTemplatesAsync().NoSync();

            foreach (SiteMinuteTemplate siteMinuteTemplate in siteMinuteTemplates)
            {
                SiteMinuteTemplateSynchronizer siteMinuteTemplateSynchronizer = new SiteMinuteTemplateSynchronizer(siteMinuteTemplate.Id);

                await siteMinuteTemplateSynchronizer.SynchronizeAsync().NoSync();
            }
        }

        private async Task SynchronizeObvobexModuleMetadataAsync()
        {
            ObvobexModuleMetadataService obvobexModuleMetadataService = new ObvobexModuleMetadataService();
            ObvobexModuleMetadata obvobexModuleMetadata = await obvobexModuleMetadataService.GetObvobexModuleMetadataAsync().NoSync();
            await GenericSaver.SaveForImport(obvobexModuleMetadata);
        }

        /// <summary>
        /// The services are synchronized strictly in list order, each one awaited before the next,
        /// so the position of a service decides what local data exists when it runs.
        /// </summary>
        private async Task UpdateAsync()
        {
            List<IReferentielService> referentielServices = new List<IReferentielService>()
                                                            {
                                                                new EntreprisesService(),
                                                                new ReserveTypeGroupsService(),
                                                                new ApplicationProfilsService(),
                                                                new GrillesService(),
                                                                new ReserveFormTemplatesService(),
                                                                new ContactsService(),
                                                                new EmailTemplatesService(),
                                                                new ReportOptionsTemplatesService(),
                                                                new SiteMinuteOptionsTemplatesService(),
                                                                new ClientAffectationsService(),
                                                                new SiteMinuteTemplatesService(),
                                                                new AuditFormTemplatesService(),
                                                                new AuditFormTemplateGroupsService()
                                                            };

            foreach (var referentielService in referentielServices)
            {
                await referentielService.SynchronizeAsync().NoSync();
            }

            // The site structure and its dependencies run only after all the list services have
            // succeeded, followed by modules, site minute templates and module metadata in that
            // order.
            await this.SynchronizeSiteStructureDependenciesAsync();

            await this.SynchronizeModulesAsync().NoSync();

            await this.SynchronizeSiteMinuteTemplatesAsync();

            await this.SynchronizeObvobexModuleMetadataAsync();
        }

        /// <summary>
        /// A 404 from the structure endpoint is swallowed, so nothing is saved and the caller goes
        /// on to site groups, affectations and user groups. Other errors propagate.
        /// </summary>
        private async Task SynchronizeStructureAsync()
        {
            try
            {
                SitesStructureService sitesStructureService = new SitesStructureService();
                SitesStructure siteStructure = await sitesStructureService.GetSitesStructureAsync().NoSync();
                await GenericSaver.SaveForImport(siteStructure).NoSync();
            }
            catch (ApiException ae) when (ae.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
            }
        }

        /// <summary>
        /// Also public, so it can run on its own. The structure comes first, then site groups,
        /// affectations and user groups, each awaited in turn.
        /// </summary>
        public async Task SynchronizeSiteStructureDependenciesAsync()
        {
            await this.SynchronizeStructureAsync();

            SiteGroupsService siteGroupsService = new SiteGroupsService();
            await siteGroupsService.SynchronizeAsync().NoSync();

            AffectationsSynchronizer affectationSynchronizer = new AffectationsSynchronizer();
            await affectationSynchronizer.SynchronizeAffectationsAsync().NoSync();

            UserGroupsService userGroupsService = new UserGroupsService();
            await userGroupsService.SynchronizeAsync().NoSync();
        }

        /// <summary>
        /// Runs the same two audit services that UpdateAsync includes in its list, templates before
        /// groups, without the rest of the reference data.
        /// </summary>
        public async Task SynchronizeAuditTemplatesAsync()
        {
            await new AuditFormTemplatesService().SynchronizeAsync().NoSync();
            await new AuditFormTemplateGroupsService().SynchronizeAsync().NoSync();
        }

        /// <summary>
        /// Commit runs before update, so pending local template edits are pushed before any
        /// reference data is fetched and saved.
        /// </summary>
        public async Task SynchronizeAsync()
        {
            await this.CommitAsync().NoSync();

            await this.UpdateAsync().NoSync();
        }
    }
}
