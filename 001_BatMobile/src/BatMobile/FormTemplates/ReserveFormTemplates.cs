/*
 * Picks the reserve form template to use: a stored custom template if one exists, otherwise the
 * stored default. When no default is stored yet, it is read from the embedded JSON resource,
 * saved, then loaded again from storage. Callers outside the class get only the wrapped
 * form-library template, or a flag saying whether the default is in use.
 */
using BatMobile.Skeleton.Save;
using SolbeRia.Forms.Core.Forms;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using BatMobile.Skeleton;
using BatMobile.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.FormTemplates
{
    public class ReserveFormTemplates
    {
        #region Constants

        private static readonly string _customReserveFormTemplateId = "ReserveFormTemplate_Reserve";
        private static readonly string _defaultReserveFormTemplateId = "ReserveFormTemplate_Default";

        #endregion

        #region Get default FormTemplate

        protected async Task<ReserveFormTemplate> GetDefaultFormTemplateAsync()
        {
            // Looks up the default by its fixed Id; null means it has not been stored yet.
            var defaultReserveTemplate = await LazySerialization.GetAsync<ReserveFormTemplate>(_defaultReserveFormTemplateId).NoSync();

            if (defaultReserveTemplate == null)
            {
                using (var stream = typeof(ReserveFormTemplates).GetTypeInfo().Assembly.GetManifestResourceStream("BatMobile.Resources.ReserveFormTemplate_Default.json"))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        var reserveSerializer = SerializerProvider.GetSerializer();
                        var json = await reader.ReadToEndAsync().NoSync();
                        // The resource JSON is parsed as an external object, then persisted so
                        // later lookups find it in storage.
                        await GenericSaver.Save(await reserveSerializer.DeserializeFromExternalObjectAsync<ReserveFormTemplate>(json).NoSync()).NoSync();

                        // Repeats the lookup so the returned object comes from storage, the same
                        // way later calls will get it.
                        defaultReserveTemplate = await GetDefaultFormTemplateAsync().NoSync();
                    }
                }
            }

            return defaultReserveTemplate;
        }

        #endregion

        #region Get custom FormTemplate

        protected async Task<ReserveFormTemplate> GetCustomFormTemplateAsync()
        {
            return await LazySerialization.GetAsync<ReserveFormTemplate>(_customReserveFormTemplateId);
        }

        #endregion

        #region GetCurrentFormTemplate

        protected async Task<ReserveFormTemplate> GetCurrentReserveFormTemplateAsync()
        {
            // A stored custom template, when present, always wins over the default.
            var reserveFormTemplate = await GetCustomFormTemplateAsync().NoSync();

            if (reserveFormTemplate == null)
                reserveFormTemplate = await GetDefaultFormTemplateAsync().NoSync();

            return reserveFormTemplate;
        }

        public async Task<SolbeRia.Forms.Core.Forms.IFormTemplate> GetCurrentFormTemplateAsync()
        {
            return (await GetCurrentReserveFormTemplateAsync().NoSync()).FormTemplate;
        }
        #endregion

        public async Task<bool> IsUsingDefaultTemplateAsync()
        {
            // True when the chosen template carries the default Id, which is the case when no
            // custom template is stored.
            return string.Equals((await GetCurrentReserveFormTemplateAsync().NoSync()).Id, _defaultReserveFormTemplateId);
        }
    }
}
