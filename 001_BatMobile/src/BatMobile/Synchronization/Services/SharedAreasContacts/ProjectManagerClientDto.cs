/*
 * Wraps project manager clients in one list for a request body. The constructor copies the given
 * sequence and throws on null.
 */
using System.Collections.Generic;
using BatMobile.Site.Clients;

namespace BatMobile.Synchronization.Services.SharedAreasContacts
{
    [System.Serializable]
    public class ProjectManagerClientDto
    {
        public List<ProjectManagerClient> ProjectManagerClients { get; set; }

        public ProjectManagerClientDto(IEnumerable<ProjectManagerClient> projectManagerClients)
        {
            ProjectManagerClients = new List<ProjectManagerClient>(projectManagerClients);
        }
    }
}
