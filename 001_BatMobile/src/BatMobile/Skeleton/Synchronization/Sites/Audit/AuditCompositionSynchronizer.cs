/*
 * Pushes the audit forms added to or removed from a site's audit composition to the server, then
 * marks the composition's settings as synchronized. Nothing happens when the settings are null or
 * when the stored composition is missing or not commitable. Each kind of change is cleared from
 * the change set and saved right after it is sent, so a later failure does not cause it to be sent
 * again.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using BatMobile.CouchDB.Document;
using BatMobile.CouchDB.Exceptions;

using BatMobile.Database.Accessors;
using BatMobile.Site.Audit.FormTemplates.Composition;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;

namespace BatMobile.Skeleton.Synchronization.Sites.Audit
{
    public class AuditCompositionSynchronizer
    {
        protected readonly AuditFormTemplateSettings _settings;

        public AuditCompositionSynchronizer(AuditFormTemplateSettings settings)
        {
            this._settings = settings;
        }

        public async Task CommitAuditCompositionAsync()
        {
            if (this._settings != null)
            {
                var composition = await AuditAccessor.GetAuditSiteCompositionAsync(this._settings.IdRoot).NoSync();

                if (composition != null && composition.IsCommitableDocument())
                {
                    try
                    {
                        var changes = await AuditAccessor.GetAuditSiteCompositionChangesAsync(this._settings.IdRoot).NoSync();
                        AuditFormTemplateSettings updatedSettings = null;
                        var compositionService = new AuditCompositionService(this._settings.IdRoot);

                        // Additions are sent before removals, and an exception from either call
                        // propagates out unless it is a not-found ApiException.
                        if (changes.AddedAuditForms.Any())
                        {
                            await compositionService
                                .AddCompositionTemplatesAsync(changes.AddedAuditForms);

                            changes.AddedAuditForms.Clear();
                            await changes.SaveForImport().NoSync();
                        }

                        if (changes.RemovedAuditForms.Any())
                        {
                            await compositionService
                                .RemoveCompositionTemplatesAsync(changes.RemovedAuditForms);

                            changes.RemovedAuditForms.Clear();
                            await changes.SaveForImport().NoSync();
                        }

                        if (updatedSettings != null)
                        {
                            this._settings.Revision = updatedSettings.Revision;
                        }

                        // Reached only when both kinds committed; resetting the flag and saving
                        // marks the settings as having nothing left to commit.
                        this._settings.ActionFlag = ActionFlag.None;

                        await this._settings.SaveForImport().NoSync();
                    }
                    catch (ApiException ae) when (ae.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        // A not-found status from any call in the block removes the local settings
                        // instead of leaving them to be retried.
                        await this._settings.DeleteLocalAsync().NoSync();
                        return;
                    }
                }
            }
        }
    }
}
