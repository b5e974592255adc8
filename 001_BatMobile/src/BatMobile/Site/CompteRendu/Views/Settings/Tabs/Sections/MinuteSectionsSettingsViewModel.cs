/*
 * Backs the minute's section visibility settings screen. LoadVMAsync fills Sections once with one
 * item per section of the minute, and uses a presences item for ids that start with
 * SiteMinuteInfos.Prefix. SwitchVisibilityCommand flips an item's visibility and tracks it in
 * _changedSections, which drives HasChanged and raises DataChanged. SaveIfNeeded then saves each
 * tracked item. When the lots or roles notes section ended up hidden, it also turns off diffusion
 * for the matching presence assignations and saves them. LoadVMAsync must run before the command
 * has any items to act on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Skeleton.Save;
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Synchronization;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using MoreLinq;

namespace BatMobile.Site.CompteRendu.Views.Settings.Tabs.Sections
{
	public class MinuteSectionsSettingsViewModel : ObservableObject
	{
		private SiteMinute _minute;
		/// <summary>
		/// Holds the items whose visibility differs from the loaded state; toggling the same item a
		/// second time removes it, so only odd-numbered toggles count as changes.
		/// </summary>
		private List<SectionSettingItemViewModel> _changedSections;
		private bool _isLoaded;

		public event EventHandler DataChanged;

		public ObservableCollection<SectionSettingItemViewModel> Sections { get; private set; }
		public Command<SectionSettingItemViewModel> SwitchVisibilityCommand { get; private set; }
		public bool HasChanged => _changedSections.Any();

		public MinuteSectionsSettingsViewModel(SiteMinute minute)
		{
			_minute = minute;
			_changedSections = new List<SectionSettingItemViewModel>();
			Sections = new ObservableCollection<SectionSettingItemViewModel>();

			SwitchVisibilityCommand = new Command<SectionSettingItemViewModel>(SwitchVisibility);
		}

		private void SwitchVisibility(SectionSettingItemViewModel section)
		{
			section.IsVisible = !section.IsVisible;

			// Toggling back cancels the pending change: hidden to visible adds the item, and
			// visible to hidden again removes it, so HasChanged returns to false if no other item
			// is pending.
			if (!_changedSections.Contains(section))
			{
				_changedSections.Add(section);
			}
			else
			{
				_changedSections.Remove(section);
			}

			OnPropertyChanged(nameof(HasChanged));
			// Raised on every toggle, even one that cancels a pending change, with null event
			// args.
			DataChanged?.Invoke(this, null);
		}

		public async Task LoadVMAsync()
		{
			// Repeated calls return at once, so Sections never gets duplicate items.
			if (!_isLoaded)
			{
				IEnumerable<MinuteSection> sections = await _minute.GetSectionsAsync().NoSync();
				foreach (MinuteSection section in sections)
				{
					// Items wrap the result of Clone, not the instance returned by
					// GetSectionsAsync.
					MinuteSection sectionCloned = section.Clone();
					// Ids starting with SiteMinuteInfos.Prefix get the presences item, which
					// drives the lots and roles presence sub-sections; every other section gets
					// the plain item.
					Sections.Add(section.Id.StartsWith(SiteMinuteInfos.Prefix)? new PresencesSettingItemViewModel(sectionCloned): new SectionSettingItemViewModel(sectionCloned));
				}

				_isLoaded = true;
			}
		}

		public async Task SaveIfNeeded()
		{
			// Nothing is written when every toggle was reverted.
			if (HasChanged)
			{
				foreach(SectionSettingItemViewModel section in _changedSections)
				{
					await section.SaveSettingAsync().NoSync();
				}

				// Only toggled items are searched, so a notes section that was already hidden and
				// left untouched triggers no assignation update.
				SectionSettingItemViewModel _lotsNotesSettingItemChanged = _changedSections.FirstOrDefault(s => s.Section.Id == _minute.LotsNotesId);
				SectionSettingItemViewModel _rolesNotesSettingItemChanged = _changedSections.FirstOrDefault(s => s.Section.Id == _minute.RolesNotesId);

				if (_lotsNotesSettingItemChanged != null || _rolesNotesSettingItemChanged != null)
				{
					// Assignations are updated only when the notes section is now hidden; making
					// it visible again leaves diffusion as it is.
					if (_lotsNotesSettingItemChanged is SectionSettingItemViewModel lotsNotesSettingItem && lotsNotesSettingItem != null && !lotsNotesSettingItem.IsVisible)
					{
						await ManageAssignationDiffusionsWhenSavingAsync("LotsPresenceSubSection");
					}

					if (_rolesNotesSettingItemChanged is SectionSettingItemViewModel rolesNotesSettingItem && rolesNotesSettingItem != null && !rolesNotesSettingItem.IsVisible)
					{
						await ManageAssignationDiffusionsWhenSavingAsync("RolesPresenceSubSection");
					}
				}
			}
		}

		private async Task ManageAssignationDiffusionsWhenSavingAsync(string subSectionId)
		{
			// Any other sub-section id does nothing.
			if (subSectionId == "LotsPresenceSubSection" || subSectionId == "RolesPresenceSubSection")
			{
				SiteMinuteInfos siteMinuteInfos = await _minute.GetSiteMinuteInfosAsync().NoSync();
				// Lots presences for the lots sub-section, roles presences otherwise.
				IEnumerable<AssignationMetadata> assignations = (subSectionId == "LotsPresenceSubSection")? 
					await AssignationMetadataHelper.GetSiteMinuteLotsPresencesAsync(_minute, siteMinuteInfos).NoSync():
					await AssignationMetadataHelper.GetSiteMinuteRolesPresencesAsync(_minute, siteMinuteInfos).NoSync();

				AssignationMetadataChangesDto assignationsChanges = await MinutesAccessor.GetOrCreateAssignationsChangesForSubSectionAsync(_minute.IdRoot, _minute.Id, _minute.SiteMinuteInfosId, subSectionId).NoSync();

				// Each presence assignation gets diffusion cleared and is merged into the matching
				// metadata list: an entry with the same target (TargetSame) has the values copied
				// onto it, otherwise the assignation is appended, and either way it is recorded as
				// edited on the changes object.
				assignations.ForEach(assignation =>
				{
					assignation.Diffusion = false;
					List<AssignationMetadata> assignationsCollection = subSectionId == "LotsPresenceSubSection" ? siteMinuteInfos.LotsMetadata : siteMinuteInfos.RolesMetadata;

					AssignationMetadata existingAssignation = assignationsCollection.FirstOrDefault(assign => assign.TargetSame(assignation));

					if (existingAssignation == null)
					{
						assignationsCollection.Add(assignation);
					}
					else
                    {
						existingAssignation.Copy(assignation);
                    }

					assignationsChanges.AddOrReplaceEditedElement(assignation);
				});

				// The minute infos and the change record are saved only after the loop, so the
				// in-memory edits above persist from here on.
				await siteMinuteInfos.SaveForImport().NoSync();
				await assignationsChanges.SaveForImport().NoSync();
			}
		}
	}
}
