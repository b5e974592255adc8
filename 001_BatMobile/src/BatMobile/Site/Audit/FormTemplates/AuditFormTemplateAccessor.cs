/*
 * Loads audit form templates from the user-space database and falls back to JSON files embedded in
 * the assembly as BatMobile.Resources.{id}.json. Site templates are stored as
 * AuditFormTemplateChantier rows keyed by IdRoot and are bulk-loaded apart from plain templates.
 * The built-in default template has a fixed id, is resolved through
 * GetInitialAuditFormTemplateAsync and is added to lists explicitly. Lookup by id ends on the
 * embedded empty template rather than null, and both template list methods drop disabled
 * templates.
 */
using BatMobile.Database;
using BatMobile.FormTemplates.Audit;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Serialization;
using BatMobile.Site.Audit.FormTemplates.Composition;
using BatMobile.Skeleton;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Audit.FormTemplates
{
    public static class AuditFormTemplateAccessor
    {
        /// <summary>
        /// Both fixed ids also name embedded resources, since the loaders below read
        /// BatMobile.Resources.{id}.json.
        /// </summary>
        public static string DefaultAuditFormTemplateId => "AuditFormTemplate_Default";
        public static string EmptyAuditFormTemplateId => "AuditFormTemplate_Empty";

        public static async Task<AuditFormTemplate> GetInitialAuditFormTemplateAsync()
        {
            return await GetAuditFormTemplateInResourcesAsync(DefaultAuditFormTemplateId);
        }

        /// <summary>
        /// The database copy wins, and the embedded file is read only when LazySerialization finds
        /// nothing under templateId. A template read from the file is registered in
        /// SerializationCache under its own Id but is not saved to the database.
        /// </summary>
        public static async Task<AuditFormTemplate> GetAuditFormTemplateInResourcesAsync(string templateId)
        {
            //On verifie toujour si le template est présent en base de donnée avant d'aller le rechercher dans les ressources.
            AuditFormTemplate template = await LazySerialization.GetAsync<AuditFormTemplate>(templateId).NoSync();
            if (template == null)
            {
                // GetManifestResourceStream returns null when no resource has this name, and the
                // StreamReader constructor then throws ArgumentNullException, so an unknown id
                // fails here instead of returning null.
                using (Stream resourceStream = typeof(AuditFormTemplateAccessor).GetTypeInfo().Assembly.GetManifestResourceStream($"BatMobile.Resources.{templateId}.json"))
                {
                    using (StreamReader reader = new StreamReader(resourceStream))
                    {
                        ISerializer serializer = SerializerProvider.GetSerializer();
                        var data = await reader.ReadToEndAsync().NoSync();
                        template = await serializer.DeserializeFromExternalObjectAsync<AuditFormTemplate>(data).NoSync();
                        SerializationCache.Instance.AddObject(template.Id, template);
                    }
                }
            }

            return template;
        }

        /// <summary>
        /// Same lookup as GetAuditFormTemplateInResourcesAsync, except that a template read from
        /// resources is persisted through GenericSaver instead of only being cached.
        /// </summary>
        public static async Task<AuditFormTemplate> GetTestAuditFormTemplateAsync(string idResource)
        {
            AuditFormTemplate defaultReserveTemplate = await LazySerialization.GetAsync<AuditFormTemplate>(idResource).NoSync();
            if (defaultReserveTemplate == null)
            {
                using (Stream resourceStream = typeof(AuditFormTemplateAccessor).GetTypeInfo().Assembly.GetManifestResourceStream($"BatMobile.Resources.{idResource}.json"))
                {
                    using (StreamReader reader = new StreamReader(resourceStream))
                    {
                        ISerializer serializer = SerializerProvider.GetSerializer();
                        var data = await reader.ReadToEndAsync().NoSync();
                        defaultReserveTemplate = await serializer.DeserializeFromExternalObjectAsync<AuditFormTemplate>(data).NoSync();
                        await GenericSaver.Save(defaultReserveTemplate).NoSync();
                        // The value returned on this branch is the template just saved under this id,
                        // as later calls return it from the database.
                        defaultReserveTemplate = await LazySerialization.GetAsync<AuditFormTemplate>(idResource).NoSync() ?? defaultReserveTemplate;
                    }
                }
            }
            return defaultReserveTemplate;
        }

        /// <summary>
        /// Renvoi la liste de tous les formulaires d'audit du site, en fonction du module passé en paramètre. Le modèle vide est toujours proposé pour chaque module.
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public static async Task<IEnumerable<AuditFormTemplate>> GetAuditFormTemplatesAsync(string siteId, string moduleId)
        {
            List<AuditFormTemplate> templates = new List<AuditFormTemplate>();

            // Settings come from AuditAccessor. When the site has none, or none for moduleId, the
            // result is an empty list.
            AuditFormTemplateSettings settings = await AuditAccessor.GetAuditSiteCompositionAsync(siteId);
            if (settings != null && settings.AuditFormTemplates.TryGetValue(moduleId, out var items))
            {
                // Except also drops duplicate ids. The default id is removed because it is
                // resolved separately below.
                List<string> customItems = items.Except(new List<string> { DefaultAuditFormTemplateId }).ToList();
                // Example: items [AuditFormTemplate_Default, AuditFormTemplateChantier_7, T3] give
                // customItems [AuditFormTemplateChantier_7, T3]. The first is loaded as a site
                // template, T3 as a plain one, and the default is appended last.
                List<string> siteTemplateIds = customItems.Where(id => id.StartsWith(nameof(AuditFormTemplateChantier))).ToList();
                templates.AddRange(await LazySerialization.GetBulkAsync<AuditFormTemplateChantier>(siteTemplateIds));
                templates.AddRange(await LazySerialization.GetBulkAsync<AuditFormTemplate>(customItems.Except(siteTemplateIds)));

                if (items.Contains(DefaultAuditFormTemplateId))
                {
                    templates.Add(await GetInitialAuditFormTemplateAsync().NoSync());
                }
            }

            // Filtering runs after loading, so a disabled default template is dropped as well.
            return templates.Where(t => !t.IsDisabled).ToList();
        }

        public static async Task<IEnumerable<AuditFormTemplate>> GetAllAvailableAuditFormTemplatesAsync(string siteId)
        {
            List<AuditFormTemplate> templates = new List<AuditFormTemplate>();
            // Every template of the site and every stored plain template is returned, whatever the
            // module. Single quotes in siteId are doubled so the value stays one SQL string
            // literal, as a'b becomes 'a''b'.
            IEnumerable<string> siteTemplateIds = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {nameof(AuditFormTemplateChantier)} WHERE IdRoot = '{siteId?.Replace("'", "''")}'").NoSync();
            templates.AddRange(await LazySerialization.GetBulkAsync<AuditFormTemplateChantier>(siteTemplateIds).NoSync());
            IEnumerable<string> templateIds = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(AuditFormTemplate)).NoSync();
            templates.AddRange(await LazySerialization.GetBulkAsync<AuditFormTemplate>(templateIds).NoSync());

            // A stored copy carrying the default id prevents a second default from being added.
            if (!templates.Any(t => string.Equals(t.Id, DefaultAuditFormTemplateId)))
            {
                templates.Add(await GetInitialAuditFormTemplateAsync().NoSync());
            }

            return templates.Where(t => !t.IsDisabled).ToList();
        }

        public static async Task<AuditFormTemplate> GetAuditFormTemplateAsync(string id)
        {
            // Resolution order is the default id, then the site template table, then the plain
            // template table, then the embedded empty template.
            AuditFormTemplate template;
            //L'id du template par defaut est un id statique, il ne part donc jamais de la base
            if (string.Equals(id, DefaultAuditFormTemplateId))
            {
                template = await GetInitialAuditFormTemplateAsync().NoSync();
            }
            else
            {
                template = await LazySerialization.GetAsync<AuditFormTemplateChantier>(id).NoSync();
                if (template == null)
                {
                    //On cherche le formulaire segmenté sur le status. Il n'a pas d'Id statique et est donc copié en base de données userspace.
                    template = await LazySerialization.GetAsync<AuditFormTemplate>(id).NoSync();
                }
            }
            // An id found in neither table gets the embedded empty template instead of null.
            if (template == null)
            {
                template = await GetAuditFormTemplateInResourcesAsync(EmptyAuditFormTemplateId).NoSync();
            }

            return template;
        }

        public static async Task<IEnumerable<AuditFormTemplateGroup>> GetAuditFormTemplateGroupsAsync()
        {
            // Returns every group stored in the user-space database, with no site or module
            // filter.
            var formTemplateGroupIds = await UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(AuditFormTemplateGroup));
            return await LazySerialization.GetBulkAsync<AuditFormTemplateGroup>(formTemplateGroupIds).NoSync();
        }

        public static async Task<AuditFormTemplateSettings> GetAuditSiteCompositionAsync(string siteId)
        {
            // Same quote doubling as above. If several settings rows match the site, only the
            // first returned id is used; no match gives null.
            var siteSettingsIds = await UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {nameof(AuditFormTemplateSettings)} WHERE IdRoot = '{siteId?.Replace("'", "''")}'").NoSync();
            if (siteSettingsIds.Any())
            {
                return await LazySerialization.GetAsync<AuditFormTemplateSettings>(siteSettingsIds.First());
            }
            return null;
        }

        public static async Task<IEnumerable<string>> GetDefaultAuditFormTemplatesAsync()
        {
            var results = UserSpaceDatabaseManager.Instance.Query($"SELECT Id FROM {nameof(AuditFormTemplate)} WHERE IsDefault = '1'");
            List<string> defaultTemplateIds = new List<string>(await results.NoSync());
            // The built-in default may be missing from the table, so its resolved copy's IsDefault
            // flag decides whether its id is added.
            if (!defaultTemplateIds.Contains(DefaultAuditFormTemplateId))
            {
                AuditFormTemplate initialTemplate = await GetInitialAuditFormTemplateAsync().NoSync();
                if (initialTemplate.IsDefault)
                {
                    defaultTemplateIds.Add(DefaultAuditFormTemplateId);
                }
            }
            return defaultTemplateIds;
        }
    }
}
