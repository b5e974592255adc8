/*
 * Customization settings linked to a site minute template through SiteMinuteTemplateId. Both
 * parameterized constructors set that link: one from an argument, the other copied from an
 * existing instance.
 */
namespace BatMobile.Site.CompteRendu.Templates
{
    using System;
    using BatMobile.Site.CompteRendu.Models.Customization;
    using Database;

    [Serializable]
    [DatabaseTable(DatabaseTableType.Standard)]
    public class MinuteCustomizationTemplate : MinuteCustomizationBase
    {
        public string SiteMinuteTemplateId { get; set; }

        public MinuteCustomizationTemplate()
        {

        }

        /// <summary>
        /// The siteMinuteId argument is what fills SiteMinuteTemplateId.
        /// </summary>
        public MinuteCustomizationTemplate(string id, string siteMinuteId) : base(id)
        {
            this.SiteMinuteTemplateId = siteMinuteId;
        }

        public MinuteCustomizationTemplate(string id, MinuteCustomizationTemplate minuteCustomization) : base(id, minuteCustomization)
        {
            this.SiteMinuteTemplateId = minuteCustomization.SiteMinuteTemplateId;
        }

        #region Méthodes publiques

        /// <summary>
        /// The clone keeps the same Id and gets SiteMinuteTemplateId through the copy constructor,
        /// so it is a separate object with the same key.
        /// </summary>
        public override MinuteCustomizationBase Clone()
        {
            return new MinuteCustomizationTemplate(Id, this);
        }

        #endregion
    }
}
