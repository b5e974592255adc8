/*
 * Posts demo contact details to the marketingservices contact endpoint. It uses
 * DefaultNoAuthClientConfig and no space source id.
 */
using System.Threading.Tasks;
using BatMobile.CouchDB.Connection;
using BatMobile.Demo;
using BatMobile.Skeleton.Spaces;
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.SDK.Utils;
using Newtonsoft.Json.Linq;

namespace BatMobile.Synchronization.Services
{
    public class MarketingContactService : SpacedService
    {
        protected override string RelativeUrl => UrlBuilder.Combine(new[] { "/marketingservices/", "contact" });

        public MarketingContactService() : base(null, new DefaultNoAuthClientConfig())
        {
        }

        public async Task SendMarketingContactInfosAsync(DemoContactInfos demoContactInfos)
        {
            // Serialized with the application's shared serializer so its settings apply; the
            // StandardResponse is awaited and then discarded.
            await PostAsync<StandardResponse>(JObject.FromObject(demoContactInfos, Skeleton.ApplicationServices.SerializerProvider.GetSerializer().Serializer));
        }
    }
}
