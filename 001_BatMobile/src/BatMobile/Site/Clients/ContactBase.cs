/*
 * Extends the client base with a function type string.
 */
using System;

namespace BatMobile.Site.Clients
{
    [Serializable]
    public class ContactBase : ClientBase
    {
        public string FunctionType { get; set; }
    }
}
