/*
 * Groups one or more fields into a single bulk-edition row whose label joins the fields' labels.
 */
using BatMobile.Site.Reserve.Forms;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Site.Reserve.ReservesList.BulkEdition
{
	public class ReservesBulkEditionFieldViewModel : ObservableObject
	{
		public List<FieldViewModelBase> Fields { get; set; }

		/// <summary>
		/// Labels are joined with " / ". For example, "State" and "Module" give "State / Module".
		/// One field gives its own label, and an empty list gives an empty string.
		/// </summary>
		public string Label => Fields.Aggregate(string.Empty, (concatenation, next) => concatenation + (string.IsNullOrEmpty(concatenation) ? next.Label : " / " + next.Label));

		public ReservesBulkEditionFieldViewModel(IEnumerable<FieldViewModelBase> fields)
		{
			Fields = new List<FieldViewModelBase>(fields);
		}

		public ReservesBulkEditionFieldViewModel(FieldViewModelBase field)
		{
			Fields = new List<FieldViewModelBase>() { field };
		}
	}
}
