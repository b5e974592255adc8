using System;

namespace BatMobile.Site.Clients
{
    /// <summary>
    /// A property management company, kept as a shared area contact.
    /// </summary>
    [Serializable]
    public partial class PropertyManagementCompany
    {
    }
}
