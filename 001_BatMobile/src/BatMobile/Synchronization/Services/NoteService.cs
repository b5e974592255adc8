/*
 * Fetches a note as a raw HttpResponseMessage. RelativeUrl is empty, so the service adds no path
 * of its own before the file name.
 */
using System.Net.Http;
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Skeleton.Spaces;

namespace BatMobile.Synchronization.Services
{
    public class NoteService : SpacedService
    {
        protected override string RelativeUrl => string.Empty;

        public NoteService(IClientConfig config) : base(null, config)
        {
        }

        public async Task<HttpResponseMessage> GetNoteResponseAsync(string filename)
        {
            return await GetResponseAsync(filename);
        }
    }
}
