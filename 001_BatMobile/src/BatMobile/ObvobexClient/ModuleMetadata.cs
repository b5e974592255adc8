/*
 * A document that holds a module's enabled flag, status, message and new-client mail flag, with
 * constructors passing through to DocumentBase.
 */
using BatMobile.ObvobexClient;
using BatMobile.Skeleton.Model;

namespace BatMobile.ObvobexClient
{
    [System.Serializable]
    public class ModuleMetadata : DocumentBase
    {
        public bool IsEnabled { get; set; }
        public ObvobexClientStatus Status { get; set; }
        public string Message { get; set; }
        public bool SendMailToNewClientFinal { get; set; }

        public ModuleMetadata()
        {}

        public ModuleMetadata(string id) : base(id)
        {}
    }
}
