// Stand-in for the Android head's CalendarService (002 Droid/SDK): no calendar app here, so the
// events added are kept in memory, and the calendar that would be shown is printed.
using System;
using System.Collections.Generic;
using BatMobile.Services;

namespace BatMobile.Host.Platform
{
    public class HostCalendarService : ICalendarService
    {
        private readonly List<(DateTime Start, DateTime End, string Title, string Description, string Location)> _events = new List<(DateTime, DateTime, string, string, string)>();

        public (bool Sucess, string Message) AddEventToCalendar(DateTime startDate, DateTime endDate, string title, string description, string location)
        {
            lock (_events)
            {
                _events.Add((ToMinute(startDate), ToMinute(endDate), title ?? string.Empty, description ?? string.Empty, location ?? string.Empty));
            }
            return (true, string.Empty);
        }

        /// <summary>
        /// As on Android: same texts (null as empty), and the stored times, cut to the minute, equal to
        /// the given ones.
        /// </summary>
        public bool CheckEventExist(DateTime startDate, DateTime endDate, string title, string description, string location)
        {
            lock (_events)
            {
                return _events.Contains((startDate, endDate, title ?? string.Empty, description ?? string.Empty, location ?? string.Empty));
            }
        }

        public void ShowCalendar(DateTime date) => Console.WriteLine($"open: calendar at {date:g}");

        private static DateTime ToMinute(DateTime date) => date.AddTicks(-(date.Ticks % TimeSpan.TicksPerMinute));
    }
}
