/*
 * Holds the display state of one guarantee step for a reserve, plus helpers that convert between
 * guarantee wording, the Garanties enum and resource keys. Only the constructor that takes a
 * Garanties value sets IsDefault. A default step shows the given name, or else the guarantee's
 * localized text. A non-default step shows EtapeLabel, or else the base Label. A default step
 * whose guarantee is None shows the noValue_f wording instead.
 */
using BatMobile.Site.Models;
using BatMobile.Site.ViewModels;
using BatMobile.Wording;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.OBVOBEX
{
    public class EtapeObvobexViewModel : EtapeViewModel
    {
        public Garanties Garantie;
        public string GarantieName { get; set; }

        /// <summary>
        /// Hides the base member and is set only by the string constructor, so it is null otherwise
        /// and EtapeValue falls back to Label.
        /// </summary>
        public new string EtapeLabel { get; protected set; }

        /// <summary>
        /// For example, new EtapeObvobexViewModel(Garanties.Biennale, null) yields the biennale
        /// resource text in the translator's language.
        /// </summary>
        public new string EtapeValue => !IsDefault ? EtapeLabel ?? Label : (GarantieName ?? GarantiesExtentions.GetDefaultName(Garantie));
        public override string LabelToDisplay
        {
            get
            {
                // Reached through the guarantee constructor with Garanties.None, where no resource
                // key exists and EtapeValue would be null.
                if (IsDefault && Garantie == Garanties.None)
                {
                    return Wording.Skeleton.noValue_f;
                }

                return EtapeValue;
            }
        }

        public bool IsDefault { get; protected set; }

        public EtapeObvobexViewModel(Etape etape) : base(etape)
        {
            Garantie = Garanties.None;
        }

        public EtapeObvobexViewModel(string etapeLabel) : base(etapeLabel)
        {
            EtapeLabel = etapeLabel;
            Garantie = Garanties.None;
        }

        /// <summary>
        /// The base Etape gets the same name EtapeValue would show, so both views agree.
        /// </summary>
        public EtapeObvobexViewModel(Garanties garantie, string garantieName) : base(new Etape { Nom = garantieName ?? GarantiesExtentions.GetDefaultName(garantie) })
        {
            this.Garantie = garantie;
            this.GarantieName = garantieName;
            IsDefault = true;
        }
    }

    public static class GarantiesExtentions
    {
        /// <summary>
        /// Exact, case-sensitive comparison against the current wording values; null or unmatched
        /// text gives Garanties.None.
        /// </summary>
        public static Garanties ToGaranties(this string garantieString)
        {
            if (garantieString == Wording.Business.livraison)
                return Garanties.Livraison;
            if (garantieString == Wording.Business.garantie30J)
                return Garanties.TrenteJours;
            if (garantieString == Wording.Business.obvobex2)
                return Garanties.Obvobex;
            if (garantieString == Wording.Business.biennale)
                return Garanties.Biennale;
            if (garantieString == Wording.Business.decennale)
                return Garanties.Decennale;

            return Garanties.None;
        }
        public static string GarantieToKey(this Garanties garantie)
        {
            switch (garantie)
            {
                case Garanties.Livraison:
                    // nameof returns the resource property name, not its text, so
                    // ResourceManager.GetString can look it up in any culture.
                    return nameof(Wording.Business.livraison);
                case Garanties.TrenteJours:
                    return nameof(Wording.Business.garantie30J);
                case Garanties.Obvobex:
                    return nameof(Wording.Business.obvobex2);
                case Garanties.Biennale:
                    return nameof(Wording.Business.biennale);
                case Garanties.Decennale:
                    return nameof(Wording.Business.decennale);
            }
            return null;
        }
        public static string GarantieToString(this Garanties garantie, System.Globalization.CultureInfo culture)
        {
            var key = GarantieToKey(garantie);
            if (key != null)
                return Wording.Business.ResourceManager.GetString(key, culture);
            return null;
        }

        public static string GetDefaultName(this Garanties garantie)
        {
            return garantie.GarantieToString(new System.Globalization.CultureInfo(SDK.Loc.Translator.Language));
        }
    }
}
