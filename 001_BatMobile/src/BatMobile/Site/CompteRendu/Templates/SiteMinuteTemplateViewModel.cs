/*
 * Observable wrapper that exposes a template's name, or a fallback name when no template is set.
 */
namespace BatMobile.Site.CompteRendu.Templates
{
    using SolbeRia.XForms.SDK.Utils;
    using Utils;
    using Wording;

    public class SiteMinuteTemplateViewModel : ObservableObject
    {
        protected string _defaultName;

        public SiteMinuteTemplate Template { get; set; }
        /// <summary>
        /// With Template null, Name is the default name, or Skeleton.blank if that is also null.
        /// Once Template is set, its Name is used even when it is null.
        /// </summary>
        public string Name => this.Template == null ? _defaultName ?? Skeleton.blank : Template.Name;

        public SiteMinuteTemplateViewModel(SiteMinuteTemplate template, string defaultName = null)
        {
            _defaultName = defaultName;
            Template = template;
        }

    }
}
