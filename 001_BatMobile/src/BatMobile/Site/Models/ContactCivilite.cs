/*
 * Serializable set of forms of address for a contact: Mr, Mrs, or both.
 */
using System;

namespace BatMobile.Site.Models
{
    [Serializable]
    public enum ContactCivilite
    {
        Mr,
        Mrs,
        MrAndMrs
    }
}
