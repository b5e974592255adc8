/*
 * A single-record table of module metadata. The Id getter returns a fixed constant, so every
 * instance maps to the same primary key. GetInstanceAsync loads that record, or creates it when
 * absent. CreateFromModuleMetadata copies a generic ModuleMetadata into this type.
 */
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.Skeleton.Save;
using SQLite;

namespace BatMobile.ObvobexClient
{
    [BatMobile.Database.DatabaseTable(DatabaseTableType.Standard)]
    [System.Serializable]
    public class ObvobexModuleMetadata : ModuleMetadata
    {
        public static readonly string ID = "obvobex_module_metadata";

        [PrimaryKey]
        public override string Id { get => ID; set => base.Id = value; }

        public ObvobexModuleMetadata()
        {}

        public ObvobexModuleMetadata(string id): base(id)
        {}

        public static async Task<ObvobexModuleMetadata> GetInstanceAsync()
        {
            return await LazySerialization.GetOrCreateAsync<ObvobexModuleMetadata>(ID);
        }

        public static ObvobexModuleMetadata CreateFromModuleMetadata(ModuleMetadata moduleMetadata)
        {
            // Copies the four module-specific properties explicitly before passing the source to
            // Clone.
            var obvobexModuleMetadata = new ObvobexModuleMetadata
            {
                IsEnabled = moduleMetadata.IsEnabled,
                Status = moduleMetadata.Status,
                Message = moduleMetadata.Message,
                SendMailToNewClientFinal = moduleMetadata.SendMailToNewClientFinal,
            };

            obvobexModuleMetadata.Clone(moduleMetadata);

            return obvobexModuleMetadata;
        }
    }
}
