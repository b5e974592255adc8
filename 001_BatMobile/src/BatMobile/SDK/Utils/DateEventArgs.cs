/*
 * Carries a single DateTime as an event payload.
 */
using System;

namespace BatMobile.SDK.Utils
{
    public class DateEventArgs : EventArgs
    {
        public DateTime Date { get; set; }

        public DateEventArgs(DateTime date) : base()
        {
            this.Date = date;
        }
    }
}
