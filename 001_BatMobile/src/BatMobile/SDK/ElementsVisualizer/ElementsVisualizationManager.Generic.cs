using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Controls.Breadcrumb;
using SolbeRia.XForms.SDK.Controls.Buttons.DropDown;
using SolbeRia.XForms.SDK.Controls.TreeView.Tree;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SDK.ElementsVisualizer
{
    /// <summary>
    /// Generic manager that keeps a grid list and a tree of T, applies the selected sort to the
    /// grid, and hands breadcrumb and display-mode actions over to the context.
    /// </summary>
    public class ElementsVisualizationManager<T> : ElementsVisualizationManager
    {
        #region Inner fields
        private IElementsVisualizationContext<T> _context;
        private IEnumerable<T> _source;
        #endregion

        #region Properties
        public override VisualizationMode Mode
        {
            get => base.Mode;
            set
            {
                base.Mode = value;
                // CanSwitchSortMode depends on the mode, so bindings are notified each time the
                // mode changes; sorting is only offered outside tree mode.
                OnPropertyChanged(nameof(CanSwitchSortMode));
            }
        }
        public ObservableCollectionExtended<T> Elements { get; set; }
        public ObservableCollectionExtended<DropDownItem> ElementsSorts { get; set; }
        public ElementsVisualizationSort<T> SelectedSort { get; set; }
        /// <summary>
        /// False when no sort was supplied to the constructor, so the drop-down stays disabled.
        /// </summary>
        public bool CanSwitchSortMode => !IsInTreeMode && ElementsSorts.Any();
        public Tree<T> TreeElements { get; set; }
        #endregion

        #region Constructors
        /// <param name="context"> Interface qui défini les actions éffectués par le gestionnaires dans le context utilisé </param>
        /// <param name="sorts"> Défini les modes de triages disponible pour le contexte </param>
        public ElementsVisualizationManager(IElementsVisualizationContext<T> context, IEnumerable<ElementsVisualizationSort<T>> sorts = null)
        {
            _context = context;
            Elements = new ObservableCollectionExtended<T>();
            ElementsSorts = new ObservableCollectionExtended<DropDownItem>();

            if (sorts != null)
                ElementsSorts.AddRange(sorts.Select(evs => new DropDownItem(evs.Title, new MutexAsyncCommand(async () => await SwitchSortModeAsync(evs)))
                {
                    Icon = evs.Mode.GetSortIcon()
                }));

            TreeElements = new Tree<T>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Trie les éléments en fonction de la méthode de trie actuelle et les ajoutes à la collection observable affichée
        /// </summary>
        protected void UpdateVisualElements()
        {
            // Works on a copy so a sort delegate never reorders the stored source. If
            // UpdateElements has not been called yet, _source is null and this line throws.
            var source = new List<T>(_source);
            // With no sort selected, or a sort whose delegate is null, elements keep the order in
            // which UpdateElements received them.
            if (SelectedSort?.Sort != null)
                source = SelectedSort.Sort(source).ToList();

            Elements.Clear();
            Elements.AddRange(source);
        }
        /// <summary>
        /// Renvoie si des éléments sont à afficher dans le mode utilisé
        /// </summary>
        public bool IsAnyElements()
        {
            switch (Mode)
            {
                case VisualizationMode.Tree:
                    // Only the collection of the current mode is checked; a filled grid reports
                    // nothing while the tree mode is active.
                    return TreeElements?.Any() == true;
                case VisualizationMode.Grid:
                default:
                    return Elements?.Any() == true;
            }
        }
        /// <summary>
        /// Met à jours la collection des éléments à afficher
        /// </summary>
        public void UpdateElements(IEnumerable<T> newSource)
        {
            // The source is copied into a list here so that later re-sorts enumerate it again
            // without re-running a lazy query supplied by the caller.
            _source = newSource.ToList();
            UpdateVisualElements();
        }
        /// <summary>
        /// Change de mode de tri des éléments affichés
        /// </summary>
        public async Task SwitchSortModeAsync(ElementsVisualizationSort<T> sortItem)
        {
            // The property has no change notification of its own, so it is raised by hand before
            // the list is rebuilt.
            SelectedSort = sortItem;
            OnPropertyChanged(nameof(SelectedSort));
            // The grid is re-sorted before the context is told, so the context sees the new order
            // when it refreshes.
            UpdateVisualElements();
            await _context.UpdateFromSwitchAsync();
        }
        /// <summary>
        /// Vide les éléments affichés en s'occupant du mode utilisé
        /// </summary>
        public void ClearElements()
        {
            // Only the collection of the active mode is cleared; the other keeps its content until
            // it is rebuilt.
            switch (Mode)
            {
                case VisualizationMode.Tree:
                    TreeElements.Clear();
                    break;
                case VisualizationMode.Grid:
                default:
                    Elements.Clear();
                    break;
            }
        }
        /// <summary>
        /// Change de mode d'affichage entre mode arbres et mode grille
        /// </summary>
        public override async Task SwitchDisplayModeAsync()
        {
            // Any mode other than Grid switches to Grid.
            Mode = Mode == VisualizationMode.Grid ? VisualizationMode.Tree : VisualizationMode.Grid;
            await _context.UpdateFromSwitchAsync();
        }
        /// <summary>
        /// Actualise le context suite à la selection de la racine dans le flux déroulant
        /// </summary>
        public override async Task JumpToRootAsync()
        {
            await _context.JumpToRootAsync();
        }
        /// <summary>
        /// Renvoie si la racine peut actuellement être téléporté ( par exemple éviter d'être sur le même niveau déjà affiché )
        /// </summary>
        public override bool CanJumpToRoot()
        {
            return _context.CanJumpToRoot();
        }
        /// <summary>
        /// Actualise le context suite à la selection d'un niveau dans le flux déroulant
        /// </summary>
        public override async Task JumpBackToElementAsync(BreadcrumbLevel level)
        {
            await _context.JumpBackToElementAsync(level);
        }
        public override bool ShouldBreadcrumbBeVisible()=> _context.IsBreadcrumbVisible();
        public override bool CanSwitchDisplayMode()=>_context.CanSwitchDisplayMode();
        #endregion
    }

    /// <summary>
    /// Défini le nom et la méthode de tri des éléments
    /// </summary>
    public class ElementsVisualizationSort<T>
    {
        /// <summary>
        /// Titre affiché au niveau du menu flux déroulant
        /// </summary>
        public string Title { get; }
        /// <summary>
        /// Mode affichage au niveau du menu flux déroulant
        /// </summary>
        public SortMode Mode { get; set; }
        /// <summary>
        /// Délégué qui trie les éléments à afficher
        /// </summary>
        public Func<IEnumerable<T>, IEnumerable<T>> Sort { get; }
        public ElementsVisualizationSort(string title, SortMode mode, Func<IEnumerable<T>, IEnumerable<T>> sort)
        {
            Title = title;
            Mode = mode;
            Sort = sort;
        }
    }
}
