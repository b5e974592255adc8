/*
 * Holds the display and delay settings shared by minute customization documents. These are a
 * background colour for new elements, the WeekMode used for delay computation, and four penalty
 * flags. The constructors set different starting values. The copying constructor and the abstract
 * Clone let subclasses duplicate the settings under a given id.
 */
using BatMobile.Skeleton.Model;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Models.Customization
{
    [System.Serializable]
    /// <summary>
    /// Personnalisation du compte rendu par l'utilisateur
    /// </summary>
    public abstract class MinuteCustomizationBase : DocumentBase
    {
        /// <summary>
        /// Couleur par défaut pour le background des nouveaux éléments
        /// </summary>
        public const string DefaultNewElementsBackgroundColor = "#FFD9D9D9";

        /// <summary>
        /// Couleur par défaut de synthèse si aucune couleur est choisie
        /// </summary>
        public const string DefaultNewElementBackgroundNoColor = "#00000000";

        public abstract MinuteCustomizationBase Clone();

        public string NewElementsBackgroundColor
        {
            get;
            set;
        }

        /// <summary>
        /// The asynchronous ComputeDelayAsync overload reads this as the week mode for delays.
        /// Week-format notes replace it with SundayTosunday.
        /// </summary>
        public WeekMode DelayMode
        {
            get;
            set;
        }

        public bool RolesCompaniesPenalties 
        { 
            get; 
            set; 
        }

        public bool RolesContactsPenalties
        {
            get;
            set;
        }

        public bool LotsCompaniesPenalties
        {
            get;
            set;
        }

        public bool LotsContactsPenalties
        {
            get;
            set;
        }

        /// <summary>
        /// Sets only the colour. DelayMode stays at the enum's default value and the four flags
        /// stay false unless set afterwards.
        /// </summary>
        protected MinuteCustomizationBase()
        {
            NewElementsBackgroundColor = DefaultNewElementsBackgroundColor;
        }

        /// <summary>
        /// Starting values for a document created with an id: SundayTosaturday week mode and every
        /// penalty flag on.
        /// </summary>
        protected MinuteCustomizationBase(string id) : base(id)
        {
            DelayMode = WeekMode.SundayTosaturday;
            LotsContactsPenalties = true;
            LotsCompaniesPenalties = true;
            RolesContactsPenalties = true;
            RolesCompaniesPenalties = true;
        }

        /// <summary>
        /// Copies all six settings from the source under the given id.
        /// </summary>
        protected MinuteCustomizationBase(string id, MinuteCustomizationBase minuteCustomization) : base(id)
        {
            this.DelayMode = minuteCustomization.DelayMode;
            this.NewElementsBackgroundColor = minuteCustomization.NewElementsBackgroundColor;
            RolesCompaniesPenalties = minuteCustomization.RolesCompaniesPenalties;
            RolesContactsPenalties = minuteCustomization.RolesContactsPenalties;
            LotsCompaniesPenalties = minuteCustomization.LotsCompaniesPenalties;
            LotsContactsPenalties = minuteCustomization.LotsContactsPenalties;
        }
    }
}
