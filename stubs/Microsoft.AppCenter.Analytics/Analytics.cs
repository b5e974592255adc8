// Stand-in for the Microsoft.AppCenter.Analytics package: the service type given to AppCenter.Start.
// Nothing is tracked or sent.
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}
