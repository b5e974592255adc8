/*
 * A multi-section view model that never reports itself expanded; its expand command instead passes
 * the first sub-section to a caller-supplied action, and does nothing when there are none.
 */
using System;
using BatMobile.Site.CompteRendu.Section;

namespace BatMobile.Site.CompteRendu.Views.Sections
{
	public class MinuteFakeMultiSectionViewModel : MinuteMultiSectionViewModel
	{
		private readonly Action<MinuteSubSectionViewModel> _openSubSectionAction;

		public override bool IsExpanded => false;

		public MinuteFakeMultiSectionViewModel(MinuteMultiSection section, Action<MinuteSubSectionViewModel> openSubSectionAction)
			: base(section)
		{
			_openSubSectionAction = openSubSectionAction;
		}

		protected override void ExpandSubSections()
		{
			if (SubSections.Count > 0)
			{
				_openSubSectionAction(SubSections[0]);
			}
		}
	}
}
