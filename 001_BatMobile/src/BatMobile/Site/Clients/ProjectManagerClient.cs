using System;

namespace BatMobile.Site.Clients
{
    /// <summary>
    /// A project manager client, kept as a shared area contact.
    /// </summary>
    [Serializable]
    public partial class ProjectManagerClient
    {
    }
}
