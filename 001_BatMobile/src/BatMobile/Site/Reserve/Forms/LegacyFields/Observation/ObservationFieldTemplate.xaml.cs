/*
 * Lets a form edit a reserve's observation text: the view model reads and writes Observations
 * through a field-bound value helper, copies it to a reserve on update, and fills ListObservations
 * with suggestions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.SDK.Controls;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using BatMobile.SDK.Loc;
using BatMobile.Wording;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Observation
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ObservationFieldTemplate : FieldTemplateBase
	{
		public ObservationFieldTemplate()
		{
			InitializeComponent();
		}
	}

	public class ObservationFieldViewModel : LegacyFieldViewModel, IAcceptTemporarySuggestions
	{
		public ObservableCollectionExtended<SimpleEmphasizableItem> ListObservations { get; set; }

		public virtual string Observations
		{
			get { return _valueHelper.GetValue(_item); }
			set
			{
				// Raises PropertyChanged only when the stored text actually changes.
				if (!string.Equals(Observations, value))
				{
					_valueHelper.SetValue(_item, value);
					OnPropertyChanged(nameof(Observations));
				}
			}
		}

		private readonly ObservationsValueHelper _valueHelper;

		public ObservationFieldViewModel(IField field, SiteModel chantier, IFormValues formValues) : base(field, chantier, formValues)
		{
			// Virtual call from the constructor: an override runs before the subclass constructor
			// body.
			_valueHelper = GetValueHelper();
			ListObservations = new ObservableCollectionExtended<SimpleEmphasizableItem>();
		}

		protected virtual ObservationsValueHelper GetValueHelper()
		{
			return new ObservationsValueHelper(_field);
		}

		public override System.Threading.Tasks.Task UpdateReserveAsync(Site.Reserve.Item.ReserveItemViewModel reserve)
		{
			reserve.Observations = Observations;
			return System.Threading.Tasks.Task.FromResult(true);
		}

		public void AddTemporarySuggestions(IEnumerable<string> values)
		{
			if (values != null)
			{
				// Reversing then inserting at index 0 keeps input order; e.g. a,b,a gives distinct
				// a,b, reversed b,a, ending as a,b at the top.
				foreach (var s in values.Distinct().Where(s => !string.IsNullOrEmpty(s)).Reverse().ToList())
					ListObservations.Insert(0, new SimpleEmphasizableItem(s, true, null));
				// Goes above those, joining every value, duplicates and empties included, with
				// newlines.
				ListObservations.Insert(0, new SimpleEmphasizableItem(string.Join("\n", values), false, Business.insertWholeNote));
			}
		}
	}
}
