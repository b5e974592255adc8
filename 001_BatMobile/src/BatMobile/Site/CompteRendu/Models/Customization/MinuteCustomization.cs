/*
 * Per-minute user settings document. It adds to MinuteCustomizationBase the root id and minute id
 * it belongs to, and exposes IdRoot as its ancestor through IAncestorChild. Clone produces a copy
 * with the same Id through the copying constructor.
 */
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;
using SolbeRia.XForms.SDK.Utils;
using System;

namespace BatMobile.Site.CompteRendu.Models.Customization
{
    [SiteTable]
    [DatabaseTable(DatabaseTableType.Standard)]
    [System.Serializable]

    /// <summary>
    /// Personnalisation du compte rendu par l'utilisateur
    /// </summary>
    public class MinuteCustomization : MinuteCustomizationBase, IAncestorChild
    {
        /// <summary>
        /// Identifian de document de prefixe
        /// </summary>
        public new static string Prefix = "MinuteCustomization";


        /// <summary>
        /// Id root du cr
        /// </summary>
        public string IdRoot { get; set; }

        /// <summary>
        /// Id du cr
        /// </summary>
        public string SiteMinuteId { get; set; }

        public MinuteCustomization(){}

        /// <summary>
        /// Goes through the base id constructor, which sets the week mode and turns on all four
        /// penalty flags.
        /// </summary>
        public MinuteCustomization(string id, string idRoot, string siteMinuteId) : base(id)
        {
            IdRoot = idRoot;
            SiteMinuteId = siteMinuteId;
}

        public MinuteCustomization(string id, MinuteCustomization minuteCustomization) : base(id, minuteCustomization)
        {
            IdRoot = minuteCustomization.IdRoot;
            SiteMinuteId = minuteCustomization.SiteMinuteId;
        }

        /// <summary>
        /// Keeps the same Id, so the clone stands for the same stored document rather than a new
        /// one.
        /// </summary>
        public override MinuteCustomizationBase Clone() => new MinuteCustomization(this.Id, this);

        public string GetAncestorId() => this.IdRoot;
    }
}
