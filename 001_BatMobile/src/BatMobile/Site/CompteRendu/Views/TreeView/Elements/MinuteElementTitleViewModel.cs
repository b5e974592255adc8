/*
 * View model for a title node in the minute tree view. It shows a child count with a singular or
 * plural label and fills the inherited secondary options menu with six insertion entries. Each
 * entry only raises the base class's insertion request with its type, so whoever listens to
 * RequestInsertion does the insertion.
 */
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using Xamarin.Forms;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Elements {
	public class MinuteElementTitleViewModel : MinuteElementViewModelBase, ICopyableTree {
		private int _childrenCOunt;

		/// <summary>
		/// Setting the count also notifies ChildrenCountInfo, because that text is computed from
		/// the count and has no setter of its own.
		/// </summary>
		public int ChildrenCount {
			get => _childrenCOunt;
			set {
				_childrenCOunt = value;
				OnPropertyChanged(nameof(ChildrenCount));
				OnPropertyChanged(nameof(ChildrenCountInfo));
			}
		}

		/// <summary>
		/// The plural format is used only when the count is above 1, so 0 and 1 both use the
		/// singular. For example, 3 formats Minutes.xChildren with 3.
		/// </summary>
		public string ChildrenCountInfo =>
			string.Format(ChildrenCount > 1 ? Minutes.xChildren : Minutes.xChild, ChildrenCount);

		public MinuteElementTitleViewModel(MinuteElementBase element, SiteMinuteInfos minuteInfos) : base(element,
			minuteInfos) {

			// Menu order follows the order of these calls: titles, then notes, then free notes,
			// each offered as under and then inside.
			SecondaryOptions.Add(new DropDownItem(TreeViewInsertionType.TitleUnder.InsertionTypeToLabel(),
				new Command(() => InsertElement(TreeViewInsertionType.TitleUnder))));
			SecondaryOptions.Add(new DropDownItem(TreeViewInsertionType.TitleInside.InsertionTypeToLabel(),
				new Command(() => InsertElement(TreeViewInsertionType.TitleInside))));
			SecondaryOptions.Add(new DropDownItem(TreeViewInsertionType.NoteUnder.InsertionTypeToLabel(),
				new Command(() => InsertElement(TreeViewInsertionType.NoteUnder))));
			SecondaryOptions.Add(new DropDownItem(TreeViewInsertionType.NoteInside.InsertionTypeToLabel(),
				new Command(() => InsertElement(TreeViewInsertionType.NoteInside))));
			SecondaryOptions.Add(new DropDownItem(TreeViewInsertionType.NoteLibreUnder.InsertionTypeToLabel(),
				new Command(() => InsertElement(TreeViewInsertionType.NoteLibreUnder))));
			SecondaryOptions.Add(new DropDownItem(TreeViewInsertionType.NoteLibreInside.InsertionTypeToLabel(),
				new Command(() => InsertElement(TreeViewInsertionType.NoteLibreInside))));
		}
	}
}
