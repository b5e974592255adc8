/*
 * Tests reminders sent from the OPR list. For each name, ReserveOfAsync seeds a company, a contact
 * and a provider that links both to lot "lot", then a reserve assigned to that company and lot.
 * The theory runs with two reserves of one company or of two companies. It turns on reminder mode,
 * ticks every row's check box and confirms. With two companies it also sends each prepared row of
 * the RelanceMultiplePopup in turn. It then checks the mails the app opens and each reserve's
 * stored reminder history.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Referentiel.Contact;
using BatMobile.Site.Assignation;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.OPR;
using BatMobile.Site.Reserve.Relance;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Skeleton.Save;
using Rg.Plugins.Popup.Services;
using BatMobile.Host.Platform;
using SolbeRia.XForms.SDK.Controls.Buttons;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReserveReminderTests : SignedInTests
    {
        /// <summary>A reserve of company <paramref name="name"/>, assigned to the site's lot with a contact, as a sync leaves them.</summary>
        private static async Task<ReserveOprModel> ReserveOfAsync(ReserveSite s, string name)
        {
            // Ids are built from the name ("entA", "contactA", "prestaA"), so a second call with
            // the same name reuses the same ids.
            await new EntrepriseModel(null, "ent" + name) { Nom = name, Email = name + "@company" }.SaveForImport();
            await new Contact("contact" + name) { Email = name + "@contact" }.SaveForImport();
            await new PrestataireModel(s.Site.Id, "presta" + name) { EntrepriseId = "ent" + name, LotId = "lot", ContactId = "contact" + name }.SaveForImport();
            var reserve = await s.AddReserveAsync("Fissure " + name, null);
            reserve.EntrepriseId = "ent" + name;
            reserve.LotId = "lot";
            await reserve.Save();
            return reserve;
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void ListReminder_MailsEachCompanyAndItsContactThenKeepsTheReminderOnEachReserve(int companies) => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            // With one company the second reserve also uses "A", so both reserves belong to it;
            // with two companies it uses "B".
            var reserves = new[] { await ReserveOfAsync(s, "A"), await ReserveOfAsync(s, companies == 1 ? "A" : "B") };
            var vm = await s.OpenListAsync();
            await AppTestHost.Until(() => vm.DisplayedReserves.Count == 2);
            string mails = await AppTestHost.OpenedAsync(async () =>
            {
                // [⋮] reminder, each row's check box, then the check.
                ReserveSite.Tap(Wording.Business.reminder, "menu");
                // The check box lines are copied with ToList before any tap, so no tap runs while
                // Lines() is still being enumerated.
                foreach (var box in HostScreen.Lines().Where(l => l.Kind == "checkbox").ToList())
                    HostScreen.Tap(box.Number);
                ReserveSite.Tap("<f00c>");
                if (companies > 1)
                {
                    // One row per company, prepared at once; each is sent by a tap on its button.
                    await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<RelanceMultiplePopup>().Any());
                    var items = ((RelanceMultipleViewModel)PopupNavigation.Instance.PopupStack.OfType<RelanceMultiplePopup>().Single().BindingContext).RelanceItems;
                    await AppTestHost.Until(() => items.All(i => i.RelanceState == RelanceMultipleItemState.Prepared));
                    foreach (var item in items)
                    {
                        // The send button is the ContentButton bound to this item. Each item must
                        // reach Completed before the next one is tapped.
                        HostScreen.Tap(HostScreen.Lines().Single(l => l.View is ContentButton b && b.BindingContext == item).Number);
                        await AppTestHost.Until(() => item.RelanceState == RelanceMultipleItemState.Completed);
                    }
                }
                await AppTestHost.Until(() => !vm.IsReminderModeActive);
            });

            // One mail per company, even when two reserves belong to A, addressed to the contact
            // and then the company.
            var sent = companies == 1 ? new[] { "A@contact, A@company" } : new[] { "A@contact, A@company", "B@contact, B@company" };
            // Each mail line starts with the 9 characters "mail: to ". Substring(9) drops that
            // prefix and Split(';')[0] keeps the text up to the first ';', for example "A@contact,
            // A@company".
            Assert.Equal(sent, mails.Split('\n').Where(l => l.StartsWith("mail: to ")).Select(l => l.Substring(9).Split(';')[0]));
            Assert.False(vm.IsReminderModeActive);
            foreach (var r in reserves)
            {
                // Each reserve holds exactly one reminder entry, whose value is the signed-in
                // user's key.
                Assert.Equal(s.User.UserKey, (await ReserveSite.StoredAsync<ReserveOprModel>(r.Id)).RelanceHistory.Single().Value);
            }
        });
    }
}
