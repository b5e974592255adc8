/*
 * Text span styled as a link, blue and underlined, whose tap opens its bindable Url in a browser
 * through a command.
 */
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public class HyperlinkSpan : Span
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(
            nameof(Url),
            typeof(string),
            typeof(HyperlinkSpan),
            null,
            BindingMode.TwoWay);

        public string Url
        {
            get => (string) GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        public HyperlinkSpan()
        {
            TextDecorations = TextDecorations.Underline;
            TextColor = Color.Blue;
            // Url is read when the tap fires rather than at construction, so later binding changes
            // take effect.
            GestureRecognizers.Add(new TapGestureRecognizer {Command = new MutexAsyncCommand(async () => await Tools.OpenInBrowser(Url))});
        }
    }
}
