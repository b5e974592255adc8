/*
 * Wraps one minute section for the settings list, reading and writing visibility directly on the
 * section and saving it together with its change record.
 */
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu.Models.Section;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Utils;
using BatMobile.Skeleton.Save;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.Sections
{
	public class SectionSettingItemViewModel : ObservableObject
	{
		public MinuteSection Section { get; private set; }

		public virtual bool IsVisible
		{
			get
			{
				return this.Section.IsVisible;
			}
			set
			{
				this.Section.IsVisible = value;
				OnPropertyChanged(nameof(IsVisible));
			}
		}

		public virtual string Name => this.Section.GetName();

		public SectionSettingItemViewModel(MinuteSection section)
		{
			this.Section = section;
		}

		/// <summary>
		/// Saves the section and stores it in SerializationCache under its id, then gets or creates
		/// the section's change record and saves it with the current visibility.
		/// </summary>
		public virtual async Task SaveSettingAsync()
		{
			await this.Section.Save();
			SerializationCache.Instance.AddObject(this.Section.Id, this.Section);

			MinuteSectionDto dto = await MinutesAccessor.GetOrCreateMinuteSectionDtoForSectionAsync(this.Section.SiteMinuteId, this.Section.Id, null, IsVisible);
			dto.IsVisible = IsVisible;
			await dto.Save();
		}
	}
}
