/*
 * Edits payment data for a whole section of several PlanInfos at once. It overrides every field to
 * use its own backing store instead of _planInfos, fills that store through InitializeMatches, and
 * sets a per-field flag on each real user change. ApplyChangesAsync then writes only the flagged
 * fields to each plan's editor and saves. The final funds call is disabled here: it always reads
 * as an empty string and ignores writes.
 */
using BatMobile.Site.Decoupage.Model;
using System.Collections.Generic;
using System.Linq;
using BatMobile.Site.Decoupage.Model.Infos;
using System.Threading.Tasks;
using BatMobile.Skeleton.Edition;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Services;
using BatMobile.Utils;
using BatMobile.Wording;

namespace BatMobile.Site.Obvobex.Paiement
{
	public class SectionPaiementTabViewModel : PaiementTabViewModel, ISectionTabViewModel
	{
		/// <summary>
		/// Section-wide values, filled from each plan by InitializeMatches and then edited by the
		/// user.
		/// </summary>
		private string _montantTotal;
		private string _montant;
		private string _banque;
		private string _observationsPaiement;
		private string _modePaiementString;
		private ModePaiement _modePaiement;

		#region Booleans identifiing changes on the different fields
		/// <summary>
		/// Set by the setters on a real change; they drive both HasChanged and which editor setters
		/// ApplyChangesAsync calls.
		/// </summary>
		private bool _montantTotalChanged;
		private bool _montantChanged;
		private bool _banqueChanged;
		private bool _observationsPaiementChanged;
		private bool _modePaiementStringChanged;
		private bool _modePaiementChanged;
		/// <summary>
		/// Passed by ref to the enum overload of CopyIfEquals, so its state carries across the loop
		/// over plans.
		/// </summary>
		private bool _modePaiementInitialized;
		#endregion

		#region Properties

		public override string MontantTotal
		{
			get => _montantTotal;
			set
			{
				if (!string.Equals(_montantTotal, value))
				{
					_montantTotal = value;
					// The flag is raised only when the value actually differs, so re-entering the
					// same text does not mark the field for saving.
					_montantTotalChanged = true;
					OnPropertyChanged(nameof(MontantTotal));
					OnValuesChanged();
				}
			}
		}

		public override string Montant
		{
			get => _montant;
			set
			{
				if (!string.Equals(_montant, value))
				{
					_montant = value;
					_montantChanged = true;
					OnPropertyChanged(nameof(Montant));
					OnValuesChanged();
				}
			}
		}

		public override string Banque
		{
			get => _banque;
			set
			{
				if (!string.Equals(_banque, value))
				{
					_banque = value;
					_banqueChanged = true;
					OnPropertyChanged(nameof(Banque));
					OnValuesChanged();
				}
			}
		}

		public override string ObservationsPaiement
		{
			get => _observationsPaiement;
			set
			{
				if (!string.Equals(_observationsPaiement, value))
				{
					_observationsPaiement = value;
					_observationsPaiementChanged = true;
					OnPropertyChanged(nameof(ObservationsPaiement));
					OnValuesChanged();
				}
			}
		}

		public override string ModePaiementString
		{
			get => _modePaiementString;
			set
			{
				if (!string.Equals(_modePaiementString, value))
				{
					_modePaiementString = value;
					_modePaiementStringChanged = true;
					OnPropertyChanged(nameof(ModePaiementString));
					OnValuesChanged();
				}
			}
		}

		public override ModePaiement ModePaiement
		{
			get => _modePaiement;
			set
			{
				if (_modePaiement != value)
				{
					_modePaiement = value;
					_modePaiementChanged = true;
					OnPropertyChanged(nameof(ModePaiement));
					OnValuesChanged();
				}
			}
		}

		public override string AppelFondsFinal
		{
			// Always empty and discards writes, so no file is ever tracked; HasChanged also
			// ignores it.
			get => string.Empty;
			set { }
		}

		public override bool CanEditAppelFondsFinal => false;

		#endregion Properties

		#region Constructor
		public SectionPaiementTabViewModel(PartBaseModel part, IAccessService accessService) : base(part, accessService)
		{
		}
		#endregion Constructor

		#region Public methods
		/// <inheritdoc />
		public override bool HasChanged(PlanInfos source = null)
			=> _montantTotalChanged
				|| _montantChanged
				|| _banqueChanged
				|| _observationsPaiementChanged
				|| _modePaiementStringChanged
				|| _modePaiementChanged;

		/// <summary>
		/// Writes the backing fields directly, bypassing the setters, so no changed flag is set and
		/// OnValuesChanged is not raised. Notifications are sent once after the loop, and an empty
		/// sequence leaves the fields at their defaults.
		/// </summary>
		public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
		{

			foreach (PlanInfos planInfos in plansInfos)
			{
				_montantTotal = ObvobexTools.CopyIfEquals(_montantTotal, planInfos.MontantTotal);
				_montant = ObvobexTools.CopyIfEquals(_montant, planInfos.Montant);
				_banque = ObvobexTools.CopyIfEquals(_banque, planInfos.Banque);
				_observationsPaiement = ObvobexTools.CopyIfEquals(_observationsPaiement, planInfos.ObservationsPaiement);
				_modePaiementString = ObvobexTools.CopyIfEquals(_modePaiementString, planInfos.ModePaiementString);
				_modePaiement = ObvobexTools.CopyIfEquals(_modePaiement, planInfos.ModePaiement, ref _modePaiementInitialized);
			}

			// When a matching entry exists, the setter's write to ModePaiement is an equal value,
			// so _modePaiementChanged stays false.
			SelectedModePaiement = ModesPaiement.FirstOrDefault(mp => mp.ModePaiement == ModePaiement);

			OnPropertyChanged(nameof(MontantTotal));
			OnPropertyChanged(nameof(Montant));
			OnPropertyChanged(nameof(Banque));
			OnPropertyChanged(nameof(ObservationsPaiement));
			OnPropertyChanged(nameof(ModePaiement));
			OnPropertyChanged(nameof(ModePaiementString));
			OnPropertyChanged(nameof(IsSelectedModePaiementOther));
		}

		/// <summary>
		/// Only flagged fields reach the editor before it saves; if only Banque was edited, each
		/// plan gets just SetBanque and keeps its other values.
		/// </summary>
		public async Task ApplyChangesAsync(PlanInfosEditor planInfosEditor)
		{
			if (_montantTotalChanged)
			{
				planInfosEditor.SetMontantTotal(MontantTotal);
			}
			if (_montantChanged)
			{
				planInfosEditor.SetMontant(Montant);
			}
			if (_banqueChanged)
			{
				planInfosEditor.SetBanque(Banque);
			}
			if (_observationsPaiementChanged)
			{
				planInfosEditor.SetObservationsPaiement(ObservationsPaiement);
			}
			if (_modePaiementStringChanged)
			{
				planInfosEditor.SetModePaiementString(ModePaiementString);
			}
			if (_modePaiementChanged)
			{
				planInfosEditor.SetModePaiement(ModePaiement);
			}

			await planInfosEditor.SaveChangesAsync().NoSync();
		}
		public async Task ApplyChangesAsync(IEnumerable<PlanInfosEditor> planInfosEditors)
		{
			// ToList starts all editor updates at once, and WhenAll waits for every save; awaiting
			// it rethrows the first failure.
			var applyChangesTasks = planInfosEditors.Select(planInfosEditor => ApplyChangesAsync(planInfosEditor)).ToList();
			await Task.WhenAll(applyChangesTasks).NoSync();
		}
		#endregion Public methods
	}
}
