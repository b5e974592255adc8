/*
 * A reserve item that holds its signature as a settable string.
 */
namespace BatMobile.Site.Reserve.OBVOBEX
{
	public interface IReserveSignaturable
    {
		string Signature { get; set; }
	}
}
