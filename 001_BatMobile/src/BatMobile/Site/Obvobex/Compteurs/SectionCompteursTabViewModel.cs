/*
 * Multi-plan form of the meter tab, for editing the same fields across several plans at once. Each
 * property keeps its own backing value and a changed flag set by its setter, instead of writing to
 * a shared PlanInfos. InitializeMatches seeds the values from all plans without touching the
 * flags. ApplyChangesAsync then sends only the flagged fields to each plan's editor, so fields the
 * user left alone keep their per-plan values. HasChanged ignores its argument and reports whether
 * any flag is set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Utils;

namespace BatMobile.Site.Obvobex.Compteurs
{
	public class SectionCompteursTabViewModel : CompteursTabViewModel, ISectionTabViewModel
	{
		#region Attributs

		/// <summary>
		/// Each value pairs with a flag. The flag is set only by the property setter and never
		/// cleared in this class, so it records any edit since construction, even if the value is
		/// later set back.
		/// </summary>
		private string _pdlEdf;
		private bool _pdlEdfChanged;

		private string _numEau;
		private bool _numEauChanged;

		private string _pceGaz;
		private bool _pceGazChanged;

		private string _ecsNumber;
		private bool _ecsNumberChanged;

		private string _waterMeter;
		private bool _waterMeterChanged;

		private string _gazMeter;
		private bool _gazMeterChanged;

		private string _electricityMeter;
		private bool _electricityMeterChanged;

		private string _ecsMeter;
		private bool _ecsMeterChanged;

		#endregion Attributs

		#region Proprietes

		/// <summary>
		/// Null when the part is not a SectionBaseModel.
		/// </summary>
		protected SectionBaseModel _section => _partModel as SectionBaseModel;

		public override string PdlEdf
		{
			get => _pdlEdf;
			set
			{
				// Assigning the same value leaves the flag false; any different value, null
				// included, sets it.
				if (!string.Equals(_pdlEdf, value))
				{
					_pdlEdf = value;
					_pdlEdfChanged = true;
					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public override string NumEau
		{
			get => _numEau;
			set
			{
				if (!string.Equals(_numEau, value))
				{
					_numEau = value;
					_numEauChanged = true;
					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public override string PceGaz
		{
			get => _pceGaz;
			set
			{
				if (!string.Equals(_pceGaz, value))
				{
					_pceGaz = value;
					_pceGazChanged = true;
					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public override string EcsNumber
		{
			get => _ecsNumber;
			set
			{
				if (!string.Equals(_ecsNumber, value))
				{
					_ecsNumber = value;
					_ecsNumberChanged = true;
					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public override string WaterMeter
		{
			get => _waterMeter;
			set
			{
				if (!string.Equals(_waterMeter, value))
				{
					_waterMeter = value;
					_waterMeterChanged = true;
					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public override string GazMeter
		{
			get => _gazMeter;
			set
			{
				if (!string.Equals(_gazMeter, value))
				{
					_gazMeter = value;
					_gazMeterChanged = true;

					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public override string ElectricityMeter
		{
			get => _electricityMeter;
			set
			{
				if (!string.Equals(_electricityMeter, value))
				{
					_electricityMeter = value;
					_electricityMeterChanged = true;

					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public override string EcsMeter
		{
			get => _ecsMeter;
			set
			{
				if (!string.Equals(_ecsMeter, value))
				{
					_ecsMeter = value;
					_ecsMeterChanged = true;

					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		#endregion Proprietes

		#region Constructeurs

		public SectionCompteursTabViewModel(PartBaseModel part, IAccessService accessService) : base(part, accessService)
		{
		}

		#endregion Constructeurs

		#region Methodes publiques

		/// <summary>
		/// Only flagged fields reach the editor, so unchanged fields keep each plan's own value;
		/// SaveChangesAsync is still called when no flag is set.
		/// </summary>
		public async Task ApplyChangesAsync(PlanInfosEditor planInfosEditor)
		{
			if (_pdlEdfChanged)
			{
				planInfosEditor.SetPdlEdf(PdlEdf);
			}

			if (_numEauChanged)
			{
				planInfosEditor.SetNumEau(NumEau);
			}

			if (_pceGazChanged)
			{
				planInfosEditor.SetPceGaz(PceGaz);
			}

			if (_ecsNumberChanged)
			{
				planInfosEditor.SetEcsNumber(EcsNumber);
			}

			if (_waterMeterChanged)
			{
				planInfosEditor.SetWaterMeter(WaterMeter);
			}

			if (_gazMeterChanged)
			{
				planInfosEditor.SetGazMeter(GazMeter);
			}

			if (_electricityMeterChanged)
			{
				planInfosEditor.SetElectricityMeter(ElectricityMeter);
			}

			if (_ecsMeterChanged)
			{
				planInfosEditor.SetEcsMeter(EcsMeter);
			}

			await planInfosEditor.SaveChangesAsync().NoSync();
		}

		#region Methodes override

		/// <summary>
		/// Ignores source, since the flags alone decide; setting a field back to its first value
		/// still reports a change.
		/// </summary>
		public override bool HasChanged(PlanInfos source = null) => _pdlEdfChanged ||
																	_numEauChanged ||
																	_pceGazChanged ||
																	_ecsNumberChanged ||
																	_waterMeterChanged ||
																	_gazMeterChanged ||
																	_electricityMeterChanged ||
																	_ecsMeterChanged;

		#endregion Methodes override

		#endregion Methodes publiques

		#region Methodes ISectionTabViewModel

		/// <summary>
		/// Builds the common value across all plans: a field keeps a value only where the plans
		/// agree, per ObvobexTools.CopyIfEquals. Fields are assigned directly so the changed flags stay
		/// false.
		/// </summary>
		public void InitializeMatches(IEnumerable<PlanInfos> plansInfos)
		{
			// Folds every plan into the current backing values, which are null on a new instance.
			foreach (PlanInfos planInfos in plansInfos)
			{
				_pdlEdf = ObvobexTools.CopyIfEquals(_pdlEdf, planInfos.PdlEdf);
				_numEau = ObvobexTools.CopyIfEquals(_numEau, planInfos.NumEau);
				_pceGaz = ObvobexTools.CopyIfEquals(_pceGaz, planInfos.PceGaz);
				_ecsNumber = ObvobexTools.CopyIfEquals(_ecsNumber, planInfos.EcsNumber);
				_waterMeter = ObvobexTools.CopyIfEquals(_waterMeter, planInfos.WaterMeter);
				_gazMeter = ObvobexTools.CopyIfEquals(_gazMeter, planInfos.GazMeter);
				_electricityMeter = ObvobexTools.CopyIfEquals(_electricityMeter, planInfos.ElectricityMeter);
				_ecsMeter = ObvobexTools.CopyIfEquals(_ecsMeter, planInfos.EcsMeter);
			}

			// Raised by hand because the loop bypasses the setters; this keeps the flags false,
			// but without these calls bindings would show stale values.
			OnPropertyChanged(nameof(PdlEdf));
			OnPropertyChanged(nameof(NumEau));
			OnPropertyChanged(nameof(PceGaz));
			OnPropertyChanged(nameof(EcsNumber));
			OnPropertyChanged(nameof(WaterMeter));
			OnPropertyChanged(nameof(GazMeter));
			OnPropertyChanged(nameof(ElectricityMeter));
			OnPropertyChanged(nameof(EcsMeter));
		}

		public async Task ApplyChangesAsync(IEnumerable<PlanInfosEditor> planInfosEditors)
		{
			// ToList makes every editor's apply-and-save start at once; WhenAll waits for all of
			// them and fails if any one fails.
			List<Task> applyChangesTasks = planInfosEditors.Select(planInfosEditor => ApplyChangesAsync(planInfosEditor)).ToList();

			await Task.WhenAll(applyChangesTasks).NoSync();
		}

		#endregion Methodes ISectionTabViewModel
	}
}
