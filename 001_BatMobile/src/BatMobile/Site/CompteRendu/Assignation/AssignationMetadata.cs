/*
 * Holds the settings of one assignment record, keyed by the triple TacheId, EntrepriseId and
 * ContactId, along with helpers that compare records and turn MinuteAttendance values into text
 * and colours. TargetSame and IsEntrepriseMetadata look only at that triple. The constructors,
 * Clone and Copy move the settings between instances. Validate carries the next-summons choice
 * into the current one and resets presence and the custom time flag.
 */
using System;
using BatMobile.Site.Assignation;
using SolbeRia.XForms.SDK.Controls.Gantt;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Assignation
{
    public static class AssignationMetadataExtension
    {
        /// <summary>
        /// True when both records have the same TacheId, EntrepriseId and ContactId. Strings
        /// compare by ordinal value and two nulls match. Settings such as Presence or Penalty play
        /// no part.
        /// </summary>
        public static bool TargetSame(this AssignationMetadata me, AssignationMetadata other)
        {
            return me.TacheId == other.TacheId &&
                   me.EntrepriseId == other.EntrepriseId &&
                   me.ContactId == other.ContactId;
        }

        /// <summary>
        /// A null record returns false. A record matches when it has TacheId and EntrepriseId but
        /// no ContactId. For example, (t1, e1, null) is true and (t1, e1, c1) is false.
        /// </summary>
        public static bool IsEntrepriseMetadata(this AssignationMetadata metadata)
        {
            return metadata != null && 
                   metadata.TacheId != null &&
                   metadata.EntrepriseId != null &&
                   metadata.ContactId == null;
        }

        /// <summary>
        /// Adds an exact match on the given ids to the shape check above. A null metadata returns
        /// false instead of throwing, because the first check runs first and &amp;&amp; stops
        /// there.
        /// </summary>
        public static bool IsEntrepriseMetadata(this AssignationMetadata metadata,
                                                string entrepriseId,
                                                string tacheId)
        {
            return metadata.IsEntrepriseMetadata() &&
                   entrepriseId == metadata.EntrepriseId &&
                   tacheId == metadata.TacheId;
        }
    }

    /// <summary>
    /// Record defaults come from the three-id constructor. The parameterless one leaves every
    /// setting at its type default, so IsEnabled is false, for example.
    /// </summary>
    [Serializable]
    public class AssignationMetadata : IAssignation
    {
        public string TacheId { get; set; }
        public string EntrepriseId { get; set; }
        public string ContactId { get; set; }

        public bool IsCustom { get; set; }
        public double Headcount { get; set; }
        public string Penalty { get; set; }
        public bool Diffusion { get; set; }
        public bool IsSummoned { get; set; }
        public bool IsEnabled { get; set; }
        public MinuteAttendance Presence { get; set; }
        public bool IsSummonedToNext { get; set; }
        public bool HasCustomSummonedTime { get; set; }
        public TimeSpan CustomSummonedTime { get; set; }

        /// <summary>
        /// Needed for deserialization process.
        /// </summary>
        public AssignationMetadata()
        {
        }

        /// <summary>
        /// Starts a fresh record that is enabled, diffused, summoned to next, not summoned and has
        /// no presence. Headcount stays 0, Penalty stays null and there is no custom summoned time.
        /// </summary>
        public AssignationMetadata(
            string tacheId,
            string entrepriseId,
            string contactId)
        {
            TacheId = tacheId;
            EntrepriseId = entrepriseId;
            ContactId = contactId;

            IsCustom = false;
            Presence = MinuteAttendance.None;
            Diffusion = true;
            IsSummoned = false;
            IsSummonedToNext = true;
            IsEnabled = true;
        }

        /// <summary>
        /// Copies every setting from assignation onto a new id triple, so one record's settings can
        /// be reused for different ids. assignation must not be null.
        /// </summary>
        public AssignationMetadata(
            string tacheId,
            string entrepriseId,
            string contactId,
            AssignationMetadata assignation)
        {
            TacheId = tacheId;
            EntrepriseId = entrepriseId;
            ContactId = contactId;

            IsCustom = assignation.IsCustom;
            IsEnabled = assignation.IsEnabled;
            IsSummoned = assignation.IsSummoned;
            IsSummonedToNext = assignation.IsSummonedToNext;
            Presence = assignation.Presence;
            HasCustomSummonedTime = assignation.HasCustomSummonedTime;
            CustomSummonedTime = assignation.CustomSummonedTime;
            Diffusion = assignation.Diffusion;
            Headcount = assignation.Headcount;
            Penalty = assignation.Penalty;
        }

        /// <summary>
        /// True only when every checked setting is at its reset state. IsCustom and
        /// CustomSummonedTime are not checked, and Headcount must be exactly 0. A record from the
        /// three-id constructor returns false until IsSummoned is set, since that constructor
        /// leaves it false.
        /// </summary>
        public bool IsDefault()
        {
            return !HasCustomSummonedTime &&
                   Presence == MinuteAttendance.None &&
                   Diffusion &&
                   IsEnabled &&
                   IsSummoned &&
                   IsSummonedToNext &&
                   string.IsNullOrEmpty(Penalty) &&
                   Headcount == 0;
        }

        /// <summary>
        /// Gives a new instance with the same ids and settings. Penalty is a string and Presence an
        /// enum, so the clone shares no mutable state with the source.
        /// </summary>
        public AssignationMetadata Clone()
        {
            return new AssignationMetadata(TacheId, EntrepriseId, ContactId)
            {
                Presence = Presence,
                Diffusion = Diffusion,
                IsCustom = IsCustom,
                IsEnabled = IsEnabled,
                IsSummoned = IsSummoned,
                IsSummonedToNext = IsSummonedToNext,
                Penalty = Penalty,
                Headcount = Headcount,
                HasCustomSummonedTime = HasCustomSummonedTime,
                CustomSummonedTime = CustomSummonedTime
            };
        }

        /// <summary>
        /// Overwrites this instance in place, ids included, so existing references to it see the
        /// source's values. from must not be null.
        /// </summary>
        public void Copy(AssignationMetadata from)
        {
            TacheId = from.TacheId;
            EntrepriseId = from.EntrepriseId;
            ContactId = from.ContactId;
            IsCustom = from.IsCustom;
            Presence = from.Presence;
            Diffusion = from.Diffusion;
            IsEnabled = from.IsEnabled;
            IsSummoned = from.IsSummoned;
            IsSummonedToNext = from.IsSummonedToNext;
            Penalty = from.Penalty;
            Headcount = from.Headcount;
            HasCustomSummonedTime = from.HasCustomSummonedTime;
            CustomSummonedTime = from.CustomSummonedTime;
        }

        /// <summary>
        /// Trace: when IsSummonedToNext is false, IsSummoned becomes false and IsSummonedToNext
        /// becomes true. The custom time flag is cleared but CustomSummonedTime keeps its value,
        /// and other settings are untouched.
        /// </summary>
        public void Validate()
        {
            IsSummoned = IsSummonedToNext;
            IsSummonedToNext = true;
            HasCustomSummonedTime = false;
            Presence = MinuteAttendance.None;
        }
    }
    
    public static class MinuteAttendanceExtensions
    {
        /// <summary>
        /// Absent, Excused and Present map to localized Wording texts. None or any other value
        /// gives an empty string.
        /// </summary>
        public static string AttendanceToString(
            this MinuteAttendance attendance)
        {
            switch (attendance)
            {
                case MinuteAttendance.Absent:
                    return Wording.Minutes.absent;
                case MinuteAttendance.Excused:
                    return Wording.Minutes.excused;
                case MinuteAttendance.Present:
                    return Wording.Minutes.present;
            }

            return string.Empty;
        }
        
        /// <summary>
        /// Excused and Present use the same hex values as the InProgress and Done note states in
        /// MinuteNoteStateExtension. None or any other value is transparent.
        /// </summary>
        public static Color AttendanceToColor(this MinuteAttendance attendance)
        {
            switch (attendance)
            {
                case MinuteAttendance.Absent:
                    return Color.FromHex("#DC3545");
                case MinuteAttendance.Excused:
                    return Color.FromHex("#FFBD3F");
                case MinuteAttendance.Present:
                    return Color.FromHex("#00CA9A");
                default:
                    return Color.Transparent;
            }
        }
    }
}
