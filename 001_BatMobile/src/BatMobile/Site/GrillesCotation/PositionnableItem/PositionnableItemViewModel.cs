/*
 * Presents one positioned reserve marker to a plan view, pairing the stored position model with
 * the reserve's item view model. CreateNewAsync builds the view model and awaits
 * InitDocumentPositionAsync, so DocumentX and DocumentY already hold the displayed coordinates
 * when the caller gets it. The state, number and color properties are read from ReserveVM on each
 * get and raise no notification of their own; RefreshAsync reloads the reserve and raises them
 * together.
 */
using BatMobile.SDK.Utils;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation.ReserveGdc;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Item;
using BatMobile.Skeleton.Save;
using SolbeRia.XForms.PdfViewer;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.GrillesCotation.PositionnableItem
{
    public class PositionnableItemViewModel : ObservableObject, IDocumentLocatable, IDisposable
    {
        #region Propriétés

        private ReserveGdcItemViewModel _reserveVM;
        private BienModel _bien;

        public PositionnableItemModel Model { get; set; }
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }
        /// <summary>
        /// Reserve, NumberPresentation, State, IsNotLinked, IsToDo and StateColor all read through
        /// ReserveVM, so they need it non-null; Dispose sets it to null.
        /// </summary>
        public ReserveModelBase Reserve => ReserveVM.Model;
        public ReserveGdcItemViewModel ReserveVM
        {
            get => _reserveVM;
            set
            {
                _reserveVM = value;
                OnPropertyChanged(nameof(ReserveVM));
            }
        }

        public string NumberPresentation => ReserveVM.NumberPresentation;

        public double DocumentX { get; private set; }

        public double DocumentY { get; private set; }

        /// <summary>
        /// Rebuilt from the document coordinates on each get, which is why
        /// InitDocumentPositionAsync raises its notification only after setting both coordinates.
        /// </summary>
        public Rectangle PastilleBounds => new Rectangle(DocumentX, DocumentY, -1, -1);

        public int State
        {
            get => Reserve.State;
            // Writes straight to the reserve without raising a notification; RefreshAsync raises
            // it later.
            set
            {
                Reserve.State = value;
            }
        }

        public bool IsNotLinked => ReserveVM.IsNotLinked;

        public bool IsToDo => ReserveVM.IsToDo;

        public string IdPlan => Model?.IdPlan;

        public Color StateColor => Reserve.GetColor();

        /// <summary>
        /// Filled with the state color only while the reserve is to do, and white otherwise.
        /// </summary>
        public Color BackgroundStateColorOpaque => IsToDo ? StateColor : Color.White;

        #endregion

        public Command OpenInFormCommand { get; set; }
        private IReserveAccessService _reserveAccessService;
        private bool _isVisible = true;

        #region Construction

        /// <summary>
        /// Instancie une nouvelle instance de la classe <see cref="PositionnableItemViewModel"/>.
        /// </summary>
        /// <param name="item">Item représenté par le viewModel</param>
        protected PositionnableItemViewModel(PositionnableItemModel item, ReserveGdcItemViewModel reserveVM, BienModel bien, IReserveAccessService accessService)
        {
            Model = item;
            ReserveVM = reserveVM;
            _bien = bien;
            _reserveAccessService = accessService;
            // The command reads the _reserveVM field when it runs, not at construction, and passes
            // the plan of the item given here; the as cast yields null for a service that is not a
            // ReserveAccessServiceBase.
            OpenInFormCommand = new Command(async () => await _reserveVM.OpenReserveFormAsync(_reserveAccessService as ReserveAccessServiceBase, idPlan: item.IdPlan));
        }

        public static async Task<PositionnableItemViewModel> CreateNewAsync(PositionnableItemModel item, ReserveGdcItemViewModel reserveVM, BienModel bien, IReserveAccessService accessService)
        {
            PositionnableItemViewModel posItemVM = new PositionnableItemViewModel(item, reserveVM, bien, accessService);
            await posItemVM.InitDocumentPositionAsync();
            return posItemVM;
        }

        #endregion

        public async Task InitDocumentPositionAsync()
        {
            var position = await Model.GetPositionAsync();
            DocumentX = position.X;
            DocumentY = position.Y;
            OnPropertyChanged(nameof(PastilleBounds));
        }

        public async Task UpdateViewModelPositionAsync()
        {
            // Unlike InitDocumentPositionAsync, this returns without effect when no model is set.
            if (Model != null)
            {
                await InitDocumentPositionAsync();
            }
        }

        public void Dispose()
        {
            ReserveVM = null;
        }

        public async Task RefreshAsync()
        {
            // The reserve is reloaded first, so the notifications below make bindings read the
            // fresh values.
            await _reserveVM.LoadAsync();

            OnPropertyChanged(nameof(State));
            OnPropertyChanged(nameof(StateColor));
            OnPropertyChanged(nameof(BackgroundStateColorOpaque));
            OnPropertyChanged(nameof(IsNotLinked));
            OnPropertyChanged(nameof(IsToDo));
        }
    }
}
