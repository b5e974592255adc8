/*
 * Updates one site minute's customization. The route appends "customization" to the minute route,
 * and UpdateCustomizationAsync commits the serialized customization keyed by its Id.
 */
using System.Threading.Tasks;
using BatMobile.Skeleton;
using BatMobile.Site.CompteRendu.Models.Customization;
using BatMobile.SDK.Utils;
using Newtonsoft.Json.Linq;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Synchronization.Services.Minute
{
    public class MinuteCustomizationsService : SiteMinuteServiceBase
    {
        private static readonly string CUSTOMIZATION = "customization";

        protected override string RelativeUrl => UrlBuilder.Combine(base.RelativeUrl, CUSTOMIZATION);
        /// <summary>
        /// Commits go to a separate route; for minute m1 it is the site route followed by minutes,
        /// m1, customization and update.
        /// </summary>
        protected override string CommitRelativeUrl => UrlBuilder.Combine(RelativeUrl, "update");

        public MinuteCustomizationsService(string siteId, string siteMinuteId) : base(siteId, siteMinuteId)
        {
        }

        public async Task UpdateCustomizationAsync(MinuteCustomization customization)
        {
            await CommitAsync<MinuteCustomization>(customization.Id, JObject.FromObject(customization, SerializerProvider.GetSerializer().Serializer));
        }
    }
}
