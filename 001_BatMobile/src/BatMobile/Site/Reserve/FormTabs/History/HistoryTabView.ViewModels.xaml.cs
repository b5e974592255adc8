/*
 * Builds the history tab of a reserve. The view model merges the reserve's state history, module
 * history, relance history and approval history into one list sorted by date, and a template
 * selector picks a display template for each element type. LoadVMAsync fills the list; it disables
 * the tab instead when the reserve's root has no synchro version. Removing a relance element
 * changes both the displayed list and the reserve's RelanceHistory, then raises RelanceRemoved.
 * RelanceAdded is an event handler that reloads the whole list.
 */
using BatMobile.Skeleton;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.History;
using BatMobile.Site.Reserve.ReserveModules;
using BatMobile.Wording;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Skeleton.Synchronization;

namespace BatMobile.Site.Reserve.FormTabs.History
{
	public partial class HistoryTabView : ContentView
	{
	}

	public class HistoryTabViewModel : ObservableObject, ITabViewModel
	{
		/// <summary>
		/// Raised only after the user confirms a removal and both collections have been updated.
		/// </summary>
		public event EventHandler RelanceRemoved;

		#region Private Fields

		private readonly ReserveModelBase _previousReserve;
		/// <summary>
		/// Handed only to the element built from the last state history entry, so at most one
		/// element can offer a link.
		/// </summary>
		private readonly Func<ReserveModelBase, Task> _openReserveAction;
		private readonly Func<bool> _canEdit;

		/// <summary>
		/// Refreshed on each load and used to resolve each state entry's PreviousReserveId to a
		/// reserve.
		/// </summary>
		private IEnumerable<ReserveModelBase> _neighboringReserves;

		private bool _isTabEnabled;
		private ObservableCollectionExtended<HistoryElementViewModel> _historyElements;
		private bool _isHistoEmpty;

		#endregion Private Fields

		#region Protected Fields

		protected ReserveModelBase _reserve;

		#endregion Protected Fields

		#region Public Properties

		public bool IsTabEnabled
		{
			get { return _isTabEnabled; }
			set
			{
				_isTabEnabled = value;
				OnPropertyChanged("IsTabEnabled");
			}
		}

		public bool IsHistoryEmpty {
			get { return _isHistoEmpty; }
			set { _isHistoEmpty = value; OnPropertyChanged("IsHistoryEmpty"); }
		}

		public bool IsLoaded { get; set; }

		public ObservableCollectionExtended<HistoryElementViewModel> HistoryElements {
			get { return _historyElements; }
			set {
				_historyElements = value;
				OnPropertyChanged("HistoryElements");
			}
		}

		#endregion Public Properties

		#region Constructor

		public HistoryTabViewModel(ReserveModelBase reserve, Func<ReserveModelBase, Task> openReserveAction, Func<bool> canEdit)
		{
			_reserve = reserve;
			// The null-conditional means a null reserve gives a null previous reserve here instead
			// of throwing.
			_previousReserve = _reserve?.PreviousReserve;
			_openReserveAction = openReserveAction;
			_canEdit = canEdit;

			HistoryElements = new ObservableCollectionExtended<HistoryElementViewModel>();

			IsTabEnabled = true;
			IsHistoryEmpty = false;
		}

		#endregion Constructor

		#region Public Methods
		/// <summary>
		/// Re-queries canEdit for every relance RemoveCommand; CanRemove on each element keeps the
		/// value computed when it was built.
		/// </summary>
		public void ChangeCanExecuteCommands()
		{
			foreach (var histo in HistoryElements.OfType<RelanceHistoryElementViewModel>())
			{
				histo.RemoveCommand?.ChangeCanExecute();
			}
		}
		public async Task RemoveRelanceHistoryElementAsync(RelanceHistoryElementViewModel relanceVM)
		{
			var confirmed = await BatMobile.Skeleton.ApplicationServices.Messager.MessageAsync(Wording.Skeleton.confirm, Wording.Business.confirmElementDelete,
				Wording.Skeleton.yes, Wording.Skeleton.no);
			if (confirmed)
			{
				HistoryElements.Remove(relanceVM);
				// The matching entry is found by its Key equal to the element's Date, and the
				// first such entry is removed.
				_reserve.RelanceHistory.Remove(_reserve.RelanceHistory.FirstOrDefault(kv => kv.Key == relanceVM.Date));
				RelanceRemoved?.Invoke(this, EventArgs.Empty);
			}
		}
		/// <summary>
		/// async void to fit the event handler signature, so the raiser regains control before the
		/// reload finishes.
		/// </summary>
		public async void RelanceAdded(object sender, EventArgs e)
		{
			await LoadVMAsync();
		}
		public void LoadAvatars()
		{
			// Starts loading photos only for elements that have an avatar not yet loaded, and does
			// not wait for them.
			foreach (var elem in HistoryElements.Where(elem => elem.HasAvatar && !elem.IsAvatarLoaded))
			{
				elem.LoadPhotoAsync();
			}
		}

		public async Task LoadVMAsync()
		{
			var siteStatesHelper = await SerializedSiteStates.GetInstanceAsync();
			// With no synchro version for the root, the tab is disabled and the existing list is
			// left as it is.
			if (siteStatesHelper.GetLastSynchroVersion(_reserve.IdRoot) == null)
			{
				IsTabEnabled = false;
				return;
			}
			var historyElements = new List<HistoryElementViewModel>();

			var parent = await _reserve.GetParentProjectAsync();
			// Reserves of the same module in the parent project; with no parent the list is empty,
			// so every lookup below yields null.
			_neighboringReserves = parent != null ? await parent.GetReservesByModuleAsync(_reserve.ReserveModuleId) : new List<ReserveModelBase>();

			var orderedStateHistory = _reserve.OrderedStateHistory;
			var firstStateHistory = orderedStateHistory.FirstOrDefault();
			if (firstStateHistory != null)
			{
				// True only when the history has a single entry: with [A] the first element gets
				// the open action, with [A, B, C] only C does.
				bool isLast = firstStateHistory == orderedStateHistory.Last();
				historyElements.Add(new FirstHistoryElementViewModel(firstStateHistory, _reserve.ModuleHistory.FirstOrDefault(), await _reserve.GetRootAsync(), _previousReserve, isLast ? _openReserveAction : null));
			}

			var secondStateHistory = orderedStateHistory.Skip(1).FirstOrDefault();
			// The second entry is added only when its state differs from the first; entries from
			// the third onward are added whatever their state.
			if (secondStateHistory != null && firstStateHistory.State != secondStateHistory.State)
			{
				bool isLast = secondStateHistory == orderedStateHistory.Last();
				var histoPreviousReserve = _neighboringReserves.FirstOrDefault(r => r.Id == secondStateHistory.PreviousReserveId);
				historyElements.Add(new StateHistoryElementViewModel(secondStateHistory, histoPreviousReserve, isLast ? _openReserveAction : null));
			}

			foreach (var stateHistory in orderedStateHistory.Skip(2))
			{
				bool isLast = stateHistory == orderedStateHistory.Last();
				var histoPreviousReserve = _neighboringReserves.FirstOrDefault(r => r.Id == stateHistory.PreviousReserveId);
				historyElements.Add(new StateHistoryElementViewModel(stateHistory, histoPreviousReserve, isLast ? _openReserveAction : null));
			}

			// NB : toutes les reserves ont au moins une entrée dans ModuleHistory
			if (firstStateHistory != null)
			{
				var root = await _reserve.GetRootAsync();
				// Skip(1) drops the entry already passed to the first element. SkipWhile stops at
				// the first entry later than the first state date, e.g. dates [d0, d1, d2] with
				// first state at d1 keep only d2.
				var moduleChanges = _reserve.ModuleHistory
					.Skip(1) // Première reserve
					.SkipWhile(h => h.Date <= firstStateHistory.Date) // Suppression des changements remontés aux reserves enfants
					.Select(h => new ModuleHistoryElementViewModel(h, root)).ToList();
				historyElements.AddRange(moduleChanges);
			}

			// The index marks the first relance, whose title omits the extra word that later ones
			// get.
			var relances = _reserve.RelanceHistory
				.Select((h, i) => new RelanceHistoryElementViewModel(new HistoryElement(h.Value, h.Key),
					RemoveRelanceHistoryElementAsync, _canEdit, i == 0)).ToList();
			historyElements.AddRange(relances);

			var approvals = _reserve.ApprovalHistory
				.Select((item) => new ApprovalHistoryElementViewModel(item)).ToList();
			historyElements.AddRange(approvals);

			// Counted before sorting; an empty result still clears the list below.
			IsHistoryEmpty = historyElements.Count == 0;

			// OrderBy is stable, so elements with equal dates keep insertion order: first, state,
			// module, relance, then approval.
			var orderedElems = historyElements.OrderBy(h => h.Date);

			// Clearing and refilling keeps the same collection instance that the view is bound to.
			HistoryElements.Clear();
			foreach (var elem in orderedElems)
			{
				HistoryElements.Add(elem);
				// Each element loads its own data in the background; its bound properties update
				// when that finishes.
				elem.LoadVMAsync(); // Pas de await pour aller plus vite
			}

		}
		#endregion Public Methods
	}

	public class HistoryTemplateSelector : DataTemplateSelector
	{
		public DataTemplate StateTemplate { get; set; }
		public DataTemplate ModuleTemplate { get; set; }
		public DataTemplate RelanceTemplate { get; set; }
		public DataTemplate ApprovalTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			// Items of any other type get a null template.
			if (item is StateHistoryElementViewModel) {
				return StateTemplate;
			} else if (item is ModuleHistoryElementViewModel) {
				return ModuleTemplate;
			} else if (item is RelanceHistoryElementViewModel) {
				return RelanceTemplate;
			} else if (item is ApprovalHistoryElementViewModel) {
				return ApprovalTemplate;
			}
			return null;
		}
	}

	public class ModuleHistoryElementViewModel : HistoryElementViewModel
	{
		protected SiteModel _chantier;
		protected ModuleHistoryElement _moduleHistoryElement;
		private string _moduleName;

		public string ModuleName {
			get { return _moduleName; }
			set { _moduleName = value; OnPropertyChanged("ModuleName"); }
		}

		public ModuleHistoryElementViewModel(ModuleHistoryElement historyElement, SiteModel chantier) : base(historyElement)
		{
			_chantier = chantier;
			_moduleHistoryElement = historyElement;

			// Placeholder shown until LoadVMAsync resolves the real name.
			ModuleName = "...";
		}

		public override async Task LoadVMAsync()
		{
			await base.LoadVMAsync();

			var defaultModules = new List<ReserveModule>() { ReserveModules.ReserveModules.GdcModule, ReserveModules.ReserveModules.ObvobexModule, ReserveModules.ReserveModules.OprModule };
			var modules = await Database.Accessors.ReservesAccessor.GetReserveModulesByChantierAsync(_chantier.Id);
			// Searches the site's modules together with the three default modules, comparing Id
			// with ordinal string equality; no match shows the deleted module wording.
			var newModule = modules.Union(defaultModules).FirstOrDefault(m => string.Equals(m.Id, _moduleHistoryElement.NewModuleId));
			// The name is wrapped in double quotes for display.
			ModuleName = "\"" + (newModule?.GetName() ?? Wording.Business.deletedModule) + "\"";
		}

	}

	public class RelanceHistoryElementViewModel : HistoryElementViewModel
	{
		protected bool _first;

		public override string Intitule {
			// The first relance inserts an empty string; later ones insert a space followed by the
			// newF wording.
			get { return string.Format(Wording.Skeleton.sendRelanceHistory, _first ? string.Empty : " " + Wording.Skeleton.newF); }
		}

		public bool CanRemove { get; set; }
		public MutexAsyncCommand RemoveCommand { get; set; }

		public RelanceHistoryElementViewModel(HistoryElement historyElement, Func<RelanceHistoryElementViewModel, Task> removeAction, Func<bool> canEdit, bool first = true) : base(historyElement)
		{
			_first = first;
			// The command passes this element to the remove action and uses canEdit as its
			// can-execute check.
			RemoveCommand = new MutexAsyncCommand(async () => { await removeAction.Invoke(this); }, canEdit);
			CanRemove = canEdit.Invoke();
		}

	}

	public class StateHistoryElementViewModel : HistoryElementViewModel
	{
		protected StateHistoryElement _stateHistoryElement;
		protected ReserveModelBase _previousReserve;
		private readonly Func<ReserveModelBase, Task> _openReserveAction;

		public virtual int State => _stateHistoryElement.State;
		public virtual string StateName
		{
			get {
				if (IsPending)
				{
					// A pending state appends the number of the previous reserve to the state
					// name.
					return $"{_stateHistoryElement.State.StateToString()} {Wording.Skeleton.number}{_previousReserve.Number}";
				}
				else
				{
					return _stateHistoryElement.State.StateToString();
				}
			}
		}
		public override string Intitule => " " + Wording.Skeleton.stateChangedHistory + Wording.Skeleton.colon;
		public virtual bool IsPending {
			// Pending needs state -1 and a previous reserve whose ToDelete is false; a null
			// previous reserve gives false because null == false is false.
			get { return _stateHistoryElement.State == -1 && (_previousReserve?.ToDelete == false); }
		}
		/// <summary>
		/// Only the element that received an open action, the last state entry, can show a link.
		/// </summary>
		public virtual bool HasLink { get { return IsPending && _openReserveAction != null; } }

		/// <summary>
		/// Underlines the text only when a link is shown.
		/// </summary>
		public TextDecorations LinkDecorations { get { return HasLink ? TextDecorations.Underline : TextDecorations.None; } }

		public System.Windows.Input.ICommand LinkCommand { get; protected set; }
			
		public StateHistoryElementViewModel(StateHistoryElement historyElement, ReserveModelBase previousReserve, Func<ReserveModelBase, Task> openReserveAction) : base(historyElement)
		{
			_stateHistoryElement = historyElement;
			_previousReserve = previousReserve;
			_openReserveAction = openReserveAction;
			// Created for every element; HasLink decides whether the view presents it as a link.
			LinkCommand = new MutexAsyncCommand(async () => { await _openReserveAction.Invoke(_previousReserve); });
		}

	}
}
