using System.Net.Http;
using BatMobile.SDK.Utils;

namespace BatMobile.Droid.SDK
{
    public class HttpMessageHandlerHelper : IHttpMessageHandlerHelper
    {
        /// <summary>
        /// Each call returns a new handler instance, never a shared one.
        /// </summary>
        public HttpMessageHandler GetHandler()
        {
            return new WorkaroundAndroidClientHandler();
        }
    }
}
