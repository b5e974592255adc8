using SolbeRia.Forms.Core.Values;

namespace BatMobile.Site.Reserve.Forms.Values
{
	/// <summary>
	/// A reserve field value helper whose values are of type T.
	/// </summary>
	public interface IReserveFieldValueHelper<T> : IReserveFieldValueHelper, IFieldValueHelper<T>
	{
	}
}
