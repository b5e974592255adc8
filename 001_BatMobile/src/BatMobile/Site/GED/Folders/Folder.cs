/*
 * Describes one folder in a backslash-separated tree: PathIn is the parent path, and
 * FullPathInName joins it with Name through GedTools.CombineForGed. The counts and size are
 * runtime-only, kept out of JSON, and set by the full constructor or by UpdateInfos. IsParent
 * tests whether a path lies at or below this folder by comparing path segments.
 */
using BatMobile.Site.GED.Utils;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace BatMobile.Site.GED.Folders
{
    [Serializable]
    public class Folder
    {
        #region PropertyInfos
        public string Name { get; set; }
        [JsonIgnore]
        public int NbElement { get; set; }
        [JsonIgnore]
        public int NbSubDir { get; set; }
        [JsonIgnore]
        public long Size { get; set; }
        public string PathIn { get; set; }
        public string ChantierId { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsRemovable { get; set; }
        [JsonIgnore]
        public string FullPathInName => GedTools.CombineForGed(PathIn, Name);
        #endregion

        public Folder()
        {
        }

        /// <summary>
        /// Every folder built here starts enabled.
        /// </summary>
        public Folder(string name, string pathIn, string chantierId, bool isRemovable)
        {
            Name = name;
            PathIn = pathIn;
            ChantierId = chantierId;
            IsEnabled = true;
            IsRemovable = isRemovable;
        }

        public Folder(string name, int nbelement, int nbSubDir, long size, string pathIn, string chantierId, bool isRemovable) : this(name, pathIn, chantierId, isRemovable)
        {
            NbElement = nbelement;
            NbSubDir = nbSubDir;
            Size = size;
        }

        public void UpdateInfos(int nbelement, int nbSubDir, long size)
        {
            NbElement = nbelement;
            NbSubDir = nbSubDir;
            Size = size;
        }

        /// <summary>
        /// Copies the fields through the full constructor, so IsEnabled comes back true whatever
        /// the source held.
        /// </summary>
        public Folder Clone()
        {
            return new Folder(Name, NbElement, NbSubDir, Size, PathIn, ChantierId, IsRemovable);
        }

        public bool IsParent(string tocheck)
        {
            // The root "\" becomes a single empty segment. That matches the leading empty segment
            // Split produces for a path like "\A", so the root is a prefix of every such path.
            var folderNames = FullPathInName == "\\" ? new[] { string.Empty } : FullPathInName.Split('\\');
            var tocheckNames = tocheck == "\\" ? new[] { string.Empty } : tocheck.Split('\\');

            if (tocheck == FullPathInName)
            {
                return true;
            }

            // A path with fewer segments than this folder cannot lie inside it.
            if (folderNames.Count() > tocheckNames.Count())
            {
                return false;
            }

            // Checks that each of this folder's segments matches as a prefix. For a folder at \A\B
            // (segments "", "A", "B"), the path \A\B\C passes and \A\X fails at index 2.
            foreach (var folder in Enumerable.Range(0, folderNames.Count()))
            {
                if (!folderNames[folder].Equals(tocheckNames[folder]))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Tests the other folder's parent path, not its full path. The result is true when that
        /// folder sits directly or more deeply inside this one.
        /// </summary>
        public bool IsParent(Folder folder)
        {
            return IsParent(folder.PathIn);
        }
    }
}
