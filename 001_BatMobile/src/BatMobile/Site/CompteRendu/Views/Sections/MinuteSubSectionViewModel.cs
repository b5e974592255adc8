/*
 * Presents one sub-section of a multi-section and keeps a cached display name, which LoadVMAsync
 * fills from the sub-section. Visibility and the default flag read through to the wrapped
 * sub-section, so UpdateSubSection swaps the model and re-raises both notices. Done tasks are the
 * note elements of type Task in state Done, and only sub-sections that carry elements have them.
 * Removing them records each one in the structure change set and the element change set, then
 * saves both.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Database.Accessors;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Views.TreeView;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Views.Sections
{
	public class MinuteSubSectionViewModel : ObservableObject
	{
		private string _name;

        public MinuteSubSection SubSection { get; private set; }
        public MinuteMultiSection Section { get; private set; }
		public bool IsVisible { 
			get => SubSection.IsVisible;
			set 
			{
				SubSection.IsVisible = value;
				OnPropertyChanged("IsVisible");
			}
		}
		public string Name 
		{
			get => _name;
			set 
			{ 
				_name = value; 
				OnPropertyChanged(nameof(Name)); 
			}
		}

		public bool IsDefaultSubSection => SubSection.IsDefaultSubSection();

		public MinuteSubSectionViewModel(MinuteSubSection subSection, MinuteMultiSection section)
		{
			this.SubSection = subSection;
			this.Section = section;
		}

		/// <summary>
		/// Name is not refreshed here; it keeps the value that was loaded or set earlier.
		/// </summary>
		public void UpdateSubSection(MinuteSubSection subSection)
		{
			this.SubSection = subSection;
			OnPropertyChanged("IsDefaultSubSection");
			OnPropertyChanged("IsVisible");
		}

		public async Task LoadVMAsync()
		{
			this.Name = await SubSection.GetNameAsync();
		}

		/// <summary>
		/// Writes both the bound name and the model's name, so the UI and the model agree.
		/// </summary>
		public void SetName(string newName)
		{
			this.Name = newName;
			this.SubSection.Name = newName;
		}

		public IEnumerable<MinuteElementNote> GetTasksDone()
        {
            if (this.SubSection is MinuteSubSectionWithElements subSectionWithElements)
            {
                // ToList snapshots the matches, so the list RemoveTasksDoneAsync loops over does
                // not change with later edits to Elements.
                return subSectionWithElements.Elements.OfType<MinuteElementNote>().Where(e => e.Type == MinuteNoteType.Task && e.State == MinuteNoteState.Done).ToList();
            }
            return new List<MinuteElementNote>();
        }

        public async Task RemoveTasksDoneAsync()
        {
            if (SubSection is MinuteSubSectionWithElements subSectionWithElements)
            {
                IEnumerable<MinuteElementNote> tasksDone = GetTasksDone();
                if (tasksDone.Any())
                {
                    // Change records are fetched or created per sub-section, keyed by root,
                    // minute, section and sub-section ids; nothing is fetched when there are no
                    // done tasks.
                    var structureHelper = new MinuteStructureHelper(this.Section, subSectionWithElements, await MinutesAccessor.GetOrCreateSubSectionStructureChangesForSubSectionAsync(this.Section.IdRoot, this.Section.SiteMinuteId, this.Section.Id, subSectionWithElements.Id));
                    var elementsChanges = await MinutesAccessor.GetOrCreateSubSectionElementsChangesForSubSectionAsync(this.Section.IdRoot, this.Section.SiteMinuteId, this.Section.Id, subSectionWithElements.Id);
                    foreach (MinuteElementNote taskDone in tasksDone)
                    {
                        structureHelper.RemoveElement(taskDone);
                        elementsChanges.RemoveSectionElement(taskDone);
                    }
                    await elementsChanges.SaveForImport();
		            await structureHelper.Save();
                }
            }
        }
    }
}
