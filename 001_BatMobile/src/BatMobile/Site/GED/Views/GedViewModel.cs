/*
 * Page view model for browsing a site's GED at one folder path, PathIn. A load fetches all of the
 * site's documents once into static caches, which every instance shares and which are keyed by
 * site id. It then builds file tiles for documents stored exactly at PathIn, and folder tiles for
 * direct subfolders. The subfolders merge defined folders with folders implied by document paths,
 * and each carries its recursive size and count. The breadcrumb is rebuilt from the segments of
 * PathIn, and its commands go back through navigation until the chosen level's path is reached.
 */
using BatMobile.Database.Accessors;
using BatMobile.SDK.Controls.Tile;
using BatMobile.Site.GED.Docs;
using BatMobile.Site.GED.Folders;
using BatMobile.Site.GED.Utils;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Navigation;
using BatMobile.SkeletonImpl.Serialization;
using MoreLinq;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.Breadcrumb;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.GED.Views
{
    public class GedViewModel : PageSkeletonViewModelBase
    {
        public IEnumerable<Folder> DefaultFolders { get; set; }
        public ObservableCollectionExtended<TileViewModel> TilesList { get; set; }
        public SiteModel Chantier { get; set; }
        public string PathIn { get; set; }
        public ObservableCollectionExtended<BreadcrumbLevel> ListFolderBreadcrumb { get; set; }
        /// <summary>
        /// File tiles from the last load, used by DownloadAllFolderDocumentsAsync.
        /// </summary>
        private List<TileViewModel> _currentTileDocList = null;
        /// <summary>
        /// These static caches hold all documents of the site and their sizes grouped by
        /// RelativePath. They outlive each folder page and are reset when the site id changes or a
        /// page is built with newGed.
        /// </summary>
        private static List<MyBaseDoc> _cacheListDocs;
        private static ILookup<string, long> _cacheLookupFolders;
        private static string _siteIdWithLists;

        public override string Title => Wording.Ged.ged;

        /// <summary>
        /// The id includes the path, so each folder level has its own navigation id.
        /// </summary>
        public override string NavigationId => @"ged-" + PathIn;
        public MutexAsyncCommand<BreadcrumbLevel> BreadcrumbGoToCommand { get; set; }
        public MutexAsyncCommand BreadcrumbGoToRootCommand { get; set; }
        public MutexAsyncCommand DownloadAllCommand { get; set; }
        public MutexAsyncCommand ScanCodeCommand { get; set; }

        private FolderBreadcrumbViewModel _folderRoot;

        public GedViewModel(SiteModel chantier, string relPath, bool newGed = false)
            : base(true)
        {
            Chantier = chantier;
            PathIn = relPath;
            TilesList = new ObservableCollectionExtended<TileViewModel>();
            ListFolderBreadcrumb = new ObservableCollectionExtended<BreadcrumbLevel>();
            // The breadcrumb is built here so _folderRoot exists before the root command can run;
            // LoadVMAsync refreshes it again.
            RefreshBreadcrumbFolders();
            BreadcrumbGoToCommand = new MutexAsyncCommand<BreadcrumbLevel>(async (bl) => await ArianneGoto(bl as FolderBreadcrumbViewModel));
            BreadcrumbGoToRootCommand = new MutexAsyncCommand(async () => await ArianneGoto(_folderRoot));
            DownloadAllCommand = new MutexAsyncCommand(DownloadAllFolderDocumentsAsync);
            if (newGed)
            {
                // With newGed set, the next load fetches the documents again instead of reusing
                // the caches.
                _cacheListDocs = null;
                _cacheLookupFolders = null;
                _siteIdWithLists = null;
            }
            ScanCodeCommand = new MutexAsyncCommand(ScanQRCode);
        }

        private List<FolderBreadcrumbViewModel> GetListFolderBreadcrumb()
        {
            var listLevels = new List<FolderBreadcrumbViewModel>();

            // pathIn tracks the parent path of each segment as the loop moves forward.
            var pathIn = @"\";
            // For example, PathIn \A\B splits into an empty segment, A and B. The empty first
            // segment becomes _folderRoot with parent \, then A is listed with parent \ and B with
            // parent \A.
            var tabPath = PathIn.Split('\\');
            foreach (var level in tabPath)
            {
                //first
                var wording = "";
                // This compares by value, so any segment equal to the first is also treated as
                // root. For PathIn \ both empty segments are, and no level is listed.
                if (tabPath.First() == level)
                {
                    wording = null;
                }

                // Known segment constants get a localized label; any other segment keeps an empty
                // wording and is labelled with its own name.
                if (level == PathFactory.CRReunion)
                {
                    wording = Wording.Ged.compteRenduReunion;
                }
                else if (level == PathFactory.BER)
                {
                    wording = Wording.Ged.bers;
                }
                else if (level == PathFactory.RNC)
                {
                    wording = Wording.Ged.ReleveNonConformites;
                }
                else if (level == PathFactory.RGPA)
                {
                    wording = Wording.Ged.releveObvobex;
                }
                else if (level == PathFactory.RGDC)
                {
                    wording = Wording.Ged.releveGdc;
                }
                else if (level == PathFactory.PVS)
                {
                    wording = Wording.Ged.pvs;
                }
                else if (level == PathFactory.Dashboard)
                {
                    wording = Wording.Ged.dashboard;
                }
                else if (level == PathFactory.Montage)
                {
                    wording = Wording.Ged.montage;
                }

                if (wording != null)
                {
                    listLevels.Add(new FolderBreadcrumbViewModel(level, string.IsNullOrEmpty(wording) ? level : wording, pathIn));
                }
                else
                {
                    _folderRoot = new FolderBreadcrumbViewModel(level, level, pathIn);
                }

                // CombineForGed does not double the separator, so the empty root segment keeps
                // pathIn at \.
                pathIn = GedTools.CombineForGed(pathIn, level);
            }

            if (listLevels.Count > 1 && listLevels[1].Id.Equals(string.Empty))
            {
                listLevels.RemoveAt(1);
            }

            return listLevels;
        }

        private void RefreshBreadcrumbFolders()
        {
		    ListFolderBreadcrumb.Clear();
            ListFolderBreadcrumb.AddRange(GetListFolderBreadcrumb());

		    BreadcrumbLevel lastLevel = ListFolderBreadcrumb.LastOrDefault();
		    if (lastLevel != null)
		    {
		        // Reference comparison marks only the final level as last.
		        ListFolderBreadcrumb.ForEach(bl => bl.IsLast = bl == lastLevel);
		    }
        }

        protected async Task ArianneGoto(FolderBreadcrumbViewModel fold)
        {
            // For example, from PathIn \A\B, choosing A (parent \, Id A) targets \A and goes back
            // once. The root (empty Id, parent \) targets \ and goes back twice.
            string sourcePath = GedTools.CombineForGed(fold.PathIn, fold.Id);
            string currentPath = PathIn;
            // current navigation stop to the end of breadcrumbs
            while (!currentPath.Equals(sourcePath))
            {
                // Each back step trims the last segment of the expected path. The loop ends only
                // when that path equals sourcePath, so fold must be an ancestor level built from
                // this PathIn.
                await NavigateBackAsync();
                currentPath = GetPathAfterBack(currentPath);
            }
        }

        protected string GetPathAfterBack(string path)
        {
            // Split always returns at least one element, so the last segment is always removed:
            // \A\B gives \A, and \A gives an empty string, which becomes \.
            List<string> tabPath = path.Split('\\').ToList();
            if (tabPath.Any())
            {
                tabPath.RemoveAt(tabPath.Count - 1);
            }

            string pathOut = string.Join(@"\", tabPath);
            if (string.IsNullOrEmpty(pathOut))
            {
                pathOut = @"\";
            }
            return pathOut;
        }

        /// <summary>
        /// Overridable factories let subclasses supply their own tile types.
        /// </summary>
        protected virtual FolderTileViewModel CreateFolderTileViewModel(SiteModel chantier, Folder folder)
        {
            return new FolderTileViewModel(Chantier, folder);
        }

        protected virtual GedTileViewModel CreateFileTileViewModel(MyBaseDoc doc)
        {
            return new GedTileViewModel(doc);
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default(CancellationToken))
        {
            var tmpListFolders = new List<TileViewModel>();
            var tmpListFiles = new List<TileViewModel>();
            Exception error = null;
            // The work runs on a thread-pool task. Tiles are gathered in local lists and added to
            // TilesList only after the await.
            await Task.Run(async () =>
            {
                // This call is outside the try, so its failure propagates out of LoadVMAsync
                // instead of being shown as a message.
                IEnumerable<Folder> defaultFolders = await (await Chantier.GetListFolderGedAsync())
                    .GetDefaultFolders();
                DefaultFolders = defaultFolders;

                try
                {
                    var folderList = new List<string>();

                    // si le site n'est pas celui mis en cache, on le met à jour
                    if (_siteIdWithLists != Chantier.Id)
                    {
                        _siteIdWithLists = Chantier.Id;
                        _cacheListDocs = null;
                        _cacheLookupFolders = null;
                    }
                    if (_cacheListDocs == null)
                    {
                        _cacheListDocs = (await SitesAccessor.GetGEDDocsByChantierAsync(Chantier.Id)).ToList();
                    }
                    if (_cacheLookupFolders == null)
                    {
                        // Keys are the RelativePath of every cached document, including those
                        // without attachments, and values are their FileSize entries. Both folder
                        // size and folder count below are read from it.
                        _cacheLookupFolders = _cacheListDocs.ToLookup( e => e.RelativePath, g => g.FileSize);
                    }

                    foreach (var doc in _cacheListDocs)
                    {
	                    // Only documents with an attachment produce tiles or imply folders.
	                    if (doc.HasAttachment)
	                    {
		                    if (Equals(PathIn, doc.RelativePath))
		                    {
			                    var docVM = CreateFileTileViewModel(doc);
			                    tmpListFiles.Add(docVM);
		                    }
		                    else if (doc.RelativePath.StartsWith(GedTools.CombineForGed(PathIn, string.Empty)))
		                    {
			                    // A document deeper than PathIn contributes the name of the direct
			                    // subfolder that leads to it.
			                    string folderName = string.Empty;
			                    var regex = new Regex(Regex.Escape(PathIn));
			                    // Only the first occurrence of PathIn is removed. With PathIn \A
			                    // and path \A\B\C, the rest is \B\C, which splits into an empty
			                    // segment, B and C, so index 1 gives B. With PathIn \, the leading
			                    // separator itself is removed, so \B\C becomes B\C and index 0
			                    // gives B.
			                    string newText = regex.Replace(doc.RelativePath, string.Empty, 1);
			                    var tab = newText.Split('\\');

			                    if (PathIn.Equals(@"\"))
			                    {
				                    folderName = tab.ElementAtOrDefault(0);
			                    }
			                    else
			                    {
				                    folderName = tab.ElementAtOrDefault(1);
			                    }

			                    if (!string.IsNullOrEmpty(folderName))
			                    {
				                    // folderList keeps each subfolder name once.
				                    if (!folderList.Contains(folderName))
				                    {
					                    folderList.Add(folderName);
				                    }
			                    }
		                    }
	                    }
                    }

                    _currentTileDocList = tmpListFiles;

                    var _siteFolders = await Chantier.GetListFolderGedAsync();
                    // Defined folders, defaults included, start the list. Names seen only in
                    // document paths are then added as new folders under PathIn.
                    var _cacheListFolders = (await _siteFolders.GetAllFolders(DefaultFolders)).ToList();

                    foreach (var name in folderList)
                    {
                        var folder = _cacheListFolders.FirstOrDefault(f => f.FullPathInName.Equals(GedTools.CombineForGed(PathIn, name)));
                        if (folder == null)
                        {
                            folder = new Folder(name, PathIn, Chantier.Id, true);
                            _cacheListFolders.Add(folder);
                        }
                    }

                    foreach (var folder in _cacheListFolders)
                    {
                        // Only direct children of PathIn become tiles, whether defined or implied.
                        if (PathIn.Equals(folder.PathIn))
                        {
                            // The size and the count take the folder itself and keys under it
                            // followed by a separator, so nested folders are included.
                            var folderSize = _cacheLookupFolders.Sum(item => item.Key.Equals(folder.FullPathInName) || item.Key.StartsWith(folder.FullPathInName + @"\") ? item.Sum() : 0);
                            // For example, for folder \A, the keys \A and \A\B count but \AB does
                            // not; the count is the number of documents under those keys.
                            var folderNbElt = _cacheLookupFolders.Sum(item => item.Key.Equals(folder.FullPathInName) || item.Key.StartsWith(folder.FullPathInName + @"\") ? item.Count() : 0);
                            folder.UpdateInfos(folderNbElt, 0, folderSize);

                            tmpListFolders.Add(CreateFolderTileViewModel(Chantier, folder));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is kept and shown after the task. Tiles gathered before the
                    // failure are still added.
                    error = ex;
                }
            }, ct);

            if (error != null)
            {
                await Messager.MessageAsync(Wording.Ged.foldersErrorTitle, string.Format(Wording.Ged.foldersErrorMsg, error.Message), Wording.Skeleton.ok);
                error = null;
            }

            // Folders come first, then files, each sorted by title; TilesList is appended to and
            // not cleared.
            TilesList.AddRange(tmpListFolders.OrderBy(tvm => tvm.Title).ToList());
            TilesList.AddRange(tmpListFiles.OrderBy(tvm => tvm.Title).ToList());

            // Rebuilt after loading, from PathIn.
            RefreshBreadcrumbFolders();
        }

        public async Task DownloadAllFolderDocumentsAsync()
        {
            try
            {
                // Only file tiles of the current level that are not yet downloaded are included;
                // subfolders are not.
                List<GedTileViewModel> tmpListFiles = _currentTileDocList.Select(doc => doc as GedTileViewModel).Where(doc => doc.DocumentNotDownloaded).ToList();
                if (tmpListFiles.Any())
                {
                    // The size offered for confirmation is the total of all documents stored
                    // exactly at PathIn. It is read from the cache lookup, not summed from the
                    // pending tiles.
                    var folderSize = _cacheLookupFolders.Sum(item => item.Key.Equals(PathIn) ? item.Sum() : 0);
                    var sizeDescription = GedTools.GetGedItemSizeToString(folderSize);

                    var result = await Messager.MessageAsync(Wording.Skeleton.confirm, string.Format(Wording.Business.download + " " + sizeDescription + Wording.Skeleton.questionMark), Wording.Skeleton.ok, Wording.Skeleton.cancel);
                    if (result)
                    {
                        foreach (var item in tmpListFiles)
                        {
                            // Downloads start without being awaited, so the command returns at
                            // once; each tile's DownloadRunning guard stops a second fetch of the
                            // same document.
                            var _ = item?.RetrieveFileAsync();
                        }
                    }
                }
                else
                {
                    await Messager.MessageAsync(Wording.Skeleton.information, Wording.Business.nofileToDownload, Wording.Skeleton.ok);
                }
            }
            catch (Exception e)
            {
                // Failures while building the list or showing the dialog are reported here;
                // failures inside the started downloads are not caught here.
                await Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.gedReadError + " " + e.Message, Wording.Skeleton.ok);
            }
        }
    }
}
