/*
 * One breadcrumb step of the plan picker: a section and its label, replaced by a placeholder
 * wording when the label is empty.
 */
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Wording;

namespace BatMobile.Site.Plan.PlanPicker
{
	public class PickerLevelViewModel : ObservableObject
	{
        public string Name { get; set; }
        public string NameToDisplay => string.IsNullOrEmpty(Name) ? Wording.Skeleton.noName : Name;
        public PartBaseModel Section { get; set; }
	}
}
