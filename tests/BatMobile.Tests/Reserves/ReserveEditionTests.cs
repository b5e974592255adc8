/*
 * Exercises editing an existing reserve through its form. ReserveSite.AddReserveAsync saves the
 * reserve directly, and the form is reached from the plan pin or the list row's chevron. Each test
 * waits for form.CanBeChecked before tapping the bar's check, then waits for the form page to
 * leave before reading anything. Each test reloads the reserve with StoredAsync to check one of
 * three things: the new state and its appended history, the photo left after one of two is
 * deleted, or the deadline mode set on the deadline field's view model.
 */
using System.Linq;
using BatMobile.Host.Platform;
using BatMobile.Site.Plan;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms.LegacyFields.DateButoir;
using BatMobile.Site.Reserve.OPR;
using BatMobile.SDK.Controls.StateRadioButtons;
using Xamarin.Forms;
using Xunit;

namespace BatMobile.Tests.Reserves
{
    public class ReserveEditionTests : SignedInTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EditedFromItsPinOrItsListRow_TheNewStateIsSavedAndAddedToTheHistory(bool fromPin) => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            // A position of (0.5, 0.5) gives the reserve a pin on the plan, which the pin path
            // needs.
            var reserve = await s.AddReserveAsync("Fissure", new Point(0.5, 0.5));
            if (fromPin)
            {
                var plan = (PlanViewModel)(await s.OpenPlanAsync()).ViewModel;
                // Pins exist only once LocalizedReserves fills; tapping "number1" before that
                // would find no button.
                await AppTestHost.Until(() => plan.LocalizedReserves.Any());
                ReserveSite.Tap("number1", "button"); // the pin
            }
            else
            {
                var list = await s.OpenListAsync();
                await AppTestHost.Until(() => list.DisplayedReserves.Count == 1);
                ReserveSite.Tap("<f054>", "tap"); // the row's chevron
            }
            // ShownFormAsync also waits for the form to finish loading, so both paths reach the
            // same ready form.
            var form = await ReserveSite.ShownFormAsync();

            // The description tab's "closed" state button.
            HostScreen.Tap(HostScreen.Lines().Single(l => l.View is CustomRadioButton b && Equals(b.CommandParameter, ReserveModelBase.STATE_CLOS)).Number);
            // The navigation bar's check.
            await AppTestHost.Until(() => form.CanBeChecked);
            ReserveSite.Tap("<f00c>");
            // The form page leaving means the save has run, so the database read below sees it.
            await AppTestHost.Until(() => !(ReserveSite.CurrentPage is ReserveFormPage));

            var saved = await ReserveSite.StoredAsync<ReserveOprModel>(reserve.Id);
            Assert.Equal(ReserveModelBase.STATE_CLOS, saved.State);
            // The first entry comes from AddFirstHistoElements and the second from this edition;
            // the comparison also checks their order.
            Assert.Equal(new[] { ReserveModelBase.STATE_LEVE, ReserveModelBase.STATE_CLOS }, saved.OrderedStateHistory.Select(h => h.State));
        });

        [Fact]
        public void TwoPhotosAddedFromTheForm_OneDeletedWithItsButton_TheOtherIsSavedWithTheReserve() => AppTestHost.Run(async () =>
        {
            var s = await ReserveSite.CreateAsync();
            // No position is given because this form is opened from the list, not from a pin.
            var reserve = await s.AddReserveAsync("Fissure", null);
            var list = await s.OpenListAsync();
            await AppTestHost.Until(() => list.DisplayedReserves.Count == 1);
            ReserveSite.Tap("<f054>", "tap");
            var form = await ReserveSite.ShownFormAsync();

            // The description tab's gallery "+", a photo picked, its annotation validated as it is; twice.
            AppTestHost.PickedFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".png");
            using (var image = SkiaSharp.SKImage.FromBitmap(new SkiaSharp.SKBitmap(40, 30)))
                System.IO.File.WriteAllBytes(AppTestHost.PickedFile, image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray());
            // The loop counter doubles as the expected photo count after each pass: 1, then 2.
            for (var count = 1; count <= 2; count++)
            {
                ReserveSite.Tap("<f03e> | <f067>", "tap");
                // The popup must be on the stack before its row check is tapped.
                await AppTestHost.Until(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any());
                ReserveSite.Tap("<f00c>", "row");
                // Waiting for the stack to empty as well keeps the second "+" tap from landing
                // while the first popup is still shown.
                await AppTestHost.Until(() => form.DescriptionVM.Photos.Count == count && !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any());
            }
            // No photo selected, no photo's buttons; the first photo selected (a tap on it), its delete button, confirmed.
            static bool DeleteShown() => HostScreen.Lines().Any(l => l.Text == "<f2ed>" && l.Kind != "menu");
            // This is checked first so that the later wait shows that the tap on the photo made
            // the button appear.
            await AppTestHost.Until(() => !DeleteShown());
            HostScreen.Tap(HostScreen.Lines().First(l => (l.Text ?? "").EndsWith(".jpg")).Number);
            await AppTestHost.Until(DeleteShown);
            // The answer is set before the delete tap so the confirmation is answered yes when it
            // is asked.
            ReserveSite.Answer(true);
            HostScreen.Tap(HostScreen.Lines().First(l => l.Text == "<f2ed>" && l.Kind != "menu").Number);
            // CanBeChecked is awaited together with the count so the check tap below is not
            // ignored.
            await AppTestHost.Until(() => form.DescriptionVM.Photos.Count == 1 && form.CanBeChecked);
            ReserveSite.Tap("<f00c>");
            await AppTestHost.Until(() => !(ReserveSite.CurrentPage is ReserveFormPage));

            Assert.Single((await ReserveSite.StoredAsync<ReserveOprModel>(reserve.Id)).Photos);
        });

        /// <summary>The deadline field's whole value is the reserve's deadline, and a value set on it is saved with the reserve.</summary>
        [Fact]
        public void DeadlineFieldsValue_IsTheReservesDeadline_AndSetOnItIsSaved() => AppTestHost.Run(async () =>
        {
            // With only title and deadline fields, the description tab holds exactly one
            // ReserveDateButoirFieldViewModel, which the Single below requires.
            var s = await ReserveSite.CreateAsync(formFields: new[] { "IntituleFieldId", "DateButoirFieldId" });
            var reserve = await s.AddReserveAsync("Fissure", null);
            reserve.DateButoir = new System.DateTime(2026, 1, 5, 0, 0, 0, System.DateTimeKind.Utc);
            // The reserve is saved before the form opens, so the form loads this deadline from
            // storage.
            await reserve.Save();
            var list = await s.OpenListAsync();
            await AppTestHost.Until(() => list.DisplayedReserves.Count == 1);
            ReserveSite.Tap("<f054>", "tap");
            var form = await ReserveSite.ShownFormAsync();
            var field = form.DescriptionVM.FieldsVMs.OfType<ReserveDateButoirFieldViewModel>().Single();

            // A plain date deadline shows as mode Date with the same date.
            Assert.Equal((reserve.DateButoir, DateButoirModes.Date), (field.DateButoirValue.DateButoir, field.DateButoirValue.DateButoirMode));
            // The value is replaced as a whole: the date is kept and only the mode changes.
            field.DateButoirValue = new DateButoirValue(field.DateButoirValue.DateButoir, DateButoirModes.Asap);
            // The navigation bar's check.
            await AppTestHost.Until(() => form.CanBeChecked);
            ReserveSite.Tap("<f00c>");
            await AppTestHost.Until(() => !(ReserveSite.CurrentPage is ReserveFormPage));

            // Only the mode is checked, read back from the database.
            Assert.Equal(DateButoirModes.Asap, (await ReserveSite.StoredAsync<ReserveOprModel>(reserve.Id)).DateButoirMode);
        });
    }
}
