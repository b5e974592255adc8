/*
 * Base view model over one section. Name and visibility read through to the wrapped section, and
 * setting IsVisible writes back to it and raises a change notice. LoadVMAsync does nothing here;
 * subclasses override it.
 */
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Models.Section;
using BatMobile.Site.CompteRendu.Section;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Views.Sections
{
	public class MinuteSectionViewModel : ObservableObject
	{
		public MinuteSection Section { get; private set; }

		public virtual bool IsVisible { 
			get => Section.IsVisible;
			set 
			{
				Section.IsVisible = value;
				OnPropertyChanged("IsVisible");
			}
		}
		public virtual string Name { get => Section.GetName();}

		public MinuteSectionViewModel(MinuteSection section)
		{
			Section = section;
		}

		public virtual async Task LoadVMAsync()
        {

        }
	}
}
