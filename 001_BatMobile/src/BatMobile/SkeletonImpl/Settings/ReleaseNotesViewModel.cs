/*
 * Builds the release notes shown in the settings as a fixed three-level tree: version entries,
 * titled sections inside each entry, and note lines inside each section. GetNotes creates the
 * whole tree from static members of ReleaseNotes, and LoadVMAsync builds it on a worker thread
 * before adding it to the inherited Notes collection. All text comes from the wording members. The
 * only note that takes a link is the v60r8 entry, which gets its link from BelneRelWebNavigator.
 * Nothing is read from disk or the network here; adding a release means editing the list in
 * GetNotes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Settings.ReleaseNotes;
using BatMobile.Wording;
using BatMobile.ResourceNavigation.Navigators;
namespace BatMobile.SkeletonImpl.Settings
{
    /// <summary>
    /// Keeps no instance state of its own; the collection it fills, Notes, and the loading entry
    /// point come from ReleaseNotesViewModelBase.
    /// </summary>
    public class ReleaseNotesViewModel : ReleaseNotesViewModelBase
    {
        /// <summary>
        /// This is a mutable public static field with the same string as the version given to the
        /// first entry in GetNotes. The two values are not linked in code, so a new entry at the
        /// top of GetNotes leaves this field as it is unless it is changed too.
        /// </summary>
        public static string LatestInteractiveReleaseNotes = "14.2.0";

        /// <summary>
        /// No setup is done here, and the list is empty until LoadVMAsync runs.
        /// </summary>
        public ReleaseNotesViewModel() {}

        /// <summary>
        /// Returns a newly built list on every call and keeps no state of its own, so it can be
        /// called from the background thread in LoadVMAsync. It reads only static members of
        /// ReleaseNotes and BelneRelWebNavigator.
        /// </summary>
        private IEnumerable<TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>> GetNotes()
        {
            // The list holds 34 version entries, placed from the highest version string down. Each
            // entry is built from a title member, a list of sections and a version string. Five
            // entries (v912, v91, v40, v30 and v21) pass null instead of a version string. Every
            // section is titled newNote and passes null as its last argument, except that v21 adds
            // a second section titled patch. For example, v21 gives one entry with a newNote
            // section of five lines (r1 to r4, then r7) and a patch section of two lines. Lines
            // appear in the order written here, so v30r21 sits between v30r2 and v30r3. Each
            // ReleaseNoteViewModel receives its text plus two empty strings, except v60r8. A new
            // release goes at the top, in the same shape.
            return new List<TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>>
            {
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v1420, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v1420r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1420r2, "", ""),
                    }, null)
                }, "14.2.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v1410, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v1410r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1410r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1410r3, "", ""),
                    }, null)
                }, "14.1.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v1400, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v1400r1, "", ""),
                    }, null)
                }, "14.0.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v1330, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v1330r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1330r2, "", ""),
                    }, null)
                }, "13.3.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v1320, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v1320r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1320r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1320r3, "", ""),
                    }, null)
                }, "13.2.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v1310, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v1310r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1310r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1310r3, "", ""),
                    }, null)
                }, "13.1.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v1300, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v1300r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1300r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1300r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1300r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1300r5, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1300r6, "", ""),
                    }, null)
                }, "13.0.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v1230, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v1230r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1230r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1230r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1230r4, "", ""),
                    }, null)
                }, "12.2.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v1220, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v1220r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1220r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1220r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1220r4, "", ""),
                    }, null)
                }, "12.2.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v1210, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v1210r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1210r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1210r3, "", ""),
                    }, null)
                }, "12.1.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v120, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v120r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v120r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v120r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v120r4, "", ""),
                    }, null)
                }, "12.0.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v1110, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v1110r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1110r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1110r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1110r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v1110r5, "", ""),
                    }, null)
                }, "11.1.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v110, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v110r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v110r2, "", "")
                    }, null)
                }, "11.0.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v103, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v103r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v103r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v103r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v103r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v103r5, "", "")
                    }, null)
                }, "10.3.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v102, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v102r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v102r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v102r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v102r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v102r5, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v102r6, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v102r7, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v102r8, "", ""),
                    }, null)
                }, "10.2.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v101, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v101r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v101r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v101r3, "", ""),
                    }, null)
                }, "10.1.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v100, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v100r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v100r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v100r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v100r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v100r5, "", "")
                    }, null)
                }, "10.0.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v94, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v94r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v94r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v94r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v94r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v94r5, "", ""),
                    }, null)
                }, "9.4.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v93, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v93r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v93r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v93r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v93r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v93r5, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v93r6, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v93r7, "", ""),
                    }, null)
                }, "9.3.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v92, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v92r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v92r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v92r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v92r4, "", "")
                    }, null)
                }, "9.2.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v912, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v912r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v912r2, "", "")
                    }, null)
                }, null),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v91, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v91r1, "", "")
                    }, null)
                }, null),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v90, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v90r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v90r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v90r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v90r4, "", "")
                    }, null)
                }, "9.0.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v82, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v82r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v82r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v82r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v82r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v82r5, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v82r6, "", ""),
                    }, null)
                }, "8.2.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v81, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v81r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v81r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v81r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v81r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v81r5, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v81r6, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v81r7, "", ""),
                    }, null)
                }, "8.1.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v80, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v80r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v80r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v80r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v80r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v80r5, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v80r6, "", ""),
                    }, null)
                }, "8.0.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v71, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v71r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v71r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v71r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v71r4, "", ""),
                    }, null)
                }, "7.1.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v70, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v70r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v70r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v70r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v70r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v70r5, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v70r6, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v70r7, "", "")
                    }, null)
                }, "7.0.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v60, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v60r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v60r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v60r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v60r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v60r5, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v60r6, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v60r7, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v60r8, BelneRelWebNavigator.NotificationsUrl, ReleaseNotes.v60r8anchor ?? "mobile.batimobile.fr"),
                    }, null)
                }, "6.0.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v51, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v51r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v51r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v51r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v51r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v51r5, "", ""),
                    }, null)
                }, "5.1.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v50, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v50r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v50r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v50r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v50r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v50r5, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v50r6, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v50r7, "", "")
                    }, null)
                }, "5.0.0"),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v40, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v40r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v40r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v40r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v40r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v40r5, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v40r6, "", "")
                    }, null)
                }, null),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v30, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v30r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v30r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v30r21, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v30r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v30r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v30r5, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v30r6, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v30r7, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v30r8, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v30r9, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v30r10, "", "")
                    }, null),
                }, null),
                new TitledItemsViewModel<TitledItemsViewModel<ReleaseNoteViewModel>>(ReleaseNotes.v21, new List<TitledItemsViewModel<ReleaseNoteViewModel>>
                {
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.newNote, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v21r1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v21r2, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v21r3, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v21r4, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v21r7, "", ""),
                    }, null),
                    new TitledItemsViewModel<ReleaseNoteViewModel>(ReleaseNotes.patch, new List<ReleaseNoteViewModel>
                    {
                        new ReleaseNoteViewModel(ReleaseNotes.v21p1, "", ""),
                        new ReleaseNoteViewModel(ReleaseNotes.v21p2, "", "")
                    }, null)
                }, null),
            };
        }

        /// <summary>
        /// initData and ct are not consulted. The work is one Task.Run of GetNotes, followed by a
        /// single AddRange. This method does not clear Notes first, so each call adds the full set
        /// of entries on top of whatever Notes already holds.
        /// </summary>
        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default(CancellationToken))
        {
            // GetNotes runs on the thread pool, which keeps the construction of the whole tree off
            // the caller's thread. The await returns to the caller's context before AddRange, so
            // Notes is filled from that context and not from the worker thread. An exception
            // thrown while building the tree, for example a ReleaseNotes member failing to load,
            // surfaces here through the await, and in that case nothing is added to Notes.
            Notes.AddRange(await Task.Run(() => GetNotes()));
        }
    }
}
