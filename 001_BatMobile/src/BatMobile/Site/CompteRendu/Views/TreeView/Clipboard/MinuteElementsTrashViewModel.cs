namespace BatMobile.Site.CompteRendu.Views.TreeView.Clipboard
{
    using BatMobile.Site.CompteRendu.Views.TreeView.Elements;
    using SolbeRia.XForms.SDK.Controls.TreeView;
    using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// ViewModel correspondant à la corbeille
    /// </summary>
    public class MinuteElementsTrashViewModel : MinuteElementsClipboardViewModel
    {
        /// <summary>
        /// Liste de tous les éléments de la corbeille pour ce compte rendu <br/>
        /// CLé : MinuteId, Valeur : Liste des éléments
        /// </summary>
        protected override Dictionary<string, List<MinuteElementsClipboardItem>> _targetDictionnary
        {
            get => MinuteElementsClipboardManager.Trash;
        }

        /// <summary>
        /// Le titre à donner au presse papier
        /// </summary>
        public override string ClipboardTitle
        {
            get => Wording.Minutes.trash;
        }

        /// <summary>
        /// Le message que l'on affiche lorsque le presse papier est vide
        /// </summary>
        public override string ClipboardEmptyMainInfo
        {
            get => Wording.Minutes.trashEmpty;
        }

        /// <summary>
        /// Un message d'aide que l'on affiche lorsque le presse papier est vide
        /// </summary>
        public override string ClipboardEmptySecondaryInfo
        {
            get => Wording.Minutes.trashEmptyHelp;
        }

        /// <summary>
        /// Icone correspondant au presse papier et que l'on affiche dans la toolbar
        /// </summary>
        public override string Icon
        {
            // Glyph code in the icon font used by the toolbar.
            get => "\uF2ED";
        }

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="minuteId">Id de la minute en cours</param>
        /// <param name="buildNodeDelegate">Fonction qui permet à partir d'un clipboardItem obtenir sa reprsentation arborescente</param>
        public MinuteElementsTrashViewModel(string minuteId, Func<MinuteElementsClipboardItem, INode<MinuteElementViewModelBase>> buildNodeDelegate, IEnumerable<string> comptibleSubSections = null, IEnumerable<string> uncomptibleSubSections = null) : base(minuteId, buildNodeDelegate, comptibleSubSections, uncomptibleSubSections)
        {
            // Static event; the handler keeps this instance alive until Unload detaches it.
            MinuteElementsClipboardManager.TrashChanged += MinuteElementsClipboardManager_TrashChanged;
            // Detaches from clipboard changes so this view reacts only to trash changes; the
            // handler is assumed to be attached by the base constructor.
            MinuteElementsClipboardManager.ClipboardChanged -= MinuteElementsClipboardManager_ClipboardChanged;
        }

        /// <summary>
        /// Event déclenché lorsque la corbeille change
        /// </summary>
        private void MinuteElementsClipboardManager_TrashChanged(object sender, EventArgs e)
        {
            // Marks the list stale so it is rebuilt from the trash the next time it is loaded,
            // instead of patching nodes one by one.
            _isLoaded = false;
            // IsEmpty depends on the trash content, so the binding is refreshed even before the
            // list is reloaded.
            OnPropertyChanged(nameof(IsEmpty));
        }

        /// <summary>
        /// On redefinit la suppression d'un element
        /// </summary>
        /// <param name="correspondingNode">Noeud correspondant à l'clémént que l'on souhaite supprimer</param>
        protected override async Task RemoveItemAsync(INode<MinuteElementViewModelBase> correspondingNode)
        {
            // Deletion from the trash is permanent, so it needs confirmation; a node that is an
            // ITree carries children, which get a message warning that they go too.
            if (await AppViewModel.Instance.MessageAsync(Wording.Minutes.confirmDeletion, correspondingNode is ITree ? Wording.Minutes.trashDeleteItemAndChildrenConfirmMessage : Wording.Minutes.trashDeleteItemConfirmMessage, Wording.Skeleton.validate, Wording.Skeleton.cancel))
            {
                // The node leaves the displayed tree before the trash is updated, so a
                // TrashChanged raised by the deletion finds the view already consistent.
                Elements.Remove(correspondingNode);
                // Only this element is passed; removal of its children is left to the manager.
                MinuteElementsClipboardManager.DeleteElementFromTrash(_minuteId, correspondingNode.Data.Element);
            }
        }

        /// <summary>
        /// On déclare la désinscription de certains évènements au moment du déchargement
        /// </summary>
        public override void Unload()
        {
            // Only the trash handler is detached here; the clipboard handler was already detached
            // in the constructor.
            MinuteElementsClipboardManager.TrashChanged -= MinuteElementsClipboardManager_TrashChanged;
        }
    }
}
