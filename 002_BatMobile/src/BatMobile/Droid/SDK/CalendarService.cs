/*
 * Adds events through the system calendar's insert screen, checks whether a matching event already
 * exists, and opens the calendar app at a date. AddEventToCalendar never throws and reports
 * failure as (false, exception message). CheckEventExist first filters provider rows by
 * description, location and title, then compares start and end to the minute in each event's own
 * time zone.
 */
using Android.Content;
using Android.OS;
using Android.Provider;
using BatMobile.Services;
using SolbeRia.XForms.SDK.Utils;
using System;
using Xamarin.Essentials;

namespace BatMobile.Droid.SDK
{
    public class CalendarService : ICalendarService
    {
        /// <summary>
        /// Builds epoch milliseconds from the given fields in the device's default time zone; month
        /// is zero-based as in java.util.Calendar.
        /// </summary>
        private long GetDateTimeMS(int yr, int month, int day, int hr, int min)
        {
            Java.Util.Calendar c = Java.Util.Calendar.GetInstance(Java.Util.TimeZone.Default);
            c.Set(Java.Util.CalendarField.DayOfMonth, day);
            c.Set(Java.Util.CalendarField.HourOfDay, hr);
            c.Set(Java.Util.CalendarField.Minute, min);
            c.Set(Java.Util.CalendarField.Month, month);
            c.Set(Java.Util.CalendarField.Year, yr);

            return c.TimeInMillis;
        }

        public (bool IsSuccess, string Message) AddEventToCalendar(DateTime startDate, DateTime endDate, string title, string description, string location)
        {
            bool isShowed = true;
            string message = string.Empty;
            try
            {
                Intent intent = new Intent(Intent.ActionInsert);

                intent.SetData(CalendarContract.Events.ContentUri);

                // NewTask is required because the activity is started from the application context
                // rather than from an activity.
                intent.AddFlags(ActivityFlags.NewTask);

                intent.PutExtra("calendar_id", 2);
                intent.PutExtra("title", title);
                intent.PutExtra("description", description);
                // DateTime months run 1 to 12, so March (Month 3) is passed as 2.
                intent.PutExtra("beginTime", GetDateTimeMS(startDate.Year, startDate.Month - 1, startDate.Day, startDate.Hour, startDate.Minute));
                intent.PutExtra("endTime", GetDateTimeMS(endDate.Year, endDate.Month - 1, endDate.Day, endDate.Hour, endDate.Minute));
                intent.PutExtra("eventLocation", location);

                Android.App.Application.Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                // Any failure, such as no app able to handle the insert intent, becomes (false,
                // message); success returns (true, empty string).
                isShowed = false;
                message = ex.Message;
            }

            return (isShowed, message);
        }

        public bool CheckEventExist(DateTime startDate, DateTime endDate, string title, string description, string location)
        {
            var eventUri = CalendarContract.Events.ContentUri;
            var eventCursorProjection = new string[] { CalendarContract.EventsColumns.Dtstart, CalendarContract.EventsColumns.Dtend, CalendarContract.EventsColumns.EventTimezone };

            string whereStatment = "(description = ? AND eventLocation = ? AND title = ?)";
            // Null arguments become empty strings so every placeholder gets a value.
            var whereArgs = new string[] { description ?? string.Empty, location ?? string.Empty, title ?? string.Empty };

            var eventCursor = Xamarin.Forms.Forms.Context.ContentResolver.Query(eventUri, eventCursorProjection, whereStatment, whereArgs, null);

            int count = 0;
            while (eventCursor.MoveToNext())
            {
                string gotDtStart = eventCursor.GetString(0);
                string gotDtEnd = eventCursor.GetString(1);
                // Rows with no end time are skipped and never counted.
                if (gotDtEnd == null)
                {
                    continue;
                }
                string gotTimeZone = eventCursor.GetString(2);
                // The stored start and end are parsed as numbers, turned into dates by
                // DateTools.DateFromUnixEpoch, then converted from UTC into the event's time zone.
                var gotDateStart = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTools.DateFromUnixEpoch(double.Parse(gotDtStart)), TimeZoneInfo.Utc.Id, gotTimeZone);
                var gotDateEnd = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTools.DateFromUnixEpoch(double.Parse(gotDtEnd)), TimeZoneInfo.Utc.Id, gotTimeZone);

                // Seconds and milliseconds are dropped, so 10:30:45.500 becomes 10:30:00.000. The
                // difference must then be exactly zero minutes, so startDate and endDate
                // themselves need zero seconds to match.
                gotDateStart = gotDateStart.AddSeconds(-gotDateStart.Second);
                gotDateStart = gotDateStart.AddMilliseconds(-gotDateStart.Millisecond);

                gotDateEnd = gotDateEnd.AddSeconds(-gotDateEnd.Second);
                gotDateEnd = gotDateEnd.AddMilliseconds(-gotDateEnd.Millisecond);

                var startDiff = (startDate - gotDateStart).TotalMinutes;
                var endDiff = (endDate - gotDateEnd).TotalMinutes;

                if (startDiff == 0)
                {
                    if (endDiff == 0)
                    {
                        count++;
                    }
                }
            }

            // True when at least one row matched; the cursor is read to the end either way.
            return count > 0;
        }

        public void ShowCalendar(DateTime date)
        {
            var ctx = Android.App.Application.Context;
            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse("content://com.android.calendar/time/" + date.ToUnixEpoch().ToString()));
            // If no activity can handle the view intent, the method returns silently instead of
            // throwing.
            var intentIsOK = ctx.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly).Count > 0;
            if (!intentIsOK)
            {
                return;
            }

            Platform.CurrentActivity.StartActivity(intent);
        }
    }
}
