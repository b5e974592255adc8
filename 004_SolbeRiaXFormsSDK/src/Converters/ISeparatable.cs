/*
 * Gives the items to separate as an untyped IEnumerable.
 */
using System.Collections;

namespace SolbeRia.XForms.SDK.Converters
{
    public interface ISeparatable
    {
        IEnumerable GetSeparatableItems();
    }
}
