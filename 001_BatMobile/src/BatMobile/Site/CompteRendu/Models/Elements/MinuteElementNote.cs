/*
 * Computes how late a minute note is. ModeToString turns the computation mode into display
 * wording. The synchronous ComputeDelayAsync picks a reference date and a current date and
 * measures the gap. The asynchronous overload loads the minute date and the week mode, then calls
 * it.
 */
using BatMobile.Database.Accessors;
using BatMobile.Skeleton;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Models.Customization;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;
using BatMobile.Utils;

namespace BatMobile.Site.CompteRendu.Models.Elements
{
    public static class DelayComputationModeExtension
    {
        public static string ModeToString(this DelayComputationMode mode)
        {
            switch (mode)
            {
                case DelayComputationMode.Auto:
                    return Wording.Minutes.delayAuto;
                case DelayComputationMode.Custom:
                    return Wording.Minutes.delayCustomDate;
            }
            return string.Empty;
        }
    }

    public static class MinuteElementNoteExtension
    {
        public static int ComputeDelayAsync(this MinuteElementNote note, WeekMode delayMode, DateTime autoReferenceDate)
        {
            // Custom mode compares against the user-chosen reference date; every other mode uses
            // the expected end date.
            var referenceDate = note.DelayComputationMode == DelayComputationMode.Custom ? note.CustomDelayReferenceDate : note.ExpectedEndDate;
            if (referenceDate != ApplicationServices.NO_DATE_SELECTED)
            {
                var currentDate = autoReferenceDate;


                // A finished note is measured at its own end date, so its delay stops growing. A
                // finished note without an end date yields 0.
                if (note.State == MinuteNoteState.Done)
                {
                    if(note.EndDate != ApplicationServices.NO_DATE_SELECTED)
                    {
                        currentDate = note.EndDate;
                    }
                    else
                    {
                        return 0;
                    }
                }
                // Week-format notes pass both dates through GetLastDayOfWeek with DayOfWeek.Monday
                // and force SundayTosunday, whatever week mode the caller gave.
                if(note.DateFormat == DateFormat.Week)
                {
                    delayMode = WeekMode.SundayTosunday;
                    referenceDate = DateTools.GetLastDayOfWeek(referenceDate, DayOfWeek.Monday);
                    currentDate = DateTools.GetLastDayOfWeek(currentDate, DayOfWeek.Monday);
                }
                var delay = delayMode.ComputeDelay(referenceDate, currentDate);

                var delayInDays = delay;
                var delayInWeeks = delayInDays / 7;

                // Any format other than Day returns whole weeks by integer division, which
                // truncates toward zero: 13 days gives 1, and -13 gives -1.
                return note.DateFormat == DateFormat.Day ? delayInDays : delayInWeeks;
            }
            return 0;

        }


        ///<inheritdoc cref="ComputeDelayAsync(MinuteElementNote, WeekMode, DateTime)"/>
        public static async Task<int> ComputeDelayAsync(this MinuteElementNote note, string minuteId)
        {
            var siteMinute = await MinutesAccessor.GetMinutesInfosAsync(minuteId).NoSync();
            // Falls back to today at midnight when no minute infos are returned.
            var currentMinuteReferenceDate = siteMinute?.Date ?? DateTools.LocalTodayAtMidnightUtc();

            var minuteCustomisation = await MinutesAccessor.GetMinuteCustomizationAsync(minuteId).NoSync();
            // Without a customization document the week mode defaults to SundayTosaturday.
            var workingWeekMode = minuteCustomisation?.DelayMode ?? WeekMode.SundayTosaturday;
            return note.ComputeDelayAsync(workingWeekMode, currentMinuteReferenceDate);
        }
    }
}
