/*
 * Lets any type expose a read-only double Ponderation value.
 */
namespace BatMobile.Referentiel.GrillesCotation
{
    public interface IPonderable
    {
        double Ponderation { get; }
    }
}
