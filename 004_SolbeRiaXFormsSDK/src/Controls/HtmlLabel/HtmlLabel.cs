using Xamarin.Forms;

namespace SolbeRia.XForms.SDK.Controls.HtmlLabel
{
    /// <summary>
    /// Label for HTML text: its TextType defaults to Html.
    /// </summary>
    public class HtmlLabel : Label
    {
        public HtmlLabel()
        {
            TextType = TextType.Html;
        }
    }
}
