using System.Collections.Generic;
using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.Host.Platform;
using BatMobile.Site.Audit.FormTemplates.Composition;
using Xunit;
using static BatMobile.Tests.Audits.SiteData;

namespace BatMobile.Tests.Audits
{
    public class CompositionTests : SignedInTests
    {
        /// <summary>The tick shown on the popup's row of <paramref name="form"/>: its check box, the first after the row.</summary>
        static string Tick(string form) =>
            HostScreen.Lines().SkipWhile(l => l.Kind != "row" || l.Text != form).First(l => l.Kind == "checkbox").Note;

        /// <summary>The forms that the composition page lists.</summary>
        static string[] Listed() => HostScreen.Lines().Where(l => l.Kind == "row").Select(l => l.Text).ToArray();

        /// <summary>
        /// The audit plan's menu "activated forms" → the composition page's pencil → the popup's rows show each form
        /// with its tick; a tap on "Cracks" and on "Leaks" swaps them; validated, "Leaks" is the site's active form.
        /// </summary>
        [Fact]
        public void FormsTickedInThePopupBecomeTheSiteComposition() => AppTestHost.Run(async () =>
        {
            var (_, vm, service, forms) = await OpenAuditPlanAsync(null, "Cracks", "Leaks");
            Tap(Wording.Business.activatedForms, "menu");
            await AppTestHost.Until(() => HostScreen.CurrentPage() is AuditFormTemplatesCompositionPage page && !page.ViewModel.IsLoading);
            Assert.Equal(new[] { "Cracks" }, Listed());
            Tap("<f304>", "tap");
            await AppTestHost.Until(() => HostScreen.CurrentPage() is CompositionModificationPopup);
            Assert.Equal((" [x]", " [ ]"), (Tick("Cracks"), Tick("Leaks")));

            Tap("Cracks", "row");
            Tap("Leaks", "row");
            Assert.Equal((" [ ]", " [x]"), (Tick("Cracks"), Tick("Leaks")));
            Tap(Wording.Skeleton.validate, "button");
            await AppTestHost.Until(() => HostScreen.CurrentPage() is AuditFormTemplatesCompositionPage page && !page.ViewModel.IsLoading);

            Assert.Equal(new List<string> { forms[1].Id }, (await AuditAccessor.GetAuditSiteCompositionAsync(vm.Site.Id)).AuditFormTemplates[service.Module.Id]);
            Assert.Equal(new[] { "Leaks" }, Listed());
        });
    }
}
