/*
 * Backs the tab that edits a plan's bien number, bien label text and bien type, along with its
 * annexe numbers through BienAnnexesVM. The base setters write straight into the shared
 * _planInfos, notify the view and call OnValuesChanged, and a type change also raises
 * BienTypeChanged. Initialize builds the type choices and selects the current one.
 * ValidateEditionAsync stages the values and annexe changes on _planInfosEditor and saves, but
 * only when HasChanged reports a difference from the source.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.Site.Obvobex.Synchronization;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Obvobex.Bien
{
	public class BienTabViewModel : TabViewModelBase
	{
		#region Fields

		private BienEnumViewModel _selectedBienType;

		#endregion

		#region Events

		/// <summary>
		/// Raised with a null sender, so handlers read the new type from the event args.
		/// </summary>
		public event System.EventHandler<BienTypeEventArgs> BienTypeChanged;

		#endregion

		#region Properties

		public virtual string BienNumber
		{
			get => _planInfos.BienNumber;
			set
			{
				if(!string.Equals(_planInfos.BienNumber, value) )
				{
					_planInfos.BienNumber = value;
					OnPropertyChanged(nameof(BienNumber));
					OnValuesChanged();
				}
			}
		}

		public virtual string BienString
		{
			get => _planInfos.BienString;
			set
			{
				if(!string.Equals(_planInfos.BienString, value) )
				{
					_planInfos.BienString = value;
					OnPropertyChanged(nameof(BienString));
					OnValuesChanged();
				}
			}
		}

		public virtual BienEnum BienType
		{
			get => _planInfos.BienType;
			set
			{
				if(_planInfos.BienType != value)
				{
					_planInfos.BienType = value;
					OnPropertyChanged(nameof(BienType));
					OnValuesChanged();
					InvokeBienTypeChanged();
				}
			}
		}

		public ObservableCollection<BienEnumViewModel> BienTypes { get; set; }

		public BienEnumViewModel SelectedBienType
		{
			get => _selectedBienType;
			set
			{
				// A null value stores the first listed type, while BienType below falls back to
				// APARTEMENT; going through the BienType setter also raises BienTypeChanged when
				// the type differs.
				_selectedBienType = value ?? BienTypes?.First();
				BienType = value?.BienType ?? BienEnum.APARTEMENT;
				OnPropertyChanged(nameof(SelectedBienType));
				OnPropertyChanged(nameof(IsSelectedBienTypeOther));
			}
		}

		public bool IsSelectedBienTypeOther => SelectedBienType.BienType == BienEnum.OTHER;

		public BienAnnexesViewModel BienAnnexesVM { get; set; }

		#endregion

		#region Constructors

		public BienTabViewModel( PartBaseModel part, PlanInfos planInfos, PlanInfosEditor planInfosEditor, IAccessService accessService )
			: base( part, planInfos, planInfosEditor, accessService )
		{
			// Only this constructor creates the annexes view model. Callers of the two-argument
			// constructor must assign BienAnnexesVM themselves, because IsEditableChanged,
			// LoadVMAsync, UnloadVMAsync and HasChanged all dereference it.
			BienAnnexesVM = new BienAnnexesViewModel( _planInfos, _planInfosEditor, () => OnValuesChanged() );
		}

		public BienTabViewModel( PartBaseModel part, IAccessService accessService )
			: base( part, accessService )
		{
		}

		#endregion

		#region Methods

		protected override void Initialize()
		{
			BienTypes = new ObservableCollection<BienEnumViewModel>( BienEnumExtensions.GetOrderedBiensEnum()
																						.Select( (BienEnum be ) => new BienEnumViewModel( be ) ) );

			// Selects the entry matching the type already in the plan info; if none matches, the
			// setter's null fallback applies.
			SelectedBienType = BienTypes.FirstOrDefault( ( BienEnumViewModel bt ) => bt.BienType == BienType );
		}

		protected override void IsEditableChanged()
		{
			BienAnnexesVM.UpdateIsEditable( IsEditable );
		}

		protected override async Task LoadVMAsync()
		{
			await BienAnnexesVM.LoadVMAsync();
		}

		protected virtual void InvokeBienTypeChanged()
		{
			BienTypeChanged?.Invoke( null, new BienTypeEventArgs
			{ 
				NewBienType = BienType
			} );
		}

		public override Task UnloadVMAsync()
		{
			BienAnnexesVM.Unload();
			return base.UnloadVMAsync();
		}

		/// <summary>
		/// True when any of the three scalar values differs from source, or when the annexes view
		/// model reports pending changes.
		/// </summary>
		public override bool HasChanged( PlanInfos source ) =>
			!( Tools.CheckStringsEquality( BienNumber, source.BienNumber ) &&
			   Tools.CheckStringsEquality( BienString, source.BienString ) &&
			   BienType == source.BienType ) ||
				BienAnnexesVM.HasChanged;

		public override async Task ValidateEditionAsync( PlanInfos source )
		{
			if(HasChanged( source ))
			{
				// All values and the annexe history are staged on the editor before a single
				// SaveChangesAsync call.
				_planInfosEditor.SetBienNumber( BienNumber );
				_planInfosEditor.SetBienType( BienType );
				_planInfosEditor.SetBienString( BienString );
				BienAnnexesVM.ApplyBienAnnexesChanges( _planInfosEditor );

				await _planInfosEditor.SaveChangesAsync().NoSync();
			}
		}

		#endregion
	}

	public class BienTypeEventArgs : System.EventArgs
	{
		public BienEnum NewBienType { get; set; }
	}
}
