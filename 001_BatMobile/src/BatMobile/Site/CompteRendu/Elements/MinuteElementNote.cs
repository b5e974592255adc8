/*
 * Note element of a minute, either a task or a note, with state, completion, urgency, pictures and
 * a set of planned and actual dates. The main constructor fills unset dates with
 * ApplicationServices.NO_DATE_SELECTED. The copy constructor duplicates another note under a given
 * id, and Clone uses it with either the same Id or one from IdFactory. Equals compares every field
 * except Id and checks Pictures without regard to order. A deserialization hook turns a
 * DateTime.MinValue reference date into the same sentinel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Save;
using SolbeRia.XForms.SDK.Controls.Gantt;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Elements
{
    [System.Serializable]
    public class MinuteElementNote : MinuteElementBase
    {
        public MinuteNoteState State { get; set; }
        public MinuteNoteType Type { get; set; }
        public PhotoSize PicturesSize { get; set; }
        public DateFormat DateFormat { get; set; }

        public double Completion { get; set; }
        public bool PM { get; set; }
        public bool IsUrgent { get; set; }
        public bool HasCompletion { get; set; }
        public int Reminder { get; set; }

        public DateTime CreationDate { get; set; }
        public DateTime ExpectedStartDate { get; set; }
        public DateTime ExpectedEndDate { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime CustomDelayReferenceDate { get; set; }

        public DelayComputationMode DelayComputationMode { get; set; }

        public List<string> Pictures { get; set; }

        /// <summary>
        /// Used by deserializers. Only DateFormat gets a value, so Pictures stays null and State,
        /// Type and the dates keep their type defaults until data fills them.
        /// </summary>
        public MinuteElementNote() : base()
        {
            DateFormat = DateFormat.WeekdayAndMonth;
        }

        public MinuteElementNote(
            string id,
            int reportNumber,
            DateTime creationDate,
            DateFormat dateFormat = DateFormat.WeekdayAndMonth) : base(id, reportNumber)
        {
            Pictures = new List<string>();
            State = MinuteNoteState.Todo;
            Type = MinuteNoteType.Task;
            PicturesSize = PhotoSize.Small;
            DateFormat = dateFormat;
            DelayComputationMode = DelayComputationMode.Auto;
            CreationDate = creationDate;
            ExpectedStartDate = ApplicationServices.NO_DATE_SELECTED;
            ExpectedEndDate = ApplicationServices.NO_DATE_SELECTED;
            StartDate = ApplicationServices.NO_DATE_SELECTED;
            EndDate = ApplicationServices.NO_DATE_SELECTED;
            CustomDelayReferenceDate = ApplicationServices.NO_DATE_SELECTED;
        }

        /// <summary>
        /// Pictures is copied into a new list, so adding to one note's list does not change the
        /// other. note and its Pictures must not be null.
        /// </summary>
        public MinuteElementNote(string id, MinuteElementNote note) : base(id, note)
        {
            CreationDate = note.CreationDate;
            State = note.State;
            Type = note.Type;
            Completion = note.Completion;
            PM = note.PM;
            IsUrgent = note.IsUrgent;
            HasCompletion = note.HasCompletion;
            Reminder = note.Reminder;
            ExpectedStartDate = note.ExpectedStartDate;
            ExpectedEndDate = note.ExpectedEndDate;
            StartDate = note.StartDate;
            EndDate = note.EndDate;
            Pictures = note.Pictures.ToList();
            PicturesSize = note.PicturesSize;
            DateFormat = note.DateFormat;
            CustomDelayReferenceDate = note.CustomDelayReferenceDate;
            DelayComputationMode = note.DelayComputationMode;
        }
        
        /// <summary>
        /// A note built by the parameterless constructor keeps CustomDelayReferenceDate at
        /// DateTime.MinValue when the data gives it no value. This hook maps that value to the
        /// sentinel the other constructors use.
        /// </summary>
        [OnDeserialized]
        // ReSharper disable once UnusedParameter.Local (passed by reflection)
        void OnDeserialized(StreamingContext c)
        {
            CustomDelayReferenceDate = CustomDelayReferenceDate == DateTime.MinValue
                ? ApplicationServices.NO_DATE_SELECTED
                : CustomDelayReferenceDate;
        }

        /// <summary>
        /// With keepId false the copy gets a fresh id from IdFactory for this type. All other
        /// fields come from the copy constructor.
        /// </summary>
        public override MinuteElementBase Clone(bool keepId = true)
            => new MinuteElementNote(keepId ? Id : IdFactory.CreateId(typeof(MinuteElementNote)), this);

        /// <summary>
        /// base.Equals checks type, ReportNumber, Content and IsShownInPlanning, and Id is left out
        /// here as well.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType()) return false;

            var notes = (MinuteElementNote) obj;
            // Pictures match when the counts are equal and concatenating both lists gives no more
            // distinct values than this list's count. Order is therefore ignored: [a, b] equals
            // [b, a], but [a, b] and [a, c] differ because they give 3 distinct values against 2.
            return base.Equals(obj) &&
                   State == notes.State &&
                   Type == notes.Type &&
                   Completion == notes.Completion &&
                   PM == notes.PM &&
                   IsUrgent == notes.IsUrgent &&
                   HasCompletion == notes.HasCompletion &&
                   Reminder == notes.Reminder &&
                   CreationDate == notes.CreationDate &&
                   ExpectedStartDate == notes.ExpectedStartDate &&
                   ExpectedEndDate == notes.ExpectedEndDate &&
                   StartDate == notes.StartDate &&
                   EndDate == notes.EndDate &&
                   Pictures.Count == notes.Pictures.Count &&
                   Pictures.Concat(notes.Pictures).Distinct().Count() == Pictures.Count &&
                   PicturesSize == notes.PicturesSize &&
                   DateFormat == notes.DateFormat &&
                   CustomDelayReferenceDate == notes.CustomDelayReferenceDate &&
                   DelayComputationMode == notes.DelayComputationMode;
        }

        /// <summary>
        /// Same Id-only hash as the base class, 0 for a null Id.
        /// </summary>
        public override int GetHashCode()
        {
            return Id?.GetHashCode() ?? 0;
        }
    }
}
