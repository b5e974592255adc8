/*
 * Lists a site's documents under /chantierservices/ plus the site id given to the constructor. The
 * include-doc, start sequence, chunking and cancellation arguments pass unchanged to the inherited
 * GetAllAsync.
 */
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Infos;
using BatMobile.Skeleton.Synchronization.Dto;

namespace BatMobile.Synchronization.Services
{
    public class SiteService : SiteServiceBase
    {
        public SiteService(string siteId) : base(siteId)
        {
        }

        public async Task<Rows> GetDocumentsAsync(bool includeDoc = true, int fromSequence = 0,
            bool shouldChunk = false, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            return await base.GetAllAsync(includeDoc, fromSequence, shouldChunk, cancellationToken);
        }
    }
}
