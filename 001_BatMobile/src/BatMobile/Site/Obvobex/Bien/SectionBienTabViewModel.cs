/*
 * Backs the bien tab when several plans are edited together. Instead of writing through a single
 * plan info, it keeps its own copies of the bien number, label and type, merged from all plans by
 * InitializeMatches, and flags each one the user edits. ApplyChangesAsync then writes only the
 * flagged values, plus the annexe history, to each plan's editor and saves, so untouched fields
 * keep each plan's own value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Utils;


namespace BatMobile.Site.Obvobex.Bien
{
	public class SectionBienTabViewModel : BienTabViewModel, ISectionTabViewModel
	{
		#region Fields

		private string			_bienNumber;
		private string			_bienString;
		private BienEnum		_bienType;
		/// <summary>
		/// Set by the property setters when a value actually changes; HasChanged and
		/// ApplyChangesAsync read them.
		/// </summary>
		private bool			_bienNumberChanged;
		private bool			_bienStringChanged;
		private bool			_bienTypeChanged;

		private bool _bienTypeInitialized;

		#endregion

		#region Properties

		public override string BienNumber
		{
			get => _bienNumber;
			set
			{
				if(!string.Equals(_bienNumber, value))
				{
					_bienNumber = value;
					_bienNumberChanged = true;
					OnPropertyChanged(nameof(BienNumber));
					OnValuesChanged();
				}
			}
		}
		public override string BienString
		{
			get => _bienString;
			set
			{
				if(!string.Equals(_bienString, value))
				{
					_bienString = value;
					_bienStringChanged = true;
					OnPropertyChanged(nameof(BienString));
					OnValuesChanged();
				}
			}
		}

		public override BienEnum BienType
		{
			get => _bienType;
			set
			{
				if(_bienType != value)
				{
					_bienType = value;
					_bienTypeChanged = true;
					OnPropertyChanged(nameof(BienType));
					OnValuesChanged();
					InvokeBienTypeChanged();
				}
			}
		}
		#endregion

		#region Constructors

		public SectionBienTabViewModel(PartBaseModel part, IAccessService accessService)
			: base(part, accessService)
		{
			// Uses the annexes subclass so that InitializeMatches can cast BienAnnexesVM back to
			// it.
			BienAnnexesVM = new SectionBienAnnexesViewModel( () => OnValuesChanged() );
		}

		#endregion

		#region Methods
		
		public async Task ApplyChangesAsync( PlanInfosEditor planInfosEditor )
		{
			if(_bienNumberChanged)
			{
				planInfosEditor.SetBienNumber( BienNumber );
			}

			if(_bienStringChanged)
			{
				planInfosEditor.SetBienString( BienString );
			}

			if(_bienTypeChanged)
			{
				planInfosEditor.SetBienType( BienType );
			}

			BienAnnexesVM.ApplyBienAnnexesChanges( planInfosEditor );

			await planInfosEditor.SaveChangesAsync().NoSync();
		}

		public void InitializeMatches( IEnumerable<PlanInfos> plansInfos )
		{
			foreach ( var planInfos in plansInfos )
			{
				// Writes the fields directly, bypassing the setters, so no change flag is set and
				// OnValuesChanged does not fire; the enum overload threads _bienTypeInitialized by
				// ref across iterations.
				_bienNumber = ObvobexTools.CopyIfEquals( _bienNumber, planInfos.BienNumber );
				_bienString = ObvobexTools.CopyIfEquals( _bienString, planInfos.BienString );
				_bienType = ObvobexTools.CopyIfEquals( _bienType, planInfos.BienType, ref _bienTypeInitialized );
			}

			( BienAnnexesVM as SectionBienAnnexesViewModel ).InitializeMatches( plansInfos );

			// Goes through the BienType setter, which flags a change only if the selected type
			// differs from the merged one; the notifications below refresh the fields that were
			// written directly.
			SelectedBienType = BienTypes.FirstOrDefault( ( BienEnumViewModel bt ) => bt.BienType == BienType );
			OnPropertyChanged( nameof( BienNumber ) );
			OnPropertyChanged( nameof( BienType ) );
			OnPropertyChanged( nameof( BienString ) );
			OnPropertyChanged( nameof( IsSelectedBienTypeOther ) );
		}

		/// <summary>
		/// Ignores source, because the flags already record which values were edited.
		/// </summary>
		public override bool HasChanged( PlanInfos source ) =>
			_bienNumberChanged ||
			_bienStringChanged ||
			_bienTypeChanged ||
			BienAnnexesVM.HasChanged;

		public async Task ApplyChangesAsync( IEnumerable<PlanInfosEditor> planInfosEditors )
		{
			// Starts every editor's apply-and-save before awaiting any of them, so the saves may
			// run concurrently.
			List<Task> applyChangesTasks = planInfosEditors.Select( ( PlanInfosEditor planInfosEditor ) => ApplyChangesAsync( planInfosEditor ) )
															.ToList();

			await Task.WhenAll( applyChangesTasks ).NoSync();
		}
		#endregion
	}
}
