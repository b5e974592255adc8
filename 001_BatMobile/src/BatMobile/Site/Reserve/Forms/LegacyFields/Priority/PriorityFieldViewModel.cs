/*
 * Backs a form field for picking a reserve's priority. The list of choices is built from every
 * ReservePriority value, and the current choice is read and written through a PriorityValueHelper
 * against the base class's _item. Binding to PriorityVM maps a selected list entry to Priority,
 * whose setter stores the value and flags the change. LoadVMAsync must run before PriorityVM can
 * find a match, because the list starts empty. UpdateReserveAsync then copies the enum name into
 * the reserve's form values under this field's Id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Forms.Values;
using BatMobile.Site.Reserve.Item;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Priority
{
	/// <summary>
	/// Represents the <see cref="LegacyFieldViewModel"/> used to choose a site reserve's priority
	/// </summary>
	public class PriorityFieldViewModel: LegacyFieldViewModel
	{
		/// <summary>
		/// List all possible priorities
		/// </summary>		
		public ObservableCollectionExtended<PriorityViewModel	> ListPriorities { get; set; }
		private readonly PriorityValueHelper _valueHelper;

		public bool HasPriorityChanged { get; protected set; }

		/// <summary>
		/// Reserve priority
		/// </summary>
		public ReservePriority Priority
		{
			get => _valueHelper.GetValue(_item);
			set
			{
				_valueHelper.SetValue(_item, value);
				// This flag is set on every assignment, even when the new value equals the old
				// one; PriorityVM's setter is what filters out those repeats.
				this.HasPriorityChanged = true;
				OnPropertyChanged(nameof(Priority));
			}
		}

		public PriorityViewModel PriorityVM
		{
			get => ListPriorities.FirstOrDefault(p => p.Priority == Priority);
			set
			{
				if (value != null && !(Priority == value.Priority))
				{
					Priority = value.Priority;
					OnPropertyChanged(nameof(PriorityVM));
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PriorityFieldViewModel"/> class
		/// </summary>
		/// <param name="field">reserve field</param>
		public PriorityFieldViewModel(IField field,SiteModel chantier,IFormValues formValues)
			:base(field,chantier,formValues)
		{
			// The cast throws InvalidCastException if the factory returns any other helper type
			// for this field.
			_valueHelper = (PriorityValueHelper)ReserveValueHelperFactory.GetHelper(field);
			this.ListPriorities = new ObservableCollectionExtended<PriorityViewModel>();
		}

		public override Task LoadVMAsync()
		{
			var cons = System.Enum.GetValues(typeof(ReservePriority)).Cast<ReservePriority>();
			this.ListPriorities.AddRange(cons.Select(p => new PriorityViewModel(p)));
			OnPropertyChanged(nameof(PriorityVM));
			return Task.FromResult(true);
		}

		public override Task UpdateReserveAsync(ReserveItemViewModel reserve)
		{
            reserve.Model.FormValues[Id] = this.Priority.ToString();
            return Task.FromResult(true);
		}
	}
}
