/*
 * View model for a plan's meter tab. Each of its eight string properties reads and writes the
 * shared _planInfos object directly, and raises OnPropertyChanged and OnValuesChanged only when
 * the value really changes. HasChanged compares the current values with a source PlanInfos.
 * ValidateEditionAsync pushes all eight values through _planInfosEditor and saves once, but only
 * when that comparison reports a difference. The properties are virtual so a derived class can
 * hold its own values instead.
 */
using System.Threading.Tasks;

using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Obvobex.Compteurs
{
	public class CompteursTabViewModel : TabViewModelBase
	{
		#region Proprietes

		public virtual string PdlEdf
		{
			get => _planInfos.PdlEdf;
			set
			{
				// string.Equals here is ordinal, so a change in case alone counts as a change, and
				// null and empty are treated as different.
				if (!string.Equals(_planInfos.PdlEdf, value))
				{
					_planInfos.PdlEdf = value;
					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public virtual string NumEau
		{
			get => _planInfos.NumEau;
			set
			{
				if (!string.Equals(_planInfos.NumEau, value))
				{
					_planInfos.NumEau = value;
					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public virtual string PceGaz
		{
			get => _planInfos.PceGaz;
			set
			{
				if (!string.Equals(_planInfos.PceGaz, value))
				{
					_planInfos.PceGaz = value;
					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public virtual string EcsNumber
		{
			get => _planInfos.EcsNumber;
			set
			{
				if (!string.Equals(_planInfos.EcsNumber, value))
				{
					_planInfos.EcsNumber = value;
					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public virtual string WaterMeter
		{
			get => _planInfos.WaterMeter;
			set
			{
				if (!string.Equals(_planInfos.WaterMeter, value))
				{
					_planInfos.WaterMeter = value;
					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public virtual string GazMeter
		{
			get => _planInfos.GazMeter;
			set
			{
				if (!string.Equals(_planInfos.GazMeter, value))
				{
					_planInfos.GazMeter = value;

					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public virtual string ElectricityMeter
		{
			get => _planInfos.ElectricityMeter;
			set
			{
				if (!string.Equals(_planInfos.ElectricityMeter, value))
				{
					_planInfos.ElectricityMeter = value;

					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		public virtual string EcsMeter
		{
			get => _planInfos.EcsMeter;
			set
			{
				if (!string.Equals(_planInfos.EcsMeter, value))
				{
					_planInfos.EcsMeter = value;

					OnPropertyChanged();
					OnValuesChanged();
				}
			}
		}

		#endregion Proprietes

		#region Constructeurs

		public CompteursTabViewModel(PartBaseModel part, PlanInfos planInfos, PlanInfosEditor planInfosEditor, IAccessService accessService) : base(part, planInfos, planInfosEditor, accessService)
		{
		}

		public CompteursTabViewModel(PartBaseModel part, IAccessService accessService) : base(part, accessService)
		{
		}

		#endregion Constructeurs

		#region Methodes override

		/// <summary>
		/// Nothing to prepare, because the properties read _planInfos on demand; for the same
		/// reason, loading completes at once.
		/// </summary>
		protected override void Initialize()
		{
		}

		protected override Task LoadVMAsync() => Task.FromResult(true);

		/// <summary>
		/// Returns false with no source. Otherwise the grouping is true when any of the first seven
		/// pairs differs or when PceGaz differs, so a difference in any of the eight fields counts.
		/// For example, editing only EcsMeter makes the inner conjunction false and the result
		/// true. Comparison here uses Tools.CheckStringsEquality, not the setters' string.Equals.
		/// </summary>
		public override bool HasChanged(PlanInfos source = null)
			=> source != null && (!(Tools.CheckStringsEquality(WaterMeter, source.WaterMeter) &&
									Tools.CheckStringsEquality(ElectricityMeter, source.ElectricityMeter) &&
									Tools.CheckStringsEquality(GazMeter, source.GazMeter) &&
									Tools.CheckStringsEquality(EcsMeter, source.EcsMeter) &&
									Tools.CheckStringsEquality(EcsNumber, source.EcsNumber) &&
									Tools.CheckStringsEquality(NumEau, source.NumEau) &&
									Tools.CheckStringsEquality(PdlEdf, source.PdlEdf)) ||
									!Tools.CheckStringsEquality(PceGaz, source.PceGaz));

		/// <summary>
		/// All eight setters run even if only one field changed, followed by a single save; with a
		/// null source HasChanged is false and nothing is written.
		/// </summary>
		public override async Task ValidateEditionAsync(PlanInfos source)
		{
			if (HasChanged(source))
			{
				_planInfosEditor.SetPdlEdf(PdlEdf);
				_planInfosEditor.SetNumEau(NumEau);
				_planInfosEditor.SetPceGaz(PceGaz);
				_planInfosEditor.SetEcsNumber(EcsNumber);
				_planInfosEditor.SetWaterMeter(WaterMeter);
				_planInfosEditor.SetGazMeter(GazMeter);
				_planInfosEditor.SetElectricityMeter(ElectricityMeter);
				_planInfosEditor.SetEcsMeter(EcsMeter);

				await _planInfosEditor.SaveChangesAsync().NoSync();
			}
		}

		#endregion Methodes override
	}
}
