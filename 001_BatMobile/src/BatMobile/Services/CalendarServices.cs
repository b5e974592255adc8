/*
 * Wraps the bottom-sheet date picker view model in two awaitable helpers: one picks a single date,
 * the other a start and end date. Each call builds a fresh view model, awaits its PickAsync and
 * returns only the dates taken from its result.
 */
using BatMobile.SDK.Controls.Calendar;
using BatMobile.SDK.Controls.Calendar.BottomSheetDatePicker;
using System;
using System.Threading.Tasks;

namespace BatMobile.Services
{
    public static class CalendarServices
    {

        public static async Task<DateTime?> PickDateAsync(CalendarDateMode dateMode, DateTime? initialDate = null)
        {
            var calendarVm = new BottomSheetDatePickerViewModel(dateMode, CalendarSelectionMode.Unique, initialDate);
            CalendarResult primaryResult = await calendarVm.PickAsync();
            return primaryResult.PrimaryDate;
        }

        /// <summary>
        /// Either date may be null; the tuple takes PrimaryDate as the period start and
        /// SecondaryDate as the period end.
        /// </summary>
        public static async Task<(DateTime? PeriodStartDate, DateTime? PeriodEndDate)> PickPeriodAsync(CalendarDateMode dateMode, DateTime? initialDate = null,
            DateTime? initialPeriodEndDate = null)
        {
            var calendarPickerVm = new BottomSheetDatePickerViewModel(dateMode, CalendarSelectionMode.Range, initialDate, initialPeriodEndDate);
            var cameraResult = await calendarPickerVm.PickAsync();
            return (cameraResult.PrimaryDate, cameraResult.SecondaryDate);
        }
    }
}
