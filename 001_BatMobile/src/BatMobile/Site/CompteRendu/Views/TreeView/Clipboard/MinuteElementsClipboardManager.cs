/*
 * Keeps two in-memory stores keyed by minute id, a clipboard and a trash, each holding items built
 * by deep-copying an element and its descendants from a sub-section's structure. Clipboard copies
 * get new ids and cloned pictures; trash copies keep the root id and leave pictures untouched.
 * When a node built from a stored item is pasted, HandleItemPasted finds the item by its root
 * element and updates the pictures of the pasted notes. A clipboard item is then re-copied so it
 * can be pasted again, while a trash item is removed. ClipboardChanged and TrashChanged fire after
 * each change with a null sender and null args, but Clear raises neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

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
    public static class MinuteElementsClipboardManager
    {
        #region Static fields and properties

        /// <summary>
        /// Static, so every view model shares the contents until Clear runs. Keys are minute ids,
        /// and each list keeps copies in the order they were added.
        /// </summary>
        public static Dictionary<string, List<MinuteElementsClipboardItem>> Clipboard { get; private set; } = new Dictionary<string, List<MinuteElementsClipboardItem>>();
        public static Dictionary<string, List<MinuteElementsClipboardItem>> Trash { get; private set; } = new Dictionary<string, List<MinuteElementsClipboardItem>>();

        #endregion

        #region Private / Protected static methods

        /// <summary>
        /// Handlers get null for both the sender and the args, so they cannot tell which change
        /// happened.
        /// </summary>
        private static void NotifyClipboardChanged()
        {
            ClipboardChanged?.Invoke(null, null);
        }

        private static void NotifyTrashChanged()
        {
            TrashChanged?.Invoke(null, null);
        }

        /// <summary>
        /// Creates the per-minute list on first use; duplicates are allowed, so copying the same
        /// element twice stores two items.
        /// </summary>
        private static void AddElementToDictionnary(Dictionary<string, List<MinuteElementsClipboardItem>> dictionnary, string minuteId, string subSectionId, IEnumerable<MinuteElementBase> elements, Dictionary<string, List<string>> structure = null)
        {
            if (!dictionnary.ContainsKey(minuteId))
            {
                dictionnary.Add(minuteId, new List<MinuteElementsClipboardItem>());
            }
            dictionnary[minuteId].Add(new MinuteElementsClipboardItem(subSectionId, elements, structure));
        }

        /// <summary>
        /// Builds a detached copy of an element and its subtree. Only the root honours keepId,
        /// since children always use Clone(false). The structure gets "Root" -&gt; [root copy id]
        /// plus one entry for each copied parent, listing its children in source order. Example:
        /// source {A: [B, C], B: [D]} copied from A gives elements [A', B', D', C'] and structure
        /// {Root: [A'], A': [B', C'], B': [D']}.
        /// </summary>
        private static async Task<(List<MinuteElementBase>, Dictionary<string, List<string>>)> CopyElementAsync(MinuteElementBase element, IMinuteElementsStructurable subSection, string siteId, string minuteId, bool clonePictures = true, bool keepId = false)
        {
            List<MinuteElementBase> elements = new List<MinuteElementBase>();
            Dictionary<string, List<string>> structure = new Dictionary<string, List<string>>();
            MinuteElementBase copy = element.Clone(keepId);
            // With clonePictures, a note copy's picture ids are replaced by saved clones read as
            // MinuteElementPicture records.
            if (clonePictures && copy is MinuteElementNote noteCopy)
            {
                await ClonePicturesAsync(noteCopy, true);
            }
            elements.Add(copy);
            structure.Add("Root", new List<string> { copy.Id });
            // Only elements that are keys in the source structure get an entry, so leaves have no
            // key in the copy.
            if (subSection.Structure.ContainsKey(element.Id))
            {
                structure.Add(copy.Id, new List<string>());
                List<string> childrenIds = subSection.Structure[element.Id];
                foreach (string childId in childrenIds)
                {
                    // Children are looked up by id in the source's flat element list; the new
                    // clone is filed under the copy's id.
                    MinuteElementBase childToClone = subSection.Elements.FirstOrDefault(elem => elem.Id == childId);
                    MinuteElementBase clone = childToClone.Clone(false);
                    if (clonePictures && clone is MinuteElementNote noteClone)
                    {
                        await ClonePicturesAsync(noteClone, true);
                    }
                    elements.Add(clone);
                    structure[copy.Id].Add(clone.Id);
                    // Recurses only for children that have their own entry in the source
                    // structure.
                    if (subSection.Structure.ContainsKey(childToClone.Id))
                    {
                        await BuildChildrenForCopy(clone, childToClone.Id, elements, structure, subSection, siteId, minuteId, clonePictures);
                    }
                }
            }
            return (elements, structure);
        }

        /// <summary>
        /// Recursive step keyed by the child's id in the source and filed under its clone's new id.
        /// It is depth-first, so a child's descendants are appended to elements before the child's
        /// next sibling.
        /// </summary>
        private static async Task BuildChildrenForCopy(MinuteElementBase element, string initialTitleId, List<MinuteElementBase> elements, Dictionary<string, List<string>> structure, IMinuteElementsStructurable subSection, string siteId, string minuteId, bool clonePictures = true)
        {
            if (subSection.Structure.TryGetValue(initialTitleId, out List<string> treeChildIds))
            {
                structure.Add(element.Id, new List<string>());
                foreach (string childId in treeChildIds)
                {
                    MinuteElementBase childToClone = subSection.Elements.FirstOrDefault(elem => elem.Id == childId);
                    MinuteElementBase clone = childToClone.Clone(false);
                    if (clonePictures && clone is MinuteElementNote noteClone)
                    {
                        await ClonePicturesAsync(noteClone, true);
                    }
                    elements.Add(clone);
                    structure[element.Id].Add(clone.Id);
                    await BuildChildrenForCopy(clone, childToClone.Id, elements, structure, subSection, siteId, minuteId, clonePictures);
                }
            }
        }

        /// <summary>
        /// Finds the stored item whose first element is, by reference, the pasted node's element,
        /// and returns false when the minute has no list or no item matches. With createNew, the
        /// item is re-copied from itself, and its Elements and Structure are replaced by fresh
        /// clones. After that, the element just pasted no longer belongs to the item, and a later
        /// paste produces new ids.
        /// </summary>
        private static async Task<bool> HandleItemPasted(Dictionary<string, List<MinuteElementsClipboardItem>> dictionnary, MinuteSection section, INode<MinuteElementViewModelBase> node, bool createNew)
        {
            if (dictionnary.ContainsKey(section.SiteMinuteId))
            {
                MinuteElementsClipboardItem clipboardItem = dictionnary[section.SiteMinuteId].FirstOrDefault(item => item.Elements.FirstOrDefault() == node.Data.Element);
                if (clipboardItem != null)
                {
                    if (node.Data is TempMinuteElementNoteViewModel tempVM)
                    {
                        tempVM.Pasted = true;
                    }

                    if (createNew)
                    {
                        (List<MinuteElementBase> elements, Dictionary<string, List<string>>) newClipboardItemData = await CopyElementAsync(node.Data.Element, clipboardItem, section.IdRoot, section.SiteMinuteId, false, false);
                        clipboardItem.Elements = newClipboardItemData.Item1;
                        clipboardItem.Structure = newClipboardItemData.Item2;
                    }

                    // A clipboard paste gives the pasted note its own picture copies, read as
                    // TempMinuteElementPicture records. A trash paste keeps the existing pictures
                    // and only marks them as new.
                    if (node.Data.Element is MinuteElementNote note)
                    {
                        if (createNew)
                        {
                            await ClonePicturesAsync(note);
                        }
                        else
                        {
                            await ForcePjsToSyncAsync(note.Pictures);
                        }
                    }
                    // When the node carries a subtree, each descendant note gets the same picture
                    // handling before its view model is reloaded.
                    if (node is ITree<MinuteElementViewModelBase> tree)
                    {
                        foreach (INode<MinuteElementViewModelBase> childNode in tree.GetChildren(true).OfType<INode<MinuteElementViewModelBase>>())
                        {
                            if (childNode?.Data is MinuteElementNoteViewModel childNoteVM && childNoteVM.Element is MinuteElementNote childNote)
                            {
                                if (createNew)
                                {
                                    await ClonePicturesAsync(childNote);
                                }
                                else
                                {
                                    await ForcePjsToSyncAsync(childNote.Pictures);
                                }
                                childNoteVM.LoadVMAsync();
                            }
                        }
                    }
                    // Raised for trash pastes too; HandleTrashItemPasted then raises TrashChanged
                    // through DeleteElementFromTrash.
                    NotifyClipboardChanged();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces a note's picture ids in place with the ids of saved clones. forCopy true reads
        /// MinuteElementPicture records, and false reads TempMinuteElementPicture records. Ids that
        /// resolve to no picture are dropped, so [p1, p2] with p2 missing becomes [p1'].
        /// </summary>
        private static async Task ClonePicturesAsync(MinuteElementNote note, bool forCopy = false)
        {
            List<MinuteElementPicture> newPictures = new List<MinuteElementPicture>();
            foreach (string pictureId in note.Pictures)
            {
                MinuteElementPicture picture = forCopy ? await GetPictureAsync(pictureId) : await GetTempPictureAsync(pictureId);
                if (picture != null)
                {
                    newPictures.Add(await picture.CloneAsync(forCopy));
                }
            }
            // The list is cleared only after every clone exists, and each clone is saved before
            // its id is added.
            note.Pictures.Clear();
            foreach (MinuteElementPicture newPic in newPictures)
            {
                await newPic.Save().NoSync();
                note.Pictures.Add(newPic.Id);
            }
        }

        private static async Task<TempMinuteElementPicture> GetTempPictureAsync(string id)
        {
            return await GetAsync<TempMinuteElementPicture>(id);
        }
        private static async Task<MinuteElementPicture> GetPictureAsync(string id)
        {
            return await GetAsync<MinuteElementPicture>(id);
        }

        /// <summary>
        /// Marks each picture as new by calling MarkAsNewAsync on the loaded MinuteElementPicture;
        /// the ids in the list stay the same.
        /// </summary>
        private static async Task ForcePjsToSyncAsync(List<string> pjsIds)
        {
            foreach (string pictureId in pjsIds)
            {
                MinuteElementPicture picture = await GetAsync<MinuteElementPicture>(pictureId).NoSync();
                await picture.MarkAsNewAsync();
            }
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Copies with new ids and cloned pictures, stores the item under the minute, notifies
        /// listeners, then starts an info popup without awaiting it. When the subtree has more than
        /// one element, the message includes the count; a title with two notes gives 3.
        /// </summary>
        public static async Task AddElementToClipboardAsync(string siteId, string minuteId, MinuteSubSectionWithElements subSection, MinuteElementBase element)
        {
            (List<MinuteElementBase> elements, Dictionary<string, List<string>>) copyData = await CopyElementAsync(element, subSection, siteId, minuteId);
            AddElementToDictionnary(Clipboard, minuteId, subSection.Id, copyData.Item1, copyData.Item2);
            NotifyClipboardChanged();
            SDK.Controls.Notification.NotificationPopup.LaunchNewNotificationAsync(copyData.Item1.Count() > 1 ? string.Format(Wording.Minutes.itemAndChildrenAddedToClipboard, copyData.Item1.Count()) : Wording.Minutes.itemAddedToClipboard, SDK.Controls.Notification.NotificationMode.Info);
        }

        /// <summary>
        /// Clipboard pastes keep the item and re-copy it, so the same entry can be pasted
        /// repeatedly.
        /// </summary>
        public static async Task<bool> HandleClipboardItemPasted(MinuteSection section, INode<MinuteElementViewModelBase> node)
        {
            return await HandleItemPasted(Clipboard, section, node, true);
        }

        /// <summary>
        /// Trash pastes reuse the stored elements as they are and then drop the item.
        /// </summary>
        public static async Task<bool> HandleTrashItemPasted(MinuteSection section, INode<MinuteElementViewModelBase> node)
        {
            if (await HandleItemPasted(Trash, section, node, false))
            {
                // Matches by reference against the node's element, which is the same root that
                // HandleItemPasted found.
                DeleteElementFromTrash(section.SiteMinuteId, node.Data.Element);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the first item whose root is this exact instance; when none matches, nothing
        /// changes and no event is raised.
        /// </summary>
        public static void DeleteElementFromClipboard(string minuteId, MinuteElementBase element)
        {
            if (Clipboard.ContainsKey(minuteId))
            {
                MinuteElementsClipboardItem clipboardItem = Clipboard[minuteId].FirstOrDefault(item => item.Elements.FirstOrDefault() == element);
                if (clipboardItem != null)
                {
                    Clipboard[minuteId].Remove(clipboardItem);
                    NotifyClipboardChanged();
                }
            }
        }

        /// <summary>
        /// Trash copies keep the root's id while children still get new ids, leave pictures as they
        /// are, and show no popup.
        /// </summary>
        public static async Task AddElementToTrashAsync(string siteId, string minuteId, MinuteSubSectionWithElements subSection, MinuteElementBase element)
        {
            (List<MinuteElementBase> elements, Dictionary<string, List<string>>) copyData = await CopyElementAsync(element, subSection, siteId, minuteId, false, true);
            AddElementToDictionnary(Trash, minuteId, subSection.Id, copyData.Item1, copyData.Item2);
            NotifyTrashChanged();
        }

        public static void DeleteElementFromTrash(string minuteId, MinuteElementBase element)
        {
            if (Trash.ContainsKey(minuteId))
            {
                MinuteElementsClipboardItem clipboardItem = Trash[minuteId].FirstOrDefault(item => item.Elements.FirstOrDefault() == element);
                if (clipboardItem != null)
                {
                    Trash[minuteId].Remove(clipboardItem);
                    NotifyTrashChanged();
                }
            }
        }

        /// <summary>
        /// Empties both stores for every minute without notifying listeners.
        /// </summary>
        public static void Clear()
        {
            Trash.Clear();
            Clipboard.Clear();
        }

        #endregion

        #region Events

        public static event EventHandler ClipboardChanged;
        public static event EventHandler TrashChanged;

        #endregion

    }
}
