/*
 * Shows, for one plan in the GDC module, only the positionable items that belong to that plan, and
 * keeps the arrows drawn between them up to date. The constructor builds a filtered view over a
 * shared item collection and subscribes to it through a weak handler, so any change to the view
 * reloads pending arrows. LoadVMAsync also loads arrows once base loading is done. Arrow endpoints
 * come from items whose reserve state is computed, and an item's predecessor is found by lazily
 * loading its reserve and matching PreviousReserveId. Connection state, the PDF exporter and
 * switching to elements are handed to the owning BienViewModel, and UnloadPdfAsync detaches the
 * handler before base unloading.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Actions;
using BatMobile.Site.Reserve.Item;
using BatMobile.Site.Reserve.Position;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BatMobile.Skeleton.Navigation;
using BatMobile.Skeleton.Save;
using Xamarin.Forms;

namespace BatMobile.Site.GrillesCotation.View
{
    public class PlanGdcViewModel : Plan.PlanViewModel
    {
        private readonly BienViewModel _bienVM;
        /// <summary>
        /// Kept in a field so UnloadPdfAsync can detach the exact Handler delegate the constructor
        /// attached.
        /// </summary>
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _filteredPositionableItemsCollectionChangedHandler;

        // Déclenché si IsInMeasureMode passe de 'true' à 'false' (ou l'inverse).
        public event EventHandler IsInMeasureModeChanged;

        /// <summary>
        /// Permet de récupérer la liste des PositionnableItems qui sont sur l'instance
        /// de Plan présente actuellement
        /// </summary>
        public CollectionViewSource<PositionnableItemViewModel> FilteredPositionnableItems { get; set; }

        /// <summary>
        /// Falls back to an empty string when the plan has no label, so bindings never receive
        /// null.
        /// </summary>
        public string Nom => Plan.Label ?? string.Empty;

        public override bool ConnectionDisabled
        {
            get
            {
                return _connectionDisabled;
            }
            set
            {
                // La logique de détermination de la valeur de ConnectionDisabled se fait au niveau du BienViewModel
                // Pour cette raison, on ne laisse pas la responsabilité de mettre à jour la valeur au PlanReserveViewModel mais au BienViewModel.

                _connectionDisabled = value;
                OnPropertyChanged(nameof(ConnectionDisabled));

                // Called after the value is stored and announced, so the bien reads the new value;
                // skipped when no bien was supplied.
                _bienVM?.ConnectionDisabledChanged();
            }
        }

        public override bool IsInMeasureMode
        {
            get
            {
                return base.IsInMeasureMode;
            }
            set
            {
                // The early return means the event fires only on real transitions; setting true
                // twice raises it once.
                if (base.IsInMeasureMode == value)
                    return;

                base.IsInMeasureMode = value;
                IsInMeasureModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override PdfInfosExporter PDFInfosExporter
        {
            get
            {
                // The bien's current exporter wins; the base value is used only when there is no
                // bien or it has no current exporter, so a value set here stays hidden while the
                // bien provides one.
                return _bienVM?.CurrentPDFInfosExporter ?? base.PDFInfosExporter;
            }
            set
            {
                base.PDFInfosExporter = value;
            }
        }

        public Command MoveItemCommand { get; set; }

        public PlanGdcViewModel(SiteModel chantier, PlanModel plan, ObservableCollectionExtended<PositionnableItemViewModel> positionnableItems, BienViewModel bienVM, IReserveCreateService service) :
            base(chantier, plan, service)
        {
            // Keeps items whose model IdPlan equals this plan's Id; with items on plans 3 and 5
            // and this plan being 3, only plan 3 items appear.
            FilteredPositionnableItems =
                new CollectionViewSource<PositionnableItemViewModel>(positionnableItems, p => plan.Id == p.Model.IdPlan);

            _filteredPositionableItemsCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(FilteredPositionnableItems_CollectionChanged);
            FilteredPositionnableItems.CollectionChanged += _filteredPositionableItemsCollectionChangedHandler.Handler;

            _bienVM = bienVM;

            MoveItemCommand = new Command<MoveItemAction>(MovePositionnableItem);
        }

        /// <summary>
        /// S'occupe de recharger les flèches quand la collection est modifiée
        /// </summary>
        private async void FilteredPositionnableItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => await LoadPendingArrows();

        #region Command methods

        protected void MovePositionnableItem(MoveItemAction action)
        {
        }

        #endregion

        /// <summary>
        /// Leaves the localized and off-plan reserve lists empty instead of loading reserves; this
        /// view's items come from the filtered collection.
        /// </summary>
        protected override Task PreLoadReserves(CancellationToken token)
        {
            _localizedReserves = new List<ReserveItemViewModel>();
            _offplanReserves = new List<ReserveItemViewModel>();
            return Task.FromResult(true);
        }

        protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
        {
            await base.LoadVMAsync(initData, ct);

            // Runs after the base load so arrows are computed against the loaded plan and items.
            await LoadPendingArrows();
        }

        /// <summary>
        /// Uses _bienVM without a null check, unlike the other members that use it.
        /// </summary>
        protected override Task SwitchToElementsAsync() => _bienVM.SwitchToReservesAsync();

        protected override IEnumerable<IPositionnable2D> GetItemsForArrows()
        {
            // Drops null items, items without a model, and items whose reserve is missing or not
            // yet computed; ToList takes a snapshot of the view.
            return FilteredPositionnableItems.View.Where(r => r != null && r.Model != null && r.Reserve?.IsStateComputed == true).Select(r => r.Model).ToList();
        }

        protected override async Task<IPositionnable2D> GetPreviousPositionableFromAsync(IPositionnable2D positionable)
        {
            if (positionable is PositionnableItemModel positionableItem)
            {
                ReserveGdcModel reserve = await LazySerialization.GetAsync<ReserveGdcModel>(positionableItem.IdReserve);

                // A reserve that cannot be loaded means the item has no predecessor.
                if (reserve == null)
                    return null;

                // The predecessor is searched only in this plan's filtered view, so one placed on
                // another plan yields null.
                return FilteredPositionnableItems.View.FirstOrDefault(p => p.Reserve != null && p.Reserve.Id == reserve.PreviousReserveId)?.Model;
            }

            return null;
        }

        public override Task DisplayElementsAsync(CancellationToken token, bool forceReloadReserves = false)
        {
            // Filtered items are initialized only once a PDF source exists; otherwise it completes
            // with false. The token and forceReloadReserves are not used.
            if (PlanSource != null)
            {
                return FilteredPositionnableItems.InitAsync();
            }

            return Task.FromResult(false);
        }

        public async Task UnloadPdfAsync()
        {
            // Detached first, so later changes to the shared collection stop reloading arrows on
            // this unloaded instance.
            FilteredPositionnableItems.CollectionChanged -= _filteredPositionableItemsCollectionChangedHandler.Handler;
            await base.UnloadAsync();
        }

        public override Modules.ApplicationModule GetPlanModule()
        {
            return Modules.ApplicationModule.GDC;
        }
    }
}
