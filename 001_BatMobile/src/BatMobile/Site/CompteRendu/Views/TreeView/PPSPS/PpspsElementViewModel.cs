/*
 * Adapts a MinuteElementVicPpsps for the tree view. Its two dates and a child count are exposed as
 * bindable properties whose setters write through and raise change notifications for the matching
 * display strings. The constructor replaces the inherited secondary menu with two insertion
 * commands. Copy runs the base copy, then takes the dates from a source of the same element type.
 */
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;

namespace BatMobile.Site.CompteRendu.Views.TreeView.PPSPS
{
    public class PpspsElementViewModel : MinuteElementNoteViewModel, ICopyableTree
    {
        /// <summary>
        /// Child count held only by the view model, not on the element.
        /// </summary>
        private int _childrenCOunt;

        /// <summary>
        /// Null when Element is another type, so the date properties require a
        /// MinuteElementVicPpsps and would throw otherwise.
        /// </summary>
        public MinuteElementVicPpsps PpspsElement => Element as MinuteElementVicPpsps;

        public System.DateTime VicDate
        {
            get => PpspsElement.VicDate;
            set
            {
                PpspsElement.VicDate = value;
                // The string property is derived, so it needs its own notification for bound
                // labels to refresh.
                OnPropertyChanged(nameof(VicDate));
                OnPropertyChanged(nameof(VicDateString));
            }
        }

        public System.DateTime PpspsDate
        {
            get => PpspsElement.PpspsDate;
            set
            {
                PpspsElement.PpspsDate = value;
                OnPropertyChanged(nameof(PpspsDate));
                OnPropertyChanged(nameof(PpspsDateString));
            }

        }

        public int ChildrenCount
        {
            get => _childrenCOunt;
            set
            {
                _childrenCOunt = value;
                OnPropertyChanged(nameof(ChildrenCount));
                OnPropertyChanged(nameof(ChildrenCountInfo));
            }
        }

        /// <summary>
        /// Values above 1 use the plural wording, so 3 formats xChildren with 3, while 0 and 1 both
        /// use xChild.
        /// </summary>
        public string ChildrenCountInfo => string.Format(ChildrenCount > 1 ? Wording.Minutes.xChildren : Wording.Minutes.xChild, ChildrenCount);
        public string VicDateString => BuildDateString(VicDate);
        public string PpspsDateString => BuildDateString(PpspsDate);

        public PpspsElementViewModel(MinuteElementBase element, SiteMinuteInfos minuteInfos) : base(element, minuteInfos)
        {
            // Drops every inherited option, so only the two insertions below are offered.
            SecondaryOptions.Clear();
            SecondaryOptions.Add(new SolbeRia.XForms.SDK.Controls.Buttons.DropDown.DropDownItem(Wording.Minutes.addOrganisationBelow, new Xamarin.Forms.Command(() => InsertElement(TreeViewInsertionType.TitleUnder)), null));
            SecondaryOptions.Add(new SolbeRia.XForms.SDK.Controls.Buttons.DropDown.DropDownItem(Wording.Minutes.addOrganisationInside, new Xamarin.Forms.Command(() => InsertElement(TreeViewInsertionType.TitleInside)), null));
        }

        public override async Task Copy(MinuteElementBase from)
        {
            await base.Copy(from);

            if (from is MinuteElementVicPpsps noteFrom)
            {
                // Assigning through the setters, rather than the element, also raises the date and
                // string change notifications.
                VicDate = noteFrom.VicDate;
                PpspsDate = noteFrom.PpspsDate;
            }
        }
    }
}
