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
using BatMobile.Site.CompteRendu.Views.TreeView.Intemperies.Edition;
using System.Threading.Tasks;
using BatMobile.Site.CompteRendu.Views.MinuteMenu;
using BatMobile.Host.Platform;
using Xunit;
using BatMobile.Site.CompteRendu.Views.MinutesList;
using BatMobile.Skeleton.Save;

namespace BatMobile.Tests.Minutes
{
    public class MinuteTreeTests : SignedInTests
    {
        /// <summary>Menu → the sub-section's tree page (<paramref name="id"/>), loaded.</summary>
        static async Task<(PageSkeleton page, T tree)> OpenTreeAsync<T>(MinuteMenuViewModel menu, string id) where T : MinuteTreeViewModelBase
        {
            await menu.OpenSubSectionCommand.ExecuteAsync(menu.Sections.OfType<MinuteMultiSectionViewModel>().SelectMany(s => s.SubSections).Single(s => s.SubSection.Id == id));
            var page = (PageSkeleton)AppViewModel.Instance.Nav.CurrentPage;
            var tree = (T)page.ViewModel;
            await AppTestHost.Until(() => !tree.IsLoading);
            return (page, tree);
        }

        /// <summary>
        /// Weather: on a new minute's weather page, the page's button adds an entry "Heavy rain" with a photo from the
        /// library (the gallery's "+"); the weather sub-section, once the entry shows.
        /// </summary>
        static async Task<MinuteSubSectionWithElements> AddWeatherEntryWithAPhotoAsync()
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            await OpenTreeAsync<IntemperiesMinuteTreeViewModel>(menu, "WeatherSubSection");

            MinutesSpace.Tap(BatMobile.Wording.Minutes.addingBadWeather);
            // With a photo from the library (the gallery's "+").
            var photo = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + ".png");
            using (var image = SkiaSharp.SKImage.FromBitmap(new SkiaSharp.SKBitmap(40, 30)))
                System.IO.File.WriteAllBytes(photo, image.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100).ToArray());
            AppTestHost.PickedFile = photo;
            await MinutesSpace.PopupAsync<IntemperieEditionPopup>();
            HostScreen.Tap(HostScreen.Lines().First(l => l.Text == "<f03e> | <f067>").Number);
            // The picked photo opens in the annotation popup, validated as it is by its check button.
            await MinutesSpace.PopupAsync<BatMobile.SDK.Controls.PhotoGallery.Annotation.AnnotationPopup>();
            HostScreen.Tap(HostScreen.Find("<f00c>", "row"));
            await AppTestHost.Until(() => ((IntemperieEditionViewModel)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Last().BindingContext).Pictures.Any());
            await WriteAsync<IntemperieEditionPopup>("Heavy rain");

            await AppTestHost.Until(() => MinutesSpace.Shows("Heavy rain"));
            return (MinuteSubSectionWithElements)(await minute.GetGeneralNotesAsync()).GetSubSection("WeatherSubSection");
        }

        /// <summary>Writes <paramref name="text"/> in the edition popup of type P and taps its validate button.</summary>
        static async Task WriteAsync<P>(string text) where P : Rg.Plugins.Popup.Pages.PopupPage
        {
            var popup = await MinutesSpace.PopupAsync<P>();
            var editor = (MinuteElementEditionViewModelBase)popup.BindingContext;
            HostScreen.Type(HostScreen.Lines().First(l => l.View is BatMobile.SDK.Controls.ExtendedWebView).Number, text);
            await AppTestHost.Until(() => editor.Content?.Contains(text) == true);
            System.Windows.Input.ICommand validate = ((dynamic)editor).ValidateCommand;
            HostScreen.Tap(HostScreen.Lines().First(l => (l.View as SolbeRia.XForms.SDK.Controls.Buttons.ContentButton)?.Command == validate).Number);
            await AppTestHost.Until(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Contains(popup));
        }

        /// <summary>
        /// From the menu, the progress notes open in the tree; a title (the empty tree's button) and a task (the
        /// creation bar's button) are written through their editors and shown, then the task is dragged into the
        /// title: the section saved for sync holds that structure.
        /// </summary>
        [Fact]
        public void WriteTitleAndTask_ThenMoveTheTaskIntoTheTitle() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            var (page, tree) = await OpenTreeAsync<NotesMinuteTreeViewModel>(menu, MinuteCreationHelper.ProgressSubSectionId);

            MinutesSpace.Tap(BatMobile.Wording.Minutes.addTitle);
            await WriteAsync<MinuteElementTitleEditionPopup>("Structure");
            await AppTestHost.Until(() => MinutesSpace.Shows("Structure"));
            MinutesSpace.Tap(BatMobile.Wording.Minutes.task);
            await WriteAsync<MinuteElementNoteEditionPopup>("Pour the slab");
            await AppTestHost.Until(() => MinutesSpace.Shows("Pour the slab"));
            // The task's row opens it again in its editor.
            MinutesSpace.Tap("Pour the slab", "tap");
            await WriteAsync<MinuteElementNoteEditionPopup>("Pour the slab on Monday");
            await AppTestHost.Until(() => MinutesSpace.Shows("Pour the slab on Monday"));

            var title = (Tree<MinuteElementViewModelBase>)tree.RootNode.Items[0];
            var task = (INode<MinuteElementViewModelBase>)tree.RootNode.Items[1];
            Assert.Equal(("Structure", MinuteNoteType.Task, "Pour the slab on Monday"), (MinuteElementHtmlSanitizer.GetStringContent(title.Data.Element), ((MinuteElementNote)task.Data.Element).Type, MinuteElementHtmlSanitizer.GetStringContent(task.Data.Element)));
            tree.RootNode.Remove(task);
            title.Add(task);

            var subSection = (MinuteSubSectionWithElements)(await minute.GetGeneralNotesAsync()).GetSubSection(MinuteCreationHelper.ProgressSubSectionId);
            await AppTestHost.Until(() => subSection.Structure.TryGetValue(title.Data.Element.Id, out var children) && children.SequenceEqual(new[] { task.Data.Element.Id }));
            Assert.Equal(new[] { title.Data.Element.Id }, subSection.Structure["Root"]);
            Assert.Equal(2, subSection.Elements.Count);
            Assert.Equal(CouchDB.Document.ActionFlag.ToUpdate, (await minute.GetGeneralNotesAsync()).ActionFlag);
        });

        /// <summary>
        /// Task: in a new note's editor the state drop-down makes it a task in progress and the calendar gives its
        /// planned period (the 15th to the 19th of this month); validated, the note is saved so.
        /// </summary>
        [Fact]
        public void NoteEditor_StateAndPlannedPeriod_MakeItATask() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            var (page, tree) = await OpenTreeAsync<NotesMinuteTreeViewModel>(menu, MinuteCreationHelper.ProgressSubSectionId);
            MinutesSpace.Tap(BatMobile.Wording.Minutes.addNote);
            await MinutesSpace.PopupAsync<MinuteElementNoteEditionPopup>();

            MinutesSpace.Tap(MinuteNoteType.Note.TypeToString());
            await MinutesSpace.PopupAsync<SolbeRia.XForms.SDK.Controls.Buttons.DropDown.DropDownPopupMenu>();
            MinutesSpace.Tap(MinuteNoteState.InProgress.StateToString());
            await AppTestHost.Until(() => MinutesSpace.Shows(BatMobile.Wording.Minutes.planned));
            MinutesSpace.Tap(BatMobile.Wording.Minutes.toDefine);
            var calendar = await MinutesSpace.PopupAsync<BatMobile.SDK.Controls.Calendar.BottomSheetDatePicker.BottomSheetDatePicker>();
            MinutesSpace.Tap("15");
            MinutesSpace.Tap("19");
            MinutesSpace.Tap(BatMobile.Wording.Skeleton.validate);
            await AppTestHost.Until(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Contains(calendar));
            await WriteAsync<MinuteElementNoteEditionPopup>("Formwork");
            await AppTestHost.Until(() => MinutesSpace.Shows("Formwork"));

            var note = (MinuteElementNote)((INode<MinuteElementViewModelBase>)tree.RootNode.Items.Single()).Data.Element;
            Assert.Equal((MinuteNoteType.Task, MinuteNoteState.InProgress, 15, 19), (note.Type, note.State, note.ExpectedStartDate.Day, note.ExpectedEndDate.Day));
        });

        /// <summary>Clipboard: a title copied with its note from its editor is in the clipboard, and the user is told how many elements.</summary>
        [Fact]
        public void CopyATitleWithItsNote_TellsHowManyElements() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            var (page, tree) = await OpenTreeAsync<NotesMinuteTreeViewModel>(menu, MinuteCreationHelper.ProgressSubSectionId);
            MinutesSpace.Tap(BatMobile.Wording.Minutes.addTitle);
            await WriteAsync<MinuteElementTitleEditionPopup>("Structure");
            await AppTestHost.Until(() => MinutesSpace.Shows("Structure"));
            MinutesSpace.Tap(BatMobile.Wording.Minutes.note);
            await WriteAsync<MinuteElementNoteEditionPopup>("Scaffold");
            await AppTestHost.Until(() => MinutesSpace.Shows("Scaffold"));
            HostScreen.Drag(HostScreen.Find("Scaffold", "tap"), HostScreen.Find("Structure", "drop"));
            var subSection = (MinuteSubSectionWithElements)(await minute.GetGeneralNotesAsync()).GetSubSection(MinuteCreationHelper.ProgressSubSectionId);
            await AppTestHost.Until(() => subSection.Structure.Count(s => s.Value.Any()) == 2);

            MinutesSpace.Tap("Structure", "tap");
            await MinutesSpace.PopupAsync<MinuteElementTitleEditionPopup>();
            MinutesSpace.Tap("<f24d>");
            await MinutesSpace.PopupAsync<BatMobile.SDK.Controls.Notification.NotificationPopup>();

            Assert.True(MinutesSpace.Shows(string.Format(BatMobile.Wording.Minutes.itemAndChildrenAddedToClipboard, 2)), string.Join("\n", HostScreen.Lines()));
        });

        /// <summary>
        /// Planning: a note hidden from the planning in its editor (its menu) and validated stays hidden when it is
        /// opened again and validated.
        /// </summary>
        [Fact]
        public void NoteHiddenFromThePlanning_StaysHiddenWhenOpenedAgain() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            var (page, tree) = await OpenTreeAsync<NotesMinuteTreeViewModel>(menu, MinuteCreationHelper.ProgressSubSectionId);
            MinutesSpace.Tap(BatMobile.Wording.Minutes.addNote);
            await MinutesSpace.PopupAsync<MinuteElementNoteEditionPopup>();
            MinutesSpace.Tap("<f142>");
            var options = await MinutesSpace.PopupAsync<SolbeRia.XForms.SDK.Controls.Buttons.DropDown.DropDownPopupMenu>();
            MinutesSpace.Tap(BatMobile.Wording.Minutes.planningHideElement);
            await AppTestHost.Until(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Contains(options));
            await WriteAsync<MinuteElementNoteEditionPopup>("Scaffold");
            await AppTestHost.Until(() => MinutesSpace.Shows("Scaffold"));
            var note = ((INode<MinuteElementViewModelBase>)tree.RootNode.Items.Single()).Data.Element;
            Assert.False(note.IsShownInPlanning);

            MinutesSpace.Tap("Scaffold", "tap");
            await WriteAsync<MinuteElementNoteEditionPopup>("Scaffold");

            Assert.False(note.IsShownInPlanning);
        });

        /// <summary>
        /// A note stored (as a sync stores it) with a span nested in a coloured span, text after it, shows all its
        /// text in the tree.
        /// </summary>
        [Fact]
        public void StoredNoteWithANestedSpan_ShowsAllItsText() => AppTestHost.Run(async () =>
        {
            var (site, minute, menu) = await MinuteMenuTests.OpenMinuteAsync();
            var general = await minute.GetGeneralNotesAsync();
            var progress = (MinuteSubSectionWithElements)general.GetSubSection(MinuteCreationHelper.ProgressSubSectionId);
            var note = new MinuteElementNote(IdFactory.CreateId(typeof(MinuteElementNote)), 1, menu.MinuteVM.MinuteInfos.Date)
            {
                Content = "<div><span style=\"color: #ff0000;\">Pour <span style=\"color: #0000ff;\">the</span> slab</span></div>"
            };
            progress.Elements.Add(note);
            progress.Structure["Root"] = new System.Collections.Generic.List<string> { note.Id };
            await general.SaveForImport();
            SerializationCache.Instance.Flush();
            // Back to the list, the minute opened again reads what is stored.
            HostScreen.Back();
            await AppTestHost.Until(() => AppViewModel.Instance.Nav.CurrentPage is MinutesListPage);
            HostScreen.Tap(HostScreen.Lines().First(l => l.Kind == "row" && l.Text.Contains("Weekly")).Number);
            await AppTestHost.Until(() => AppViewModel.Instance.Nav.CurrentPage is MinuteMenuPage shown && shown.ViewModel != menu);
            menu = (MinuteMenuViewModel)((MinuteMenuPage)AppViewModel.Instance.Nav.CurrentPage).ViewModel;
            await AppTestHost.Until(() => !menu.IsLoading);

            var (page, tree) = await OpenTreeAsync<NotesMinuteTreeViewModel>(menu, MinuteCreationHelper.ProgressSubSectionId);
            await AppTestHost.Until(() => MinutesSpace.Shows("slab"));

            Assert.True(MinutesSpace.Shows("Pour the slab"), string.Join("\n", HostScreen.Lines()));
        });

        /// <summary>Weather: the weather page's button adds an entry, written in its popup, shown and saved.</summary>
        [Fact]
        public void WeatherEntry_AddedFromThePage_IsShownAndSaved() => AppTestHost.Run(async () =>
        {
            var subSection = await AddWeatherEntryWithAPhotoAsync();
            await AppTestHost.Until(() => subSection.Elements.Count == 1);
            Assert.Equal(("Heavy rain", 1), (MinuteElementHtmlSanitizer.GetStringContent(subSection.Elements.Single()), ((MinuteElementNote)subSection.Elements.Single()).Pictures.Count));
        });

        /// <summary>
        /// Weather: a photo deleted in an entry's editor, once validated, is gone from the app's storage when the
        /// server never had it, and is kept there only to tell the server of its removal when it had.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WeatherEntry_PhotoDeleted_IsRemovedFromStorage(bool knownToServer) => AppTestHost.Run(async () =>
        {
            var subSection = await AddWeatherEntryWithAPhotoAsync();
            await AppTestHost.Until(() => ((MinuteElementNote)subSection.Elements.SingleOrDefault())?.Pictures.Count == 1);
            string pictureId = ((MinuteElementNote)subSection.Elements.Single()).Pictures.Single();
            if (knownToServer)
            {
                var stored = await BatMobile.Skeleton.Save.LazySerialization.GetAsync<MinuteElementPicture>(pictureId);
                stored.Revision = "1-a";
                await stored.Save();
            }

            // The entry's row opens it again; the gallery's bin deletes the photo, confirmed, and the entry is validated.
            MinutesSpace.Tap("Heavy rain", "tap");
            var popup = await MinutesSpace.PopupAsync<IntemperieEditionPopup>();
            HostScreen.Tap(HostScreen.Lines().First(l => l.Kind == "row" && l.Text.EndsWith(".jpg")).Number);
            HostScreen.Tap(HostScreen.Lines().SkipWhile(l => l.Text?.EndsWith(".jpg") != true).First(l => l.Text == "<f2ed>").Number);
            var editor = (IntemperieEditionViewModel)popup.BindingContext;
            await AppTestHost.Until(() => !editor.Pictures.Any());
            HostScreen.Tap(HostScreen.Lines().First(l => (l.View as SolbeRia.XForms.SDK.Controls.Buttons.ContentButton)?.Command == editor.ValidateCommand).Number);
            await AppTestHost.Until(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Contains(popup));
            await AppTestHost.Until(() => !((MinuteElementNote)subSection.Elements.Single()).Pictures.Any());

            // What the storage holds, not the app's cache.
            BatMobile.Skeleton.Save.SerializationCache.Instance.RemoveObject(pictureId);
            var kept = await BatMobile.Skeleton.Save.LazySerialization.GetAsync<MinuteElementPicture>(pictureId);
            Assert.Equal(knownToServer, kept != null);
            if (knownToServer)
                Assert.Equal(CouchDB.Document.ActionFlag.ToRemove, kept.ActionFlag);
        });

        /// <summary>Delays: a task's delay counts from its expected end (or the custom date) to the minute's date.</summary>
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
