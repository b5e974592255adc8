/*
 * Drives an OBVOBEX reserve's appointments field through the app's screens, as a user would. Each
 * test builds a site with ReserveSite, tags a reserve with the handover module and opens its form
 * from that module's list. It then works the appointment popup and the navigation bar's check, and
 * reads back what the database holds through StoredAsync. The first test proposes an appointment,
 * moves it a week later as accepted by the client, checks the calendar question and the saved
 * date, state and times, and checks them again after a reopen. The second seeds a refused
 * appointment and checks that a first typed comment is saved.
 */
using System;
using System.IO;
using System.Linq;
using BatMobile.CouchDB.Document;
using BatMobile.Host.Platform;
using BatMobile.Modules;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Forms.LegacyFields.RDV;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.Resolver;
using Rg.Plugins.Popup.Services;
using BatMobile.Site.Reserve.ReservesList;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class AppointmentTests : SignedInTests
    {
        [Fact]
        public void ProposedThenRescheduledAndAccepted_IsSavedAndAddedToTheCalendar() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var reserve = await s.AddReserveAsync("Fissure", null);
            // The reserve is tagged with the handover module and saved before the OBVOBEX list
            // opens, so the list is expected to show exactly this one row.
            reserve.ReserveModuleId = BatMobile.Site.Reserve.ReserveModules.ReserveModules.ObvobexModule.Id;
            await reserve.Save();
            // The handover module's list, the reserve's row, its form.
            var list = await s.OpenListAsync(ApplicationModule.OBVOBEX);
            await AppTestHost.Until(() => list.DisplayedReserves.Count == 1);
            ReserveSite.Tap("<f054>", "tap");
            var form = await ReserveSite.ShownFormAsync();
            var field = ((ReserveEditionViewModel)form.DescriptionVM).AppointmentsFieldViewModel;
            // Editor reads the view model again on every call, from the only AppointmentPopup on
            // the popup stack. Single throws when no popup or more than one is open, so each call
            // must come after a wait for the popup.
            AppointmentEditionViewModel Editor() => (AppointmentEditionViewModel)PopupNavigation.Instance.PopupStack.OfType<AppointmentPopup>().Single().BindingContext;

            // The field's "proposal", then the popup's "validate".
            ReserveSite.Tap(Wording.Business.proposal, "tap");
            await AppTestHost.Until(() => PopupNavigation.Instance.PopupStack.OfType<AppointmentPopup>().Any());
            (Editor().StartTime, Editor().EndTime) = (new TimeSpan(10, 0, 0), new TimeSpan(12, 0, 0));
            ReserveSite.Tap(Wording.Skeleton.validate, "tap");
            await AppTestHost.Until(() => field.AppointmentsCollection.Any());
            var proposed = field.AppointmentsCollection.Single();
            // A new proposal is stored in the Waiting state until the editor changes its state.
            Assert.Equal(AppointmentStateEnum.Waiting, proposed.Appointment.State);

            await proposed.OpenEditorCommand.ExecuteAsync();
            var editor = Editor();
            // Moves the proposal one week on from the editor's date: a proposal for the 3rd
            // becomes the 10th. The same value is later matched against the opened calendar entry
            // and the stored date.
            DateTime day = editor.Date.AddDays(7);
            editor.Date = day;
            editor.State = editor.StatesList.Single(st => st.AppointmentState == AppointmentStateEnum.ClientAccepted);
            // Answer(true) answers yes in advance and clears the recorded alerts, so Asked below
            // lists only the questions raised from here on. Only the add-to-calendar question is
            // expected.
            ReserveSite.Answer(true);
            // OpenedAsync returns what the app opens during the lambda. The calendar entry is
            // expected to start with the accepted day in the general "g" date format.
            string opened = await AppTestHost.OpenedAsync(async () =>
            {
                await editor.ValidateCommand.ExecuteAsync();
                // Added to the calendar when accepted: the next tap shows it there.
                await proposed.OpenAppointmentOnCalendarCommand.ExecuteAsync();
            });
            Assert.Equal(new[] { Wording.Business.addAppointmentToCalendar }, ReserveSite.Asked);
            Assert.StartsWith($"open: calendar at {day:g}", opened);

            // The navigation bar's check.
            await AppTestHost.Until(() => form.CanBeChecked);
            ReserveSite.Tap("<f00c>");
            await AppTestHost.Until(() => ReserveSite.CurrentPage is ReservesListPage);
            var saved = await ReserveSite.StoredAsync<Appointments>(Appointments.Prefix + reserve.Id);
            // The stored appointments document must carry the ToUpdate flag after the form is
            // checked.
            Assert.Equal(ActionFlag.ToUpdate, saved.ActionFlag);
            Assert.Equal((day, AppointmentStateEnum.ClientAccepted), (saved.ListAppointment.Single().Date, saved.ListAppointment.Single().State));

            // Reopened from the list and validated unchanged: its times stay.
            ReserveSite.Tap("<f054>", "tap");
            form = await ReserveSite.ShownFormAsync();
            // Reopens the editor and changes nothing. Validating must keep the 10:00 to 12:00
            // times, which the stored document is checked for below.
            await ((ReserveEditionViewModel)form.DescriptionVM).AppointmentsFieldViewModel.AppointmentsCollection.Single().OpenEditorCommand.ExecuteAsync();
            Assert.Equal(new TimeSpan(10, 0, 0), Editor().StartTime);
            ReserveSite.Tap(Wording.Skeleton.validate, "tap");
            await AppTestHost.Until(() => form.CanBeChecked);
            ReserveSite.Tap("<f00c>");
            await AppTestHost.Until(() => ReserveSite.CurrentPage is ReservesListPage);
            saved = await ReserveSite.StoredAsync<Appointments>(Appointments.Prefix + reserve.Id);
            Assert.Equal((new TimeSpan(10, 0, 0), new TimeSpan(12, 0, 0)), (saved.ListAppointment.Single().StartTime, saved.ListAppointment.Single().EndTime));
        });

        /// <summary>Every proposal refused by the client and no comment stored yet: the first comment typed is saved.</summary>
        [Fact]
        public void AllProposalsRefused_AFirstCommentTyped_IsSaved() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            var reserve = await s.AddReserveAsync("Fissure", null);
            reserve.ReserveModuleId = BatMobile.Site.Reserve.ReserveModules.ReserveModules.ObvobexModule.Id;
            await reserve.Save();
            // Its appointments as the sync leaves them: one proposal, refused by the client, no comment.
            var stored = new Appointments(Appointments.Prefix + reserve.Id, s.Site.Id, reserve.Id);
            // The seeded appointment is for today and in the ClientRefused state, so every
            // proposal is refused and no comment is stored yet.
            stored.ListAppointment.Add(new Appointment(DateTime.Today, new TimeSpan(10, 0, 0), new TimeSpan(12, 0, 0), AppointmentStateEnum.ClientRefused));
            // Stored with SaveForImport under Appointments.Prefix plus the reserve id, the same
            // key that StoredAsync reads at the end.
            await stored.SaveForImport();
            var list = await s.OpenListAsync(ApplicationModule.OBVOBEX);
            await AppTestHost.Until(() => list.DisplayedReserves.Count == 1);
            ReserveSite.Tap("<f054>", "tap");
            var form = await ReserveSite.ShownFormAsync();

            // The field's comment box, then the navigation bar's check.
            HostScreen.Type(HostScreen.Lines().Single(l => l.View is BatMobile.SDK.Controls.MultilineEntry).Number, "Client absent");
            await AppTestHost.Until(() => form.CanBeChecked);
            ReserveSite.Tap("<f00c>");
            await AppTestHost.Until(() => ReserveSite.CurrentPage is ReservesListPage);
            Assert.Equal("Client absent", (await ReserveSite.StoredAsync<Appointments>(Appointments.Prefix + reserve.Id)).Comment);
        });
    }
}
