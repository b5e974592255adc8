/*
 * Application variants, by platform or by module, named under device licensing.
 */
namespace BatMobile.Licenses.Device
{
    public enum BelneRelApplication
    {
        BelneRel_Windows,
        BelneRel_Mobile,
        BelneRel_Audit,
        BelneRel_Web,
        BelneRel_Obvobex
    }
}
