/*
 * A settings item for the attendance entry that controls the lots and roles presence sub-sections
 * together. Its visibility lives in its own field rather than on the wrapped section, and it
 * starts true only when all those sub-sections are visible. On save, the value is copied onto both
 * sub-sections before the section and its change record are saved.
 */
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Skeleton.Save;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Utils;
using MoreLinq;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.Sections
{
	public class PresencesSettingItemViewModel : SectionSettingItemViewModel
	{
		private bool _isVisible;
		public override bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				_isVisible = value;
				OnPropertyChanged(nameof(IsVisible));
			}
		}

		public override string Name => Wording.Minutes.attendance;

		public PresencesSettingItemViewModel(MinuteSection section) : base(section)
		{
			if(section is MinuteMultiSection multiSection)
            {
				// All returns true when no such sub-section exists, and a section that isn't a
				// MinuteMultiSection leaves the field false.
				this.IsVisible = multiSection
					.SubSections
					.Where(subSec => subSec.Id == "LotsPresenceSubSection" || subSec.Id == "RolesPresenceSubSection")
					.All(sub => sub.IsVisible);
			}
		}

		public async override Task SaveSettingAsync()
		{
			// A section of any other type is not saved at all.
			if (Section is SiteMinuteInfos infosSection)
			{
				var subSections = infosSection.SubSections.Where(subSec => subSec.Id == "LotsPresenceSubSection" || subSec.Id == "RolesPresenceSubSection");
				subSections.ForEach(subSec => subSec.IsVisible = IsVisible);

				await this.Section.Save();
				SerializationCache.Instance.AddObject(this.Section.Id, this.Section);

				MinuteSectionDto dto = await MinutesAccessor.GetOrCreateMinuteSectionDtoForSectionAsync(this.Section.SiteMinuteId, this.Section.Id, null, IsVisible);
				dto.IsVisible = true;

				// Each presence sub-section is added to the change record's edited sub-sections.
				foreach (var subSection in subSections)
				{
					dto.AddToEditedSubSections(subSection, false);
				}
				
				await dto.Save();
			}
		}
	}
}
