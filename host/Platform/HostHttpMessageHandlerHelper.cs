// Stand-in for the Android head's HttpMessageHandlerHelper (002 Droid/SDK): a new handler on each
// call, here .NET's own HttpClientHandler.
using System.Net.Http;
using BatMobile.SDK.Utils;

namespace BatMobile.Host.Platform
{
    public class HostHttpMessageHandlerHelper : IHttpMessageHandlerHelper
    {
        public HttpMessageHandler GetHandler() => new HttpClientHandler();
    }
}
