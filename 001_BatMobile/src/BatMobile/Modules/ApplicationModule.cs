/*
 * Serializable set of application modules, each pinned to an explicit number from zero to nine.
 */
using System;

namespace BatMobile.Modules
{
    [Serializable]
    public enum ApplicationModule
    {
        CR = 0,
        BER = 1,
        OPR = 2,
        OBVOBEX = 3,
        GDC = 4,
        Decoupage = 5,
        GED = 6,
        Montage = 7,
        BIM = 8,
        Audit = 9,
    }
}
