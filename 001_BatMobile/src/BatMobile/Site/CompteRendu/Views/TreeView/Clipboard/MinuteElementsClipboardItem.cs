/*
 * Holds one copied subtree of minute elements as a flat element list, a parent-to-child id map and
 * the id of the sub-section it was copied from. The clipboard manager stores these per minute, and
 * the view model turns each one into a tree node.
 */
using System.Collections.Generic;

using BatMobile.Database;
using BatMobile.Resources;
using BatMobile.Skeleton.Save;
using BatMobile.Site.CompteRendu.Models;
using BatMobile.Site.CompteRendu.Section;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Models.Elements;
using static BatMobile.Skeleton.Save.LazySerialization;
using BatMobile.Utils;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Clipboard
{
    /// <summary>
    /// Implements IMinuteElementsStructurable, so when it is pasted an item can itself be the
    /// source passed back into the manager's copy routine.
    /// </summary>
    public class MinuteElementsClipboardItem : IMinuteElementsStructurable
    {

        #region Properties

        /// <summary>
        /// The first entry is the subtree's root; the manager finds items by comparing it by
        /// reference with a node's element.
        /// </summary>
        public List<MinuteElementBase> Elements { get; set; }
        /// <summary>
        /// Maps a parent id, or the key "Root", to the ids of its direct children in order.
        /// </summary>
        public Dictionary<string, List<string>> Structure { get; set; }
        public string SubSectionId { get; private set; }

        #endregion

        #region Constructor

        public MinuteElementsClipboardItem(string subSectionId, IEnumerable<MinuteElementBase> elements, Dictionary<string, List<string>> structure)
        {
            // Copies the sequence into a new list, so later changes to the caller's collection do
            // not alter this item.
            Elements = new List<MinuteElementBase>(elements);
            Structure = structure;
            SubSectionId = subSectionId;
        }

        #endregion

    }
}
