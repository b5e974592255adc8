/*
 * Builds the presence view for one named group of assignations in a meeting minute. The
 * constructor moves the first assignation flagged as an entreprise into its own view model and
 * keeps the others as contacts. LoadVMAsync must then be called to create, load and subscribe each
 * contact view model. When contact is allowed, it also fetches the entreprise record that enables
 * the call and mail commands. A presence change from any child is recorded once in
 * ChangedPresences and re-raised as PresenceChanged, and Unload detaches the shared handler from
 * the same children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.Site.CompteRendu.Assignation;
using BatMobile.Site.Models;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Essentials;
using static BatMobile.Skeleton.Save.LazySerialization;

namespace BatMobile.Site.CompteRendu.Views.Reunion.Presences.Group
{
	public class PresenceGroupViewModel : SolbeRia.XForms.SDK.Utils.ObservableObject
	{
		/// <summary>
		/// One handler instance is shared by every child subscription, so Unload removes exactly
		/// the delegate that LoadVMAsync attached.
		/// </summary>
		protected WeakEventHandler<EventArgs> _onAssignationChangedHandler;
		private List<AssignationMetadata> _assignations;
		private AssignationMetadata _entrepriseAssignation;
		private string _name;
		private EntrepriseModel _entreprise;
		private bool _isExpanded = true;
		public ObservableCollectionExtended<AssignationPresenceViewModel> Contacts { get; private set; }
		private bool _allowContactsPenalties;

		/// <summary>
		/// Stays false until LoadVMAsync has loaded _entreprise, so the call command is disabled
		/// before loading even when contact is allowed.
		/// </summary>
		public bool CanCall => _canContact && !string.IsNullOrEmpty(_entreprise?.Telephone);
		public bool CanSendMail => _canContact && !string.IsNullOrEmpty(_entreprise?.Email);
		public MutexAsyncCommand CallContactCommand { get; private set; }
		public MutexAsyncCommand EmailContactCommand { get; private set; }

		public string Name
		{
			get => _name;
			set
			{
				_name = value;
				OnPropertyChanged("Name");
			}
		}

		public bool IsExpanded
		{
			get => _isExpanded;
			set
			{
				_isExpanded = value;
				OnPropertyChanged("IsExpanded");
			}
		}

		public AssignationPresenceViewModel EntrepriseAssignationVM { get; set; }

		public event EventHandler PresenceChanged;
		public bool CanProfileEdit { get => _canProfileEdit; set { _canProfileEdit = value; OnPropertyChanged("CanProfileEdit"); } }
		/// <summary>
		/// Counts only the non-entreprise assignations, because the constructor removes the
		/// entreprise one first.
		/// </summary>
		public bool IsEmpty => _assignations.Count == 0;

		public PresenceGroupViewModel(string groupName, List<AssignationMetadata> assignations, SiteMinuteViewModel minuteVM, bool canContact, bool allowGroupPenalty, bool allowContactsPenalties)
		{
			Contacts = new ObservableCollectionExtended<AssignationPresenceViewModel>();
			Name = groupName;
			CanProfileEdit = minuteVM.CanProfileEdit;
			_minuteVM = minuteVM;
			_onAssignationChangedHandler = new WeakEventHandler<EventArgs>(OnContactPresenceChanged);

			_allowContactsPenalties = allowContactsPenalties;
			_entrepriseAssignation = assignations.FirstOrDefault(metadata => metadata.IsEntrepriseMetadata());
			if (_entrepriseAssignation != null)
			{
				// Except has set semantics, so duplicate entries among the remaining assignations
				// collapse to one. IsEmpty is read on the next line after this assignment, so the
				// entreprise view model learns whether the group has no other contacts.
				_assignations = assignations.Except(new List<AssignationMetadata>() { _entrepriseAssignation }).ToList();
				EntrepriseAssignationVM = new AssignationPresenceViewModel(_entrepriseAssignation, true, _minuteVM, allowGroupPenalty, IsEmpty);
			} else {
				_assignations = assignations;
			}
			_canContact = canContact;
			CallContactCommand = new MutexAsyncCommand(() => ContactService.PhoneCall(_entreprise?.Telephone), () => CanCall);
			EmailContactCommand = new MutexAsyncCommand(() => ContactService.SendMail(_entreprise?.Email), () => CanSendMail);
		}

		private void OnContactPresenceChanged(object sender, EventArgs e)
		{
			if (sender is AssignationPresenceViewModel assignationPresenceViewModel)
			{
				// Each assignation is stored once, however many times its presence changes.
				if (!ChangedPresences.Contains(assignationPresenceViewModel.Assignation))
				{
					ChangedPresences.Add(assignationPresenceViewModel.Assignation);
				}
				PresenceChanged?.Invoke(this, null);
			}
		}

		public async Task LoadVMAsync()
		{
			List<AssignationPresenceViewModel> vms = new List<AssignationPresenceViewModel>();
			for (int i = 0; i < _assignations.Count; i++)
			{
				AssignationPresenceViewModel vm =
					new AssignationPresenceViewModel(_assignations[i], i == _assignations.Count - 1, _minuteVM, _allowContactsPenalties, true);
				await vm.LoadVMAsync();
				vm.PresenceChanged += _onAssignationChangedHandler.Handler;
				vms.Add(vm);
			}
			// The contacts are added in one batch, and only after every child has finished
			// loading.
			Contacts.AddRange(vms);

			if (EntrepriseAssignationVM != null)
			{
				await EntrepriseAssignationVM.LoadVMAsync();
				EntrepriseAssignationVM.PresenceChanged += _onAssignationChangedHandler.Handler;
				if (_canContact)
				{
					// The record is fetched only when both an entreprise assignation and contact
					// permission exist. The notifications and ChangeCanExecute calls that follow
					// make bindings and commands re-read CanCall and CanSendMail.
					_entreprise = await GetAsync<EntrepriseModel>(_entrepriseAssignation.EntrepriseId);
					OnPropertyChanged("CanCall");
					OnPropertyChanged("CanSendMail");
					CallContactCommand.ChangeCanExecute();
					EmailContactCommand.ChangeCanExecute();
				}
			}
		}

		/// <summary>
		/// Leaves Contacts and ChangedPresences unchanged and only removes subscriptions.
		/// </summary>
		public void Unload()
		{
			foreach (AssignationPresenceViewModel contact in Contacts)
			{
				contact.PresenceChanged -= _onAssignationChangedHandler.Handler;
			}

			if (EntrepriseAssignationVM != null)
			{
				EntrepriseAssignationVM.PresenceChanged -= _onAssignationChangedHandler.Handler;
			}
		}

		/// <summary>
		/// Accumulates the metadata of children whose presence changed; nothing in this class
		/// clears it.
		/// </summary>
		public List<AssignationMetadata> ChangedPresences = new List<AssignationMetadata>();
		protected SiteMinuteViewModel _minuteVM;
		private bool _canContact;
		private bool _canProfileEdit;
	}
}
