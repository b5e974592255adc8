/*
 * Wraps one site control point of a rating grid for display and editing. It exposes the point's
 * conformity and colour, and narrows a shared reserve collection to the reserves tied to the same
 * piece and control point. It also drives a text panel and a reserves panel. LoadAsync must run
 * after construction: it builds the comments view model, resolves the display name, reads the edit
 * permission that enables conformity changes, and initialises the filtered reserves. Conformity
 * edits go through SetConformite, which raises StateChanged only on a real change. Adding and
 * linking reserves are handed to commands supplied by the owner, and Unload detaches the
 * collection handler.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.ObjectModel;
using DLToolkit.Forms.Controls;
using System.Runtime.CompilerServices;
using BatMobile.Modules;
using BatMobile.Referentiel.GrillesCotation.PointsControle;
using BatMobile.Services;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Item;
using BatMobile.SkeletonImpl;
using BatMobile.SkeletonImpl.Users;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.GrillesCotation.PointsControle
{
    /// <summary>
    /// Carries the view model together with its conformity before and after a change; either value
    /// may be null, meaning no conformity is set.
    /// </summary>
    public class StateChangedEventArgs : EventArgs
    {
        public PointControleChantierViewModel PointControleVM { get; set; }
        public ConformeValue? PreviousState;
        public ConformeValue? NewState;
        
        public StateChangedEventArgs(PointControleChantierViewModel pvm, ConformeValue? previousState, ConformeValue? newState) : base()
        {
            this.PointControleVM = pvm;
            this.PreviousState = previousState;
            this.NewState = newState;
        }
    }

    public static class PointControleChantierExtensions
    {
        /// <summary>
        /// Combines two conformities by priority NonConforme, then SansObjet, then Conforme, then
        /// null. For example, (Conforme, SansObjet) gives SansObjet, (null, Conforme) gives
        /// Conforme, and (null, null) gives null.
        /// </summary>
        public static ConformeValue? GetMainConformity(this ConformeValue? conformity1, ConformeValue? conformity2)
        {
            if (conformity1 == ConformeValue.NonConforme || conformity2 == ConformeValue.NonConforme)
                return ConformeValue.NonConforme;
            if (conformity1 == ConformeValue.SansObjet || conformity2 == ConformeValue.SansObjet)
                return ConformeValue.SansObjet;
            if (conformity1 == ConformeValue.Conforme || conformity2 == ConformeValue.Conforme)
                return ConformeValue.Conforme;
            return null;
        }
    }
    
    public class PointControleChantierViewModel : ObservableObject
    {
        /// <summary>
        /// Kept in a field so Unload can remove exactly the delegate that the constructor
        /// subscribed.
        /// </summary>
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _reservesCollectionChangedHandler;
        protected SiteModel _chantier;
        protected BatMobile.Modules.ModuleContext _moduleContext;
        protected GrilleCotationChantierModel _grilleChantier;
        protected Command<PointControleChantierViewModel> _addReserveCommand;
        protected Command<LinkItemAction> _linkReserveCommand;
        
        #region Champs

        public event EventHandler<StateChangedEventArgs> StateChanged;
        
        public PointControleChantier PointControleChantier { get; protected set; }
        public CommentsPointControleChantierViewModel CommentsVM { get; set; }
        private string _nom;

        public string Nom
        {
            get { return _nom; }
            set { _nom = value;
                OnPropertyChanged(nameof(Nom)); }
        }

        public string Id
        {
            get
            {
                return this.PointControleChantier?.Id;
            }
        }

        public ConformeValue? ConformeVal
        {
            get
            {
                return PointControleChantier?.Conforme;
            }
        }

        public Color ColorState
        {
            // Recomputed from the model on each read; SetConformite raises the notification that
            // makes bindings read it again.
            get { return PointControleChantier.Conforme.ToColor(); }
        }
        
        public string NomPiece { get; protected set; }

        public string NomSousPiece { get; protected set; }

        private bool _isNotReadOnly = false;
        public bool IsNotReadOnly
        {
            get { return _isNotReadOnly; }
            set
            {
                _isNotReadOnly = value;
                OnPropertyChanged(nameof(IsNotReadOnly));
                ((Command)ChangeConformeValCommand)?.ChangeCanExecute();
            }
        }
        
        /// <summary>
        /// One-shot flag consumed by the next Reserves collection change: the reserves panel then
        /// opens only if reserves exist, and the flag is reset to false either way.
        /// </summary>
        public bool NeedToBeOpened { get; set; }

        /// <summary>
        /// Gere la liste des reserves liees au point de controle
        /// </summary>
        public CollectionViewSource<ReserveGdcItemViewModel> Reserves { get; set; }

        /// <summary>
        /// Gere la liste des reserves à presenter en fonction du point de controle
        /// </summary>
        public ObservableCollectionExtended<ReserveGdcItemViewModel> DisplayedReserves { get; set; }

        private bool _IsTextPanelOpened = false;

        public bool IsTextPanelOpened
        {
            // Also reports true while the reserves panel is open, which is why the
            // IsReservesPanelOpened setter notifies this property too.
            get { return _IsTextPanelOpened || _isReservesPanelOpened; }
            set
            {
                _IsTextPanelOpened = value;
                OnPropertyChanged(nameof(IsTextPanelOpened));
            }
        }

        private bool _isReservesPanelOpened = false;

        public bool IsReservesPanelOpened
        {
            get { return _isReservesPanelOpened; }
            set { 
                _isReservesPanelOpened = value;
                OnPropertyChanged(nameof(IsReservesPanelOpened));
                OnPropertyChanged(nameof(IsTextPanelOpened));
            }
        }
        
        public bool HasReserves
        {
            // False when Reserves or its view is null, as well as when the filtered view is empty.
            get => Reserves?.View?.Any() == true;
        }

        public string ReservesCount
        {
            // Counts 0 when Reserves is null and passes 99 as the cap to the shared formatter.
            get => Tools.GetCountToStringWithMaxValue(this.Reserves?.Count ?? 0, 99);
        }
        
        public Command AddReserveCommand { get; set; }
        public Command LinkItemCommand { get; set; }
        public Command UnfoldCommand { get; set; }

        public Command<ConformeValue> ChangeConformeValCommand { get; set; }
        #endregion

        #region Constructeur

        public PointControleChantierViewModel(SiteModel chantier, PointControleChantier pointControleChantier, 
            string nomPiece, 
            string nomSousPiece,
            ModuleContext moduleContext,
            GrilleCotationChantierModel grilleChantier,
            ObservableCollection<ReserveGdcItemViewModel> reserves,
            Command<PointControleChantierViewModel> addReserveCommand,
            Command<LinkItemAction> linkReserveCommand)
        {
            _chantier = chantier;
            _moduleContext = moduleContext;
            _grilleChantier = grilleChantier;
            _addReserveCommand = addReserveCommand;
            _linkReserveCommand = linkReserveCommand;

            this.PointControleChantier = pointControleChantier;
            this.NomPiece = nomPiece;
            this.NomSousPiece = nomSousPiece;

            // A reserve is shown only when both its piece id and its control point id match this
            // point. The static string.Equals treats two nulls as equal. The lambda reads
            // PointControleChantier each time it runs, so it uses the current model.
            this.Reserves = new CollectionViewSource<ReserveGdcItemViewModel>(reserves, (r) => string.Equals(r.ModelGDC.PieceChantierId, this.PointControleChantier.PieceChantierId) &&
                                                                                               string.Equals(this.PointControleChantier.PointControleId, r.ModelGDC.PointControleId));
            _reservesCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(Reserves_CollectionChanged);
            this.Reserves.CollectionChanged += this._reservesCollectionChangedHandler.Handler;

            this.AddReserveCommand = new Command(AddReserve);
            this.LinkItemCommand = new Command<object>(LinkItem, CanLinkItem);
            UnfoldCommand = new Command(Unfold);
            // Disabled until LoadAsync has granted edit permission, because IsNotReadOnly starts
            // false.
            ChangeConformeValCommand = new Command<ConformeValue>(ChangeConformeVal, v => IsNotReadOnly);
        }

        private void ChangeConformeVal(ConformeValue value)
        {
            // Choosing the value already set clears it. With Conforme set, choosing Conforme gives
            // null, and choosing NonConforme gives NonConforme.
            ConformeValue? val = value == PointControleChantier.Conforme ? default(ConformeValue?) : value;
            SetConformite(val);
        }

        #endregion

        void Reserves_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Refreshes first so HasReserves is current before deciding whether a pending open
            // request can be honoured.
            RefreshOpeningCapability();
            if (NeedToBeOpened)
            {
                IsReservesPanelOpened = HasReserves;
            }

            NeedToBeOpened = false;
        }

        private void RefreshOpeningCapability()
        {
            OnPropertyChanged(nameof(HasReserves));
            OnPropertyChanged(nameof(ReservesCount));
            UnfoldCommand?.ChangeCanExecute();
            // Closes the reserves panel once the filtered list is empty, so it never stays open
            // with nothing in it.
            if (!HasReserves)
            {
                IsReservesPanelOpened = false;
            }
        }

        protected void AddReserve()
        {
            Tools.ExecuteIfCan(this._addReserveCommand, this);
        }

        protected void LinkItem(object reserveVM)
        {
            // Both type checks run independently; any other argument is silently ignored.
            if (reserveVM is PositionnableItemViewModel pvm)
            {
                LinkItemAction action = new LinkItemAction(this, pvm);
                Tools.ExecuteIfCan(this._linkReserveCommand, action);
            }
            
            if (reserveVM is ReserveGdcItemViewModel rvm)
            {
                LinkItemAction action = new LinkItemAction(this, rvm);
                Tools.ExecuteIfCan(this._linkReserveCommand, action);
            }
        }

        protected bool CanLinkItem(object reserveVM)
        {
            if (reserveVM is PositionnableItemViewModel pvm)
            {
                LinkItemAction action = new LinkItemAction(this, pvm);
                return this._linkReserveCommand.CanExecute(action);
            }
            
            // Any argument matching neither type cannot be linked.
            if (reserveVM is ReserveItemViewModel rvm)
            {
                LinkItemAction action = new LinkItemAction(this, rvm);
                return this._linkReserveCommand.CanExecute(action);
            }
            
            return false;
        }

        protected virtual void OnStateChanged(StateChangedEventArgs e) {
            // Fires only with subscribers and a real change. Setting null over null, or Conforme
            // over Conforme, raises nothing.
            if (StateChanged != null && e.NewState != e.PreviousState)
            {
                StateChanged(this, e);
            }
        }

        public void Unload()
        {
            // Must be called when the view model is discarded, so the shared collection stops
            // notifying it.
            this.Reserves.CollectionChanged -= this._reservesCollectionChangedHandler.Handler;
        }

        public void RefreshList()
        {
            // Re-applies the filter, then re-publishes the count, the presence flag and the Unfold
            // command state.
            this.Reserves?.Refresh();
            RefreshOpeningCapability();
        }

        public void Unfold(object param)
        {
            // Clears the text flag without notifying. The reserves setter that follows raises
            // IsTextPanelOpened, so bindings still see the new combined value.
            _IsTextPanelOpened = false;
            this.IsReservesPanelOpened = !this.IsReservesPanelOpened;
        }

        #region Chargement

        /// <summary>
        /// Load les propriétés de la classe
        /// </summary>
        public async Task LoadAsync()
        {

            // Comments are created or fetched and loaded before anything else is read from the
            // point.
            this.CommentsVM = new CommentsPointControleChantierViewModel(await PointControleChantier.GetOrCreateCommentsAsync(), _chantier, this._moduleContext);

            await this.CommentsVM.LoadAsync();

           var pointControleRef = await PointControleChantier.GetPointControleAsync();
           // The name falls back to empty when no reference control point is found.
           this.Nom = pointControleRef != null ? pointControleRef.Nom : string.Empty;

            // Setting this also refreshes ChangeConformeValCommand, so conformity buttons become
            // usable only at this step.
            this.IsNotReadOnly = await PermissionsController.CanModifyReserveAsync(_chantier, ApplicationModule.GDC, this._moduleContext);
            
            // The filtered reserves are initialised last, after permissions are known.
            await Reserves.InitAsync();
        }

        #endregion

        #region Methodes
        
        /// <summary>
        /// Délie cet item de son point de contrôle
        /// </summary>
        public bool UnlinkItem(string reserveId)
        {
            bool unlinked = false;
            // Enumerates a copy of the filtered view, so detaching a reserve does not alter the
            // sequence being walked. Only the first reserve whose model id matches is detached,
            // and false is returned when none matches.
            foreach (ReserveGdcItemViewModel rvm in this.Reserves.View.ToList())
            {
                if (String.Equals(rvm.Model.Id, reserveId))
                {
                    rvm.ModelGDC.DetatchFromPointControle();
                    unlinked = true;
                    break;
                }
            }

            return unlinked;
        }

        public void SetConformite(ConformeValue? value)
        {
            // Captured before the assignment so the event can report both the old and the new
            // conformity.
            var beforeState = PointControleChantier.Conforme;
            PointControleChantier.Conforme = value;
            OnPropertyChanged(nameof(ColorState));
            OnPropertyChanged(nameof(ConformeVal));
            OnStateChanged(new StateChangedEventArgs(this, beforeState, PointControleChantier.Conforme));
        }
        #endregion
    }
}
