/*
 * Chooses the app language from the platform culture and pushes it to the wording resource
 * classes, the thread cultures and the XAML translation bindings. The supported codes come from
 * the values of the DefaultLanguage enum. SetLanguage is the entry point; it ends by calling
 * OnLanguageChanged, which makes every LocExtension binding read its text again in the new
 * culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BatMobile.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.SDK.Loc
{

    public class Translator
    {
        /// <summary>
        /// Each DefaultLanguage value becomes its short code through LangToShortString, so adding
        /// an enum value adds a language.
        /// </summary>
        public static readonly List<string> AVAILABLE_LANGUAGES = new List<string>(((DefaultLanguage[])System.Enum.GetValues(typeof(DefaultLanguage))).Select(dl => dl.LangToShortString()));

        /// <summary>
        /// Rebuilt on every read, creating new CultureInfo objects each time.
        /// </summary>
        public static List<CultureInfo> AVAILABLE_CULTURES => AVAILABLE_LANGUAGES.Select(lang => new CultureInfo(lang)).ToList();

        public static string Language { get; set; }

        public static readonly string DEFAULT_LANGUAGE = "fr";

        public static void SetLanguage(PlatformCulture culture)
        {
            var supported = culture.PlatformString;

            // If the full platform string is not a listed code, the bare language code is tried;
            // if that is empty or unlisted too, DEFAULT_LANGUAGE is used.
            if (!AVAILABLE_LANGUAGES.Contains(supported))
            {
                supported = culture.LanguageCode;
            }

            if (!string.IsNullOrEmpty(supported) && AVAILABLE_LANGUAGES.Contains(supported))
            {
                Language = supported;
            }
            else
            {
                Language = DEFAULT_LANGUAGE;
            }

            var currentCulture = new CultureInfo(Language);

            BatMobile.Wording.Business.Culture = currentCulture;
            BatMobile.Wording.Images.Culture = currentCulture;
            BatMobile.Wording.Ged.Culture = currentCulture;
            BatMobile.Wording.General.Culture = currentCulture;
            BatMobile.Wording.ReleaseNotes.Culture = currentCulture;
            BatMobile.Wording.Skeleton.Culture = currentCulture;
            SolbeRia.Annotations.Wording.Wordings.SetCulture(currentCulture);
            // The thread culture settings are queued to the main thread rather than applied
            // inline, while the resource classes above are switched immediately.
            Device.BeginInvokeOnMainThread(() =>
            {
                CultureInfo.DefaultThreadCurrentUICulture = currentCulture;
                CultureInfo.DefaultThreadCurrentCulture = currentCulture;
                CultureInfo.CurrentUICulture = currentCulture;
                CultureInfo.CurrentCulture = currentCulture;
            });
            OnLanguageChanged();
        }


        public static void OnLanguageChanged()
        {
            TranslationConverter.Instance.Invalidate();
        }

        public static bool IsDefaultBusinessWording(string text, string wordingKey)
        {
            // True when text equals the Business resource string for wordingKey in any available
            // culture; a null key gives false without any lookup.
            return wordingKey != null && AVAILABLE_CULTURES.Any(culture => text == BatMobile.Wording.Business.ResourceManager.GetString(wordingKey, culture));
        }
    }
}
