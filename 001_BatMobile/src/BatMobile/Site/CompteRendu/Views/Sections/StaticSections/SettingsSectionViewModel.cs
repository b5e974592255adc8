/*
 * Fixed settings entry in the section list: always visible, named from wording, and wrapping no
 * underlying section.
 */
using BatMobile.Wording;

namespace BatMobile.Site.CompteRendu.Views.Sections.StaticSections
{
	public class SettingsSectionViewModel : MinuteSectionViewModel
	{
		public override bool IsVisible => true;
		public override string Name => Minutes.minuteSettings;

		public SettingsSectionViewModel() : base(null)
		{
		}
	}
}
