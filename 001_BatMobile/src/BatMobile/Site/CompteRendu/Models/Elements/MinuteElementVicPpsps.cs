/*
 * Note element that adds two dates, VicDate and PpspsDate, to MinuteElementNote, and is created in
 * day format. Clone copies it with the same id or a fresh one. Equality adds the two dates to the
 * base comparison, while the hash uses only the id.
 */
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Skeleton.Save;
using SolbeRia.XForms.SDK.Utils;
using System;
using BatMobile.Skeleton;

namespace BatMobile.Site.CompteRendu.Models.Elements
{
    /// <summary>
    /// Classe représentant l'élément vic ppsps
    /// </summary>
    [System.Serializable]
    public class MinuteElementVicPpsps : MinuteElementNote
    {
        /// <summary>
        /// Date de la vic
        /// </summary>
        public DateTime VicDate { get; set; }

        /// <summary>
        /// Date du ppsps
        /// </summary>
        public DateTime PpspsDate { get; set; }

        public MinuteElementVicPpsps() { }

        public MinuteElementVicPpsps(string id, int reportNumber, DateTime creationDate) : base(id, reportNumber, creationDate, DateFormat.Day)
        {
            // NO_DATE_SELECTED marks a date as not chosen, the same marker the delay computation
            // tests for.
            VicDate = ApplicationServices.NO_DATE_SELECTED;
            PpspsDate = ApplicationServices.NO_DATE_SELECTED;
        }

        public MinuteElementVicPpsps(string id, MinuteElementVicPpsps elementVicPpsps) : base(id, elementVicPpsps)
        {
            VicDate = elementVicPpsps.VicDate;
            PpspsDate = elementVicPpsps.PpspsDate;
        }

        /// <summary>
        /// With keepId false, a new id is drawn from IdFactory, so the copy has its own identity.
        /// </summary>
        public override MinuteElementBase Clone(bool keepId = true)
        {
            return new MinuteElementVicPpsps(keepId ? Id : IdFactory.CreateId(typeof(MinuteElementVicPpsps)), this);
        }

        /// <summary>
        /// Comparaison de MinuteElementVicPpsps
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // The exact type check means this never equals a plain note or a subclass instance,
            // even when the fields match.
            if (obj == null || GetType() != obj.GetType())
                return false;

            MinuteElementVicPpsps elementVicPpsps = (MinuteElementVicPpsps)obj;

            return base.Equals(obj) && VicDate == elementVicPpsps.VicDate && PpspsDate == elementVicPpsps.PpspsDate;
        }

        /// <summary>
        /// Uses only Id, so objects that compare equal must share an Id for hashed collections to
        /// work. A null Id hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}
