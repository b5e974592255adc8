/*
 * Wraps a multi-section for the UI, holding view models for its visible sub-sections and an expand
 * command that by default toggles IsExpanded. SubSections stays empty until LoadVMAsync runs.
 * LoadVMAsync loads each visible sub-section and its name, then appends them in natural name order
 * or in the order given. Counting and removing done tasks is delegated to each sub-section view
 * model.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Skeleton.Utils;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.Sections
{
	public class MinuteMultiSectionViewModel : MinuteSectionViewModel
	{
		private bool _isExpanded;

		public virtual bool IsExpanded 
		{
			get => _isExpanded;
			set 
			{
				_isExpanded = value;
				OnPropertyChanged(nameof(IsExpanded));
			}
		}

		public ObservableCollectionExtended<MinuteSubSectionViewModel> SubSections { get; private set; }

		public Command ExpandSubSectionsCommand { get; private set; }

		public MinuteMultiSectionViewModel(MinuteMultiSection section) : base (section)
		{
			SubSections = new ObservableCollectionExtended<MinuteSubSectionViewModel>();

			ExpandSubSectionsCommand = new Command(ExpandSubSections);
		}

		/// <summary>
		/// Virtual so subclasses can replace the toggle; the command built in the constructor calls
		/// whichever override applies.
		/// </summary>
		protected virtual void ExpandSubSections()
		{
			this.IsExpanded = !this.IsExpanded;
		}

		public override async Task LoadVMAsync()
		{
			if (Section is MinuteMultiSection section)
			{
				var subSectionsVMs = new List<MinuteSubSectionViewModel>();
				foreach (MinuteSubSection subSection in (await section.GetAllSubSectionsAsync()).Where(subSection => subSection.IsVisible))
				{
					var subSectionVM = new MinuteSubSectionViewModel(subSection, section);
					await subSectionVM.LoadVMAsync();
					subSectionsVMs.Add(subSectionVM);
				}
				
				if (section.IsSectionToOrder())
				{
					// Sorting by Name works only because each sub-section's LoadVMAsync, which
					// fills the name, is awaited before it is added to the list.
					SubSections.AddRange(subSectionsVMs.OrderBy(sub => sub.Name, new NaturalSortComparer()));
				}
				else
				{
					SubSections.AddRange(subSectionsVMs);
				}
			}
		}

		public async Task RemoveTasksDoneAsync()
        {
            await SubSections.ForEachAsync(async subS => await subS.RemoveTasksDoneAsync());
        }

        public int CountTaskDone()
		{
            return SubSections.Sum(s => s.GetTasksDone().Count());
		}
	}
}
