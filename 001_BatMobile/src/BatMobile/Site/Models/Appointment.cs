/*
 * Holds one serializable time slot: a date, start and end times of day, and a state. The full
 * constructor generates a new Id for each slot, while the parameterless constructor leaves every
 * member at its default so that deserializers can fill it in.
 */
using BatMobile.Skeleton.Save;
using System;

namespace BatMobile.Site.Models
{
    [Serializable]
    public class Appointment
    {
        public string Id { get; set; }
        public DateTime Date { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan EndTime { get; set; }
        public AppointmentStateEnum State { get; set; }

        public Appointment(DateTime date, TimeSpan startTime, TimeSpan endTime, AppointmentStateEnum state = AppointmentStateEnum.Waiting)
        {
            Date = date;
            StartTime = startTime;
            EndTime = endTime;
            State = state;
            Id = IdFactory.CreateId(typeof(Appointment));
        }

        public Appointment()
        {
        }

        /// <summary>
        /// Puts back the source Id over the one the constructor just generated, so the copy
        /// identifies the same slot.
        /// </summary>
        public Appointment Clone()
        {
            return new Appointment(Date, StartTime, EndTime, State)
            {
                Id = Id,
            };
        }

        /// <summary>
        /// Ignores Id, so two slots with different ids compare equal when their date, times and
        /// state match.
        /// </summary>
        public bool Compare(Appointment other)
        {
            return Date == other.Date && StartTime == other.StartTime && EndTime == other.EndTime && State == other.State;
        }
    }
}
