/*
 * Tree view model for the weather notes subsection of a minute. It turns planning mode off and
 * colours notes with the alternate note colour from application resources. Its clipboard and trash
 * only deal with elements of "WeatherSubSection". Note editing goes through
 * IntemperieEditionViewModel.
 */
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition;
using BatMobile.Site.CompteRendu.Views.TreeView.Intemperies.Edition;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using BatMobile.Site.CompteRendu.Section;
using System.Collections.Generic;
using Xamarin.Forms;
  
namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    public class IntemperiesMinuteTreeViewModel : NotesMinuteTreeViewModel
    {
        public override bool CanSwitchInPlanningMode => false;

        /// <summary>
        /// Reads the colour from the application resources each time it is called; the cast
        /// requires that resource to be a Color.
        /// </summary>
        public override Color DefaultMinuteNoteColor => (Color)Xamarin.Forms.Application.Current.Resources["MinuteNoteAlternateColor"];

        public IntemperiesMinuteTreeViewModel(MinuteSubSectionWithElements subSectionWithElements, MinuteMultiSection section, SiteMinuteViewModel minuteVM)
            : base(subSectionWithElements, section, minuteVM)
        {
            // The clipboard and the trash are both limited to "WeatherSubSection", so elements
            // from other subsections are not offered here.
            ClipboardVM = new MinuteElementsClipboardViewModel(section.SiteMinuteId, BuildNodeForClipboard, new List<string> { "WeatherSubSection" });
            TrashVM = new MinuteElementsTrashViewModel(section.SiteMinuteId, BuildNodeForClipboard, new List<string> { "WeatherSubSection" });
        }

        /// <summary>
        /// Only note elements get an editor; any other element type returns null.
        /// </summary>
        protected override MinuteElementEditionViewModelBase CreateNoteEditor(MinuteElementViewModelBase elementVM)
        {
            var minuteNoteVM = elementVM as MinuteElementNoteViewModel;
            return minuteNoteVM != null ? new IntemperieEditionViewModel(minuteNoteVM, _section, _subSection) : null;
        }
    }
}
