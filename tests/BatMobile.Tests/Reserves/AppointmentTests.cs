using System;
using System.IO;
using System.Linq;
using BatMobile.CouchDB.Document;
using BatMobile.Modules;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Forms.LegacyFields.RDV;
using BatMobile.Site.Reserve.OBVOBEX;
using BatMobile.Site.Reserve.Resolver;
using Rg.Plugins.Popup.Services;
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
            reserve.ReserveModuleId = BatMobile.Site.Reserve.ReserveModules.ReserveModules.ObvobexModule.Id;
            var service = new ObvobexReserveAccessService(new ModuleContext());
            var form = new ReserveFormViewModel(reserve.Accept<ReserveEditionViewModelBase>(new ReserveEditionViewModelResolver(service)), service);
            await form.InitAsync();
            var field = ((ReserveEditionViewModel)form.DescriptionVM).AppointmentsFieldViewModel;
            AppointmentEditionViewModel Editor() => (AppointmentEditionViewModel)PopupNavigation.Instance.PopupStack.OfType<AppointmentPopup>().Single().BindingContext;

            await field.CreateNewAppointmentCommand.ExecuteAsync();
            await Editor().ValidateCommand.ExecuteAsync();
            var proposed = field.AppointmentsCollection.Single();
            Assert.Equal(AppointmentStateEnum.Waiting, proposed.Appointment.State);

            await proposed.OpenEditorCommand.ExecuteAsync();
            var editor = Editor();
            DateTime day = editor.Date.AddDays(7);
            editor.Date = day;
            editor.State = editor.StatesList.Single(st => st.AppointmentState == AppointmentStateEnum.ClientAccepted);
            ReserveSite.Answer(true);
            string opened = await AppTestHost.OpenedAsync(async () =>
            {
                await editor.ValidateCommand.ExecuteAsync();
                // Added to the calendar when accepted: the next tap shows it there.
                await proposed.OpenAppointmentOnCalendarCommand.ExecuteAsync();
            });
            Assert.Equal(new[] { Wording.Business.addAppointmentToCalendar }, ReserveSite.Asked);
            Assert.StartsWith($"open: calendar at {day:g}", opened);

            Assert.True(await form.ValidateFormPageAsync(false));
            var saved = await ReserveSite.StoredAsync<Appointments>(Appointments.Prefix + reserve.Id);
            Assert.Equal(ActionFlag.ToUpdate, saved.ActionFlag);
            Assert.Equal((day, AppointmentStateEnum.ClientAccepted), (saved.ListAppointment.Single().Date, saved.ListAppointment.Single().State));
        });
    }
}
