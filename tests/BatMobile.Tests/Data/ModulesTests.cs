/*
 * Checks two things in the signed-in app: which deep links become a part navigator, and how the
 * licences fetched through the DataSession listener decide a module's state, or leave nothing
 * stored when the request is refused.
 */
using System.Linq;
using BatMobile.CouchDB.Exceptions;
using BatMobile.Licenses;
using BatMobile.Modules;
using BatMobile.ResourceNavigation;
using BatMobile.ResourceNavigation.Navigators;
using BatMobile.Site;
using Xunit;

namespace BatMobile.Tests.Data
{
    public class ModulesTests : SignedInTests
    {
        [Theory]
        [InlineData("batmobile://chantier_r1/part1", "chantier_r1", "part1")]
        [InlineData("batmobile://partnavigation?rootId=chantier_r1&partId=part1", "chantier_r1", "part1")]
        [InlineData("batmobile://chantier_r1/zone/part1", null, null)]
        [InlineData("batmobile://other/part1", null, null)]
        public void Link_GivesAPartNavigatorOnlyForASiteAndPart(string url, string rootId, string partId)
        {
            var data = ResourceNavigatorHelper.GetDataFromUrl(new System.Uri(url));
            // The last two links yield no PartNavigator, so the cast gives null and both expected
            // values are null.
            var navigator = ResourceNavigatorHelper.GetNavigatorFromData(data.Item1, data.Item2) as PartNavigator;
            Assert.Equal((rootId, partId), (navigator?.RootId, navigator?.PartId));
        }

        [Fact]
        public void ExpiredOrBackOfficeLicences_HideTheModule_AndListItAsMissing() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync();
            // The licence request gets one organization whose CR licence ended in 2000 and whose
            // GED licence is flagged BO; every other request keeps the listener's default answer.
            s.Answer = (method, url, body) => url.StartsWith("/microservice-licenses/mylicenses") ? (200, "[{\"id\":\"org\",\"isLegacyEnabled\":true,\"modules\":["
                + "{\"name\":\"CR\",\"type\":\"DA\",\"end\":\"2000-01-01T00:00:00Z\"},{\"name\":\"GED\",\"type\":\"A\",\"BO\":true}]}]") : null;
            await new LicensesService().RetrieveLicensesAsync();
            var site = new SiteModel("site3");

            Assert.False(await ApplicationModule.CR.IsEnabledAsync(site));
            var vm = new MissingModulesInformationViewModel(site);
            await vm.LoadVMAsync();
            var cr = vm.MissingModules.Single(m => m.Module == ApplicationModule.CR);
            // CR is activated but not enabled by licences, because it has expired; GED counts as
            // enabled only by BO licences, which calls for the BO-specific message.
            Assert.Equal((true, false, false), (cr.Activated, cr.EnabledByLicenses, cr.EnabledByBOLicensesOnly));
            Assert.True(vm.MissingModules.Single(m => m.Module == ApplicationModule.GED).EnabledByBOLicensesOnly);
            Assert.True(vm.NeedBOSpecificMessage);
        });

        [Fact]
        public void RefusedLicenceRequest_Throws_AndStoresNothing() => AppTestHost.Run(async () =>
        {
            using var s = await DataSession.CreateAsync();
            // Every request from here on answers 403, so the retrieval throws and no organization
            // licences reach the user's database.
            s.Answer = (method, url, body) => (403, "{\"error\":\"forbidden\"}");

            await Assert.ThrowsAsync<ApiException>(() => new LicensesService().RetrieveLicensesAsync());
            Assert.Empty(await Database.UserSpaceDatabaseManager.Instance.GetAllIdsAsync(typeof(OrganizationLicencesDto)));
        });
    }
}
