/*
 * View model for one reserve shown in a list or placed on a document, holding display state such
 * as visibility, selection, to-do status, number highlight and position. Setters raise
 * PropertyChanged for their own property and for any colour derived from it, so bound views stay
 * in step. LoadVMAsync runs the base load, then works out IsToDo and IsEditable from the model.
 * Refresh re-raises notifications for the displayed reserve fields and starts a reload. Moved is
 * raised from PositionChangedCommand, and ItemSelectionChanged from SetSelectedForAction.
 */
using BatMobile.Modules;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.MultiLevel;
using BatMobile.Site.Reserve.ReservesList;
using BatMobile.Skeleton.Navigation;
using BatMobile.Utils;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.XForms.PdfViewer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using SolbeRia.XForms;
using SelectionMode = BatMobile.Site.Reserve.ReservesList.SelectionMode;

namespace BatMobile.Site.Reserve.Item
{
	public class ReserveItemViewModel : ReserveViewModelBase, IDocumentLocatable
	{
		#region Fields

		private bool _isVisible = true;
		private bool _canBeSelected = true;
		private bool _reserveLongPressed;
		private bool _isNumberHighlighted = false;
		private bool _selectedForAction;
		private bool _isToDo;
		protected bool _isSelectedToDelete;

		#endregion

		#region events

		/// <summary>
		/// Carries a PointEventArgs with the point given to RaiseMoved; DocumentX and DocumentY
		/// change only through UpdateViewModelPosition.
		/// </summary>
		public event EventHandler Moved;

		public event EventHandler ItemRefreshed;

		/// <summary>
		/// Raised by SetSelectedForAction when notify is true, including every change made through
		/// the SelectedForAction setter.
		/// </summary>
		public event EventHandler ItemSelectionChanged;

		#endregion

		#region Props

		public ObservableCollection<IField> HighlightedFields { get; set; }

		public bool IsNumberHighlighted
		{
			get
			{
				return _isNumberHighlighted;
			}
			set
			{
				_isNumberHighlighted = value;
				OnPropertyChanged(nameof(IsNumberHighlighted));
				// NumberBackgroundColor is derived from this flag, so it is notified too or bound
				// views would keep the old colour.
				OnPropertyChanged(nameof(NumberBackgroundColor));
			}
		}

		/// <summary>
		/// Evaluated once when the type is first used, from the AppColor application resource
		/// brightened by 0.2 luminosity, so that resource must exist by then.
		/// </summary>
		public static readonly Color HighlightColor = ((Color)Xamarin.Forms.Application.Current.Resources["AppColor"]).AddLuminosity(0.2);

		public Color NumberBackgroundColor => IsNumberHighlighted ? HighlightColor : Color.Transparent;

		public bool ReserveLongPressed
		{
			get => _reserveLongPressed;
			set
			{
				_reserveLongPressed = value;
				OnPropertyChanged(nameof(ReserveLongPressed));
			}
		}

		public Color DateLabelColor => this.GetDateLabelColor();

		public Color StateColor => ReserveExtensions.GetColor(Model);

		/// <summary>
		/// To-do reserves use their state colour as background, and all others use white.
		/// </summary>
		public Color BackgroundStateColorOpaque => IsToDo ? StateColor : Color.White;

		public double DocumentX { get; private set; }

		public double DocumentY { get; private set; }

		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				_isVisible = value;
				OnPropertyChanged(nameof(IsVisible));
			}
		}

		public bool CanBeSelected
		{
			get => _canBeSelected;
			set
			{
				_canBeSelected = value;
				OnPropertyChanged(nameof(CanBeSelected));
			}
		}

		public bool SelectedForAction
		{
			get => _selectedForAction;
			set
			{
				// Returning on an equal value stops ItemSelectionChanged from firing when nothing
				// changed, because SetSelectedForAction itself does no such check.
				if (value == _selectedForAction)
					return;

				SetSelectedForAction(value);
			}
		}

		public bool IsToDo
		{
			get => _isToDo;
			set
			{
				_isToDo = value;
				OnPropertyChanged(nameof(IsToDo));
				OnPropertyChanged(nameof(BackgroundStateColorOpaque));
			}
		}

		public Xamarin.Forms.Command OpenInFormCommand { get; set; }

		public Xamarin.Forms.Command<Point> PositionChangedCommand { get; set; }

		/// <summary>
		/// Built anew on each read from DocumentX and DocumentY, and UpdateViewModelPosition raises
		/// its change so bindings read it again.
		/// </summary>
		public Rectangle PastilleBounds => new Rectangle(DocumentX, DocumentY, -1d, -1d);

		#endregion

		#region Constructors

		public ReserveItemViewModel(ReserveModelBase model, ModuleContext moduleContext) : base(model, moduleContext)
		{
			PositionChangedCommand = new Xamarin.Forms.Command<Point>(point => RaiseMoved(point));
			HighlightedFields = new ObservableCollection<IField>();
		}

		#endregion

		#region Methods

		protected override async Task LoadVMAsync(INavigationParameter initData, CancellationToken ct = default)
		{
			await base.LoadVMAsync(initData, ct);

			IsToDo = await Model.IsReserveToDoAsync();
			// A pin is dragged, and moved on or off the plan from its sheet, only where the user may edit the reserve.
			IsEditable = await Model.CanEditReserveAsync(await Model.GetRootAsync(), Model.GetModule(), _moduleContext);
			// Raised explicitly after the assignment so bindings pick up the computed edit right.
			OnPropertyChanged(nameof(IsEditable));
		}

		/// <summary>
		/// With notify false, the value and its binding update but ItemSelectionChanged listeners
		/// are not told.
		/// </summary>
		public void SetSelectedForAction(bool val, bool notify = true)
		{
			_selectedForAction = val;
			OnPropertyChanged(nameof(SelectedForAction));

			if (notify)
				ItemSelectionChanged?.Invoke(this, null);
		}

		public virtual async Task OpenInFormAsync(IReserveAccessService accessService, IEnumerable<ReserveItemViewModel> reserves = null)
		{
			// The service is cast with as, so a service that does not derive from
			// ReserveAccessServiceBase reaches OpenReserveFormAsync as null.
			await this.OpenReserveFormAsync(accessService as ReserveAccessServiceBase, reserves, null);
		}

        /// <summary>
		/// Permet la compatibilité avec les cells. (afin de fetch les attributs concernant tout le temps)
		/// </summary>
		/// <returns></returns>
        public Task LoadAsync()
		{
			return LoadVMAsync(null);
		}

		public void UpdateViewModelPosition(Point position)
		{
			DocumentX = position.X;
			DocumentY = position.Y;

			OnPropertyChanged(nameof(PastilleBounds));
		}

		public void RaiseMoved(Point p)
		{
			Moved?.Invoke(this, new PointEventArgs(p));
		}

		public async Task ComputeCanBeSelectedAsync(SelectionMode mode)
		{
			var site = await Model.GetRootAsync().NoSync();

			var module = Model.GetModule();

			// Relance mode checks the profile's right to modify the reserve, and Edition checks
			// the right to edit it; any other mode leaves CanBeSelected as it was, true by
			// default.
			if (mode == SelectionMode.Relance)
				CanBeSelected = await Model.CanProfilModifyReserveAsync(site, module, _moduleContext);
			else if (mode == SelectionMode.Edition)
				CanBeSelected = await Model.CanEditReserveAsync(site, module, _moduleContext);
		}

		/// <summary>
		/// Raises ItemRefreshed first, then the property notifications, then starts LoadAsync
		/// without awaiting it, so IsToDo and IsEditable may update after Refresh returns.
		/// </summary>
		public virtual void Refresh()
		{
			ItemRefreshed?.Invoke(this, null);
			OnPropertyChanged(nameof(State));
			OnPropertyChanged(nameof(StateColor));
			OnPropertyChanged(nameof(BackgroundStateColorOpaque));
			OnPropertyChanged(nameof(NumberPresentation));
			OnPropertyChanged(nameof(Intitule));
			OnPropertyChanged(nameof(LotEntreprise));
			OnPropertyChanged(nameof(ParentName));
			OnPropertyChanged(nameof(Localisation));
			OnPropertyChanged(nameof(DateButoirValue));
			OnPropertyChanged(nameof(DateLabelColor));
			OnPropertyChanged(nameof(Etape));

			// re-load to refresh data.
			LoadAsync();
		}
		#endregion
	}
}
