using System.Collections.Generic;

using BatMobile.Database;
using BatMobile.Exceptions;
using BatMobile.Errors;
using BatMobile.Resources;
using BatMobile.Resources.Images;
using BatMobile.SDK.Views;
using BatMobile.Services.Logs;
using BatMobile.Services.Wording;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Wording;
using BatMobile.Site.CompteRendu.Managers;
using BatMobile.Site.CompteRendu.Managers.SubSectionLoader;
using BatMobile.Site.CompteRendu.Models;
using BatMobile.Site.CompteRendu.Models.Api.Helpers;
using BatMobile.Site.CompteRendu.Section;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Tool;
using BatMobile.Site.CompteRendu.Managers.ChangesHandler;
using BatMobile.Site.CompteRendu.Models.Elements.Enums;
using BatMobile.Site.CompteRendu.Models.Elements.Factory;
using BatMobile.Site.CompteRendu.Models.Elements;
using static BatMobile.Skeleton.Save.LazySerialization;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements.Factory;
using BatMobile.Utils;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Clipboard
{
    /// <summary>
    /// One clipboard or trash entry: a copied root element plus its cloned descendants, and the
    /// parent-to-children id map that rebuilds their tree.
    /// </summary>
    public class MinuteElementsClipboardItem : IMinuteElementsStructurable
    {

        #region Properties

        /// <summary>
        /// The first element is the copied root; lookups by root identity in the manager depend on
        /// that order.
        /// </summary>
        public List<MinuteElementBase> Elements { get; set; }
        /// <summary>
        /// Keys are parent ids, with "Root" holding the root id; values list child ids in their
        /// original order. May be null when the caller passes none.
        /// </summary>
        public Dictionary<string, List<string>> Structure { get; set; }
        public string SubSectionId { get; private set; }

        #endregion

        #region Constructor

        public MinuteElementsClipboardItem(string subSectionId, IEnumerable<MinuteElementBase> elements, Dictionary<string, List<string>> structure)
        {
            // The sequence is copied into a new list, so later changes to the caller's collection
            // do not affect this entry.
            Elements = new List<MinuteElementBase>(elements);
            Structure = structure;
            SubSectionId = subSectionId;
        }

        #endregion

    }
}
