/*
 * Stores a subcontractor signature for a reserve. Its id is Prefix followed by the reserve's id,
 * and it is fetched by that same composed id. Its web-service path strips the prefix off again,
 * and IdRoot serves as its ancestor id.
 */
using System;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Utils;
using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Synchronization.Services;

namespace BatMobile.Site.Reserve.OBVOBEX
{
    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [SiteTable]
    public class SubcontractorReserve : DocumentBase, IAncestorChild, IReserveSignaturable
    {
        public static string Prefix = "Subcontractor";
        public string IdRoot { get; set; }
        public string Signature { get; set; }
        public string ContainerId { get; set; }

        public SubcontractorReserve()
        {
        }

        public SubcontractorReserve(string idRoot, string id) : base(id)
        {
            IdRoot = idRoot;
        }

        /// <summary>
        /// The lookup key must match how the id was built. For example, a reserve with Id "42" is
        /// looked up as "Subcontractor42".
        /// </summary>
        public static async Task<SubcontractorReserve> RetrieveFromReserveAsync(ReserveModelBase reserve)
        {
            return await LazySerialization.GetAsync<SubcontractorReserve>(Prefix + reserve.Id, null);
        }

        /// <summary>
        /// This expects Id to start with Prefix. For example, "Subcontractor42" becomes "42", which
        /// is combined with "/nonconformites/" and "/subcontractor".
        /// </summary>
        public override string GetWebServiceRelativeURI() =>
            UrlBuilder.Combine("/nonconformites/", Id.Substring(Prefix.Length), "/subcontractor");

        public override DocumentBaseService GetDocumentService() => new SubcontractorReserveService(this);

        public string GetAncestorId() => IdRoot;
    }
}
