/*
 * Covers three app-wide services. It tests settings read from the embedded JSON, by platform and
 * through wording references, and how the translator picks a language from a culture. It also
 * tests the popup service's push, show and close calls on the popup stack.
 */
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using BatMobile.Services.Messager;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xunit;
using static BatMobile.Tests.AppTestHost;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class RulesTests : System.IDisposable
    {
        public void Dispose() => Leave();

        [Fact]
        public void AppSettings_ReadTheEmbeddedJson_ByPlatform_AndWordingValues()
        {
            var settings = AppSettingsManager.Settings;
            Assert.Equal("contact@localhost", settings[AppSetting.ContactMail]);
            // A platform asks for a nested key: a plain value, or a missing setting, reads empty.
            Assert.Equal("", settings[AppSetting.ContactMail, "Android"]);
            Assert.Equal("", settings[AppSetting.LormevikKey, "Android"]);

            // Writes straight into the loaded JSON; the next asserts show the settings object sees
            // the change without reloading.
            SettingsJson["AppCenterId"] = new JObject { ["android"] = "a-id", ["ios"] = "i-id" };
            // A "wording:" value names a wording class and key, and reading it gives that wording
            // text.
            SettingsJson["Name"] = "wording:Wording.General:appTitle";
            // The platform names Android and iOS select the lowercase keys android and ios.
            Assert.Equal(("a-id", "i-id"), (settings[AppSetting.AppCenterId, "Android"], settings[AppSetting.AppCenterId, "iOS"]));
            Assert.Equal(Wording.General.appTitle, settings[AppSetting.Name]);
        }

        /// <summary>
        /// Only fr-CA is kept whole; the English, Belgian French and German cultures all end as fr.
        /// </summary>
        [Theory]
        [InlineData("fr-CA", "fr-CA")]
        [InlineData("en-AU", "fr")]
        [InlineData("fr-BE", "fr")]
        [InlineData("de-DE", "fr")]
        public void Translator_TakesTheCultureOrItsLanguage_ElseFrench(string culture, string language) => AppTestHost.Run(async () =>
        {
            Translator.SetLanguage(new PlatformCulture(culture));
            Assert.Equal(language, Translator.Language);
            Assert.Equal(language, Wording.Skeleton.Culture.Name);
            // Resets to French so the language does not carry over into other tests.
            Translator.SetLanguage(new PlatformCulture("fr"));
        });

        [Fact]
        public void Popups_PushStacks_ShowReplacesAll_ClosingTheTopOfNoneDoesNothing() => AppTestHost.Run(async () =>
        {
            await SignInPageAsync();
            var service = DisplayPopupService.Instance;
            MessagePopup a = new MessagePopup("a"), b = new MessagePopup("b"), c = new MessagePopup("c");

            await service.PushPopupAsync(a);
            await service.PushPopupAsync(b);
            Assert.Equal(new[] { a, b }, PopupNavigation.Instance.PopupStack);

            // ShowPopupAsync replaces the whole stack with c.
            await service.ShowPopupAsync(c);
            Assert.Equal(new[] { c }, PopupNavigation.Instance.PopupStack);

            // Closing c empties the stack, so the two closes after it meet an empty stack and must
            // not throw.
            await service.ClosePopupAsync(c);
            await service.CloseTopPopupAsync();
            await service.CloseAllPopupAsync();
            Assert.Empty(PopupNavigation.Instance.PopupStack);
        });
    }
}
