/*
 * Backs a panel that lists one minute's stored items, filtered by sub-section, from the manager's
 * clipboard or from another store via an override of _targetDictionnary. Nodes are built lazily.
 * ShowClipboard rebuilds only when the list is marked stale, and a ClipboardChanged event marks it
 * stale and refreshes IsEmpty without rebuilding. The subscription is attached in the constructor
 * through a weak handler and removed by Unload.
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
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;
using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
using BatMobile.Site.CompteRendu.Elements;
using System.Collections.ObjectModel;
using BatMobile.Site.CompteRendu.Models.Elements;
using static BatMobile.Skeleton.Save.LazySerialization;
using BatMobile.Utils;

namespace BatMobile.Site.CompteRendu.Views.TreeView.Clipboard
{
    public class MinuteElementsClipboardViewModel : ObservableObject
    {

        #region Fields

        protected string _minuteId;
        /// <summary>
        /// Turns a stored item into a root node; a null result is skipped while loading.
        /// </summary>
        protected Func<MinuteElementsClipboardItem, INode<MinuteElementViewModelBase>> _buildNodeDelegate;
        /// <summary>
        /// Allow-list of sub-section ids; when it is set, _uncomptibleSubSections is ignored.
        /// </summary>
        protected IEnumerable<string> _comptibleSubSections;
        protected IEnumerable<string> _uncomptibleSubSections;
        protected bool _show;
        /// <summary>
        /// Stays false until LoadClipboard runs and is reset by ClipboardChanged, so the next
        /// ShowClipboard rebuilds the list.
        /// </summary>
        protected bool _isLoaded;
        protected bool _isLoading;
        protected WeakEventHandler<EventArgs> _clipboardItemsChanged;

        /// <summary>
        /// Virtual so a subclass can list another store; RemoveItemAsync and the constructor's
        /// subscription refer to the clipboard directly.
        /// </summary>
        protected virtual Dictionary<string, List<MinuteElementsClipboardItem>> _targetDictionnary => MinuteElementsClipboardManager.Clipboard;

        #endregion

        #region Properties

        public ObservableCollection<INode<MinuteElementViewModelBase>> Elements { get; private set; }

        public virtual string ClipboardTitle => Wording.Minutes.clipboard;
        public virtual string ClipboardSubtitle => Wording.Minutes.clipboardSubtitle;
        public virtual string ClipboardEmptyMainInfo => Wording.Minutes.clipboardEmpty;
        public virtual string ClipboardEmptySecondaryInfo => Wording.Minutes.clipboardEmptyHelp;
        public virtual string Icon => "\uF24D";
        public string FontAwesomeLight => FontAwesomeTypes.Light.ToFontString();

        public bool Show
        {
            get
            {
                return _show;
            }
            set
            {
                _show = value;
                OnPropertyChanged("Show");
            }
        }

        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Reads the built node list rather than the store, so it can be true while the store holds
        /// items that are not yet loaded or were filtered out.
        /// </summary>
        public bool IsEmpty => Elements.Count == 0;

        public MutexAsyncCommand<INode<MinuteElementViewModelBase>> RemoveItemCommand { get; set; }

        #endregion

        #region Constructor

        public MinuteElementsClipboardViewModel(string minuteId, Func<MinuteElementsClipboardItem, INode<MinuteElementViewModelBase>> buildNodeDelegate, IEnumerable<string> comptibleSubSections = null, IEnumerable<string> uncomptibleSubSections = null)
        {
            _minuteId = minuteId;
            _buildNodeDelegate = buildNodeDelegate;
            Elements = new ObservableCollection<INode<MinuteElementViewModelBase>>();
            _comptibleSubSections = comptibleSubSections;
            _uncomptibleSubSections = uncomptibleSubSections;
            RemoveItemCommand = new MutexAsyncCommand<INode<MinuteElementViewModelBase>>(RemoveItemAsync);
            // Keeping the wrapper in a field lets Unload detach the same Handler instance.
            _clipboardItemsChanged = new WeakEventHandler<EventArgs>(MinuteElementsClipboardManager_ClipboardChanged);
            MinuteElementsClipboardManager.ClipboardChanged += _clipboardItemsChanged.Handler;
        }

        #endregion

        #region Methods


        private List<MinuteElementsClipboardItem> GetCompatibleClipboardItems()
        {
            List<MinuteElementsClipboardItem> result = new List<MinuteElementsClipboardItem>();
            if (_targetDictionnary.TryGetValue(_minuteId, out List<MinuteElementsClipboardItem> clipboardItems))
            {
                result.AddRange(clipboardItems.Where(item => IsItemSubSectionCompatible(item)));
            }
            return result;
        }

        private bool IsItemSubSectionCompatible(MinuteElementsClipboardItem item)
        {
            // The allow-list wins, then the deny-list, and otherwise every item passes. Example:
            // _comptibleSubSections [S1] accepts only S1 items, while _uncomptibleSubSections [S2]
            // alone accepts everything except S2.
            return _comptibleSubSections != null ? _comptibleSubSections.Contains(item.SubSectionId) : _uncomptibleSubSections != null ? !_uncomptibleSubSections.Contains(item.SubSectionId) : true;
        }

        protected void MinuteElementsClipboardManager_ClipboardChanged(object sender, EventArgs e)
        {

            // Only marks the list stale; the visible nodes stay until ShowClipboard or
            // LoadClipboard rebuilds them.
            _isLoaded = false;
            OnPropertyChanged("IsEmpty");
        }

        protected virtual async Task RemoveItemAsync(INode<MinuteElementViewModelBase> correspondingNode)
        {
            // Removes the node from the view first, then deletes the clipboard item with that root
            // element. The deletion raises ClipboardChanged, which marks this list stale.
            Elements.Remove(correspondingNode);
            MinuteElementsClipboardManager.DeleteElementFromClipboard(_minuteId, correspondingNode.Data.Element);
        }

        #endregion

        #region Public methods

        public void ShowClipboard()
        {
            if (!_isLoaded)
            {
                LoadClipboard();
            }
            Show = true;
        }

        /// <summary>
        /// Rebuilds synchronously from the compatible items. For copyable trees, ChildrenCount is
        /// set from GetChildren(false) before the node is added.
        /// </summary>
        public void LoadClipboard()
        {
            IsLoading = true;
            Elements.Clear();
            foreach (MinuteElementsClipboardItem item in GetCompatibleClipboardItems())
            {
                INode<MinuteElementViewModelBase> newRootNode = _buildNodeDelegate(item);
                if (newRootNode != null)
                {
                    if (newRootNode.Data is ICopyableTree copyableNode && newRootNode is Tree<MinuteElementViewModelBase> tree)
                    {
                        copyableNode.ChildrenCount = tree.GetChildren(false).Count();
                    }
                    Elements.Add(newRootNode);
                }
            }
            OnPropertyChanged("IsEmpty");
            _isLoaded = true;
            IsLoading = false;

            // Note view models are started once IsLoading is cleared; the loop does not wait for
            // them.
            foreach (INode<MinuteElementViewModelBase> item in Elements)
            {
                if (item.Data is MinuteElementNoteViewModel noteVM)
                {
                    noteVM.LoadVMAsync();
                }
            }
        }

        /// <summary>
        /// After this, ClipboardChanged no longer marks the list stale or refreshes IsEmpty.
        /// </summary>
        public virtual void Unload()
        {
            MinuteElementsClipboardManager.ClipboardChanged -= _clipboardItemsChanged.Handler;
        }

        #endregion
    }
}
