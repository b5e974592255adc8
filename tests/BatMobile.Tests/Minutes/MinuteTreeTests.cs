using System;
using System.Linq;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Helpers;
using BatMobile.Site.CompteRendu.Models.Elements;
using BatMobile.Site.CompteRendu.Section;
using BatMobile.Site.CompteRendu.Views.Sections;
using BatMobile.Site.CompteRendu.Views.TreeView;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements.Edition;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using Xunit;

namespace BatMobile.Tests.Minutes
{
    public class MinuteTreeTests : SignedInTests
    {
        /// <summary>
        /// H2. From the menu, the progress notes open in the tree; a title and a task are written through their
        /// editors, then the task is dragged into the title: the section saved for sync holds that structure.
        /// </summary>
        [Fact]
        public void WriteTitleAndTask_ThenMoveTheTaskIntoTheTitle() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            var progress = menu.Sections.OfType<MinuteMultiSectionViewModel>().SelectMany(s => s.SubSections).Single(s => s.SubSection.Id == MinuteCreationHelper.ProgressSubSectionId);
            await menu.OpenSubSectionCommand.ExecuteAsync(progress);
            var tree = (NotesMinuteTreeViewModel)((PageSkeleton)AppViewModel.Instance.Nav.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !tree.IsLoading);

            var adding = tree.AddRootTitleCommand.ExecuteAsync();
            var titleEditor = (MinuteElementTitleEditionViewModel)(await MinutesSpace.PopupAsync<MinuteElementTitleEditionPopup>()).BindingContext;
            titleEditor.Content = "Structure";
            await titleEditor.ValidateCommand.ExecuteAsync();
            await MinutesSpace.Within(adding);
            adding = tree.AddRootNoteCommand.ExecuteAsync(true);
            var noteEditor = (MinuteElementNoteEditionViewModel)(await MinutesSpace.PopupAsync<MinuteElementNoteEditionPopup>()).BindingContext;
            noteEditor.Content = "Pour the slab";
            await noteEditor.ValidateCommand.ExecuteAsync();
            await MinutesSpace.Within(adding);

            var title = (Tree<MinuteElementViewModelBase>)tree.RootNode.Items[0];
            var task = (INode<MinuteElementViewModelBase>)tree.RootNode.Items[1];
            Assert.Equal(("Structure", MinuteNoteType.Task), (title.Data.Element.Content, ((MinuteElementNote)task.Data.Element).Type));
            tree.RootNode.Remove(task);
            title.Add(task);

            var subSection = (MinuteSubSectionWithElements)(await minute.GetGeneralNotesAsync()).GetSubSection(MinuteCreationHelper.ProgressSubSectionId);
            await AppTestHost.Until(() => subSection.Structure.TryGetValue(title.Data.Element.Id, out var children) && children.SequenceEqual(new[] { task.Data.Element.Id }));
            Assert.Equal(new[] { title.Data.Element.Id }, subSection.Structure["Root"]);
            Assert.Equal(2, subSection.Elements.Count);
            Assert.Equal(CouchDB.Document.ActionFlag.ToUpdate, (await minute.GetGeneralNotesAsync()).ActionFlag);
        });

        /// <summary>H2 delays: a task's delay counts from its expected end (or the custom date) to the minute's date.</summary>
        [Theory]
        [InlineData(DateFormat.Day, DelayComputationMode.Auto, MinuteNoteState.Todo, 10)]
        [InlineData(DateFormat.Week, DelayComputationMode.Auto, MinuteNoteState.Todo, 2)]
        [InlineData(DateFormat.Day, DelayComputationMode.Custom, MinuteNoteState.Todo, 3)]
        [InlineData(DateFormat.Day, DelayComputationMode.Auto, MinuteNoteState.Done, 0)]
        public void Delay_CountsFromTheReferenceDate(DateFormat format, DelayComputationMode mode, MinuteNoteState state, int expected)
        {
            var minuteDate = new DateTime(2024, 3, 20, 0, 0, 0, DateTimeKind.Utc);
            var note = new MinuteElementNote("MinuteElementNote_d", 1, minuteDate, format)
            {
                ExpectedEndDate = minuteDate.AddDays(-10),
                CustomDelayReferenceDate = minuteDate.AddDays(-3),
                DelayComputationMode = mode,
                State = state
            };

            Assert.Equal(expected, note.ComputeDelayAsync(WeekMode.SundayTosunday, minuteDate));
        }
    }
}
