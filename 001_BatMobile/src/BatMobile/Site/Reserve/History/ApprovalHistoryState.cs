/*
 * Outcome recorded in a reserve's approval history: approved or cancelled.
 */
namespace BatMobile.Site.Reserve.History
{
	public enum ApprovalHistoryState
	{
		Approved,
		Cancelled
	}
}
