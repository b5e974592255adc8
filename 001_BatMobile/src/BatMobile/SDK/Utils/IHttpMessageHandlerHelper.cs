/*
 * Supplies the HttpMessageHandler that HTTP clients are built with.
 */
using System.Net.Http;

namespace BatMobile.SDK.Utils
{
    public interface IHttpMessageHandlerHelper
    {
        HttpMessageHandler GetHandler();
    }
}
