/*
 * Report inbox item that can be selected and has a read-only enabled state.
 */
namespace BatMobile.Export
{
    public interface IReportInboxSelectable
    {
        bool IsSelected { get; set; }

        bool IsEnabled { get; }
    }
}
