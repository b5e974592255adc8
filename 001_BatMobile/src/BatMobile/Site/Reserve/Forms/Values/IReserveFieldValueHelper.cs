/*
 * A field value helper for reserves that adds a label and a sortable string per form.
 */
using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.Values
{
	public interface IReserveFieldValueHelper : IFieldValueHelper
    {
	    string GetLabel();

	    string ValueToSort(IFormValues formValues);
	}
}
