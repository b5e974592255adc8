using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit;
using BatMobile.Site.Audit.FormTemplates.Composition;
using BatMobile.Site.Audit.FormTemplates.Selection;
using BatMobile.Skeleton.Save;
using Rg.Plugins.Popup.Services;
using Xunit;

namespace BatMobile.Tests.Audits
{
    public class CompositionTests : SignedInTests
    {
        /// <summary>G2: the forms ticked in the composition popup become the site's active audit forms.</summary>
        [Fact]
        public void ChosenFormsAreSavedAsTheSiteComposition() => AppTestHost.Run(async () =>
        {
            var (site, _, _) = await SiteData.OpenAsync();
            var module = new AuditModule(site.Id, AuditModule.GetDefaultAuditModuleId(site.Id)) { IsDefault = true };
            await module.SaveForImport();
            var cracks = new AuditFormTemplate(IdFactory.CreateId(typeof(AuditFormTemplate))) { Name = "Cracks" };
            var leaks = new AuditFormTemplate(IdFactory.CreateId(typeof(AuditFormTemplate))) { Name = "Leaks" };
            await cracks.SaveForImport();
            await leaks.SaveForImport();
            var settings = new AuditFormTemplateSettings(site.Id, IdFactory.CreateId(typeof(AuditFormTemplateSettings)));
            await settings.UpdateFormsAsync(module.Id, new[] { cracks.Id });
            await settings.SaveForImport();
            var vm = new AuditFormTemplateCompositionViewModel(new AuditAccessService(module, null, site.Id, "audit1"));
            await vm.InitAsync(null);
            Assert.Equal(new[] { "Cracks" }, vm.RootItems.Select(i => i.LabelToDisplay));

            var modifying = vm.ModifyCompositionCommand.ExecuteAsync();
            CompositionModificationPopup popup;
            while ((popup = PopupNavigation.Instance.PopupStack.OfType<CompositionModificationPopup>().FirstOrDefault()) == null && !modifying.IsCompleted)
            {
                await Task.Delay(10);
            }
            if (popup == null) await modifying;
            var forms = popup.RootItems.OfType<AuditFormTemplateFormItemViewModel>().ToList();
            forms.ForEach(f => f.IsSelected = f.Id == leaks.Id);
            await popup.ValidateCommand.ExecuteAsync();
            await modifying;

            Assert.Equal(new List<string> { leaks.Id }, (await AuditAccessor.GetAuditSiteCompositionAsync(site.Id)).AuditFormTemplates[module.Id]);
            Assert.Equal(new[] { "Leaks" }, vm.RootItems.Select(i => i.LabelToDisplay));
            Assert.DoesNotContain(popup, PopupNavigation.Instance.PopupStack);
        });
    }
}
