/*
 * Zone section of the split tree. It adds its serial type name, visitor dispatch to the resolver,
 * its document service, and GetAllDocumentsAsync, which gathers the documents of its whole subtree
 * from one site-wide load of parts, the same path as the inherited GetDocumentsAsync.
 */
using BatMobile.Database;
using BatMobile.Synchronization.Services;
using BatMobile.Utils;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BatMobile.Site.Decoupage.Model
{
    [System.Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class ZoneModel : SectionBaseModel
    {
        public ZoneModel() { }

        /// <summary>
        /// Nouvelle instance du modèle.
        /// </summary>
        /// <param name="idRoot">Identifiant du site</param>
        public ZoneModel(string idRoot) : base(idRoot) { }

        /// <summary>
        /// Instancie une zone.
        /// </summary>
        /// <param name="idRoot">Identifiant du site.</param>
        /// <param name="id">Identifiant de la zone.</param>
        public ZoneModel(string idRoot, string id) : base(idRoot, id)
        {
        }

        public override string GetSerialTypeName()
        {
            return "Zone";
        }

        /// <summary>
        /// The overload is picked at compile time from the static type ZoneModel, so the resolver's
        /// zone-specific method runs even when it is called through PartBaseModel.
        /// </summary>
        public override T Resolve<T>(IDecoupageResolver<T> resolver)
        {
            return resolver.Resolve(this);
        }

        public async Task<IEnumerable<Skeleton.Synchronization.ISynchronizable>> GetAllDocumentsAsync()
        {
            // Loads all site parts once, then filters them recursively by PredecessorId from this
            // zone downward.
            return await GetDocumentsAsync(await LoadAllAbstractProjectsAsync().NoSync()).NoSync();
        }

        /// <summary>
        /// Each call creates a new service bound to this zone.
        /// </summary>
        public override DocumentBaseService GetDocumentService() => new ZoneService(this);
    }
}
