/*
 * Processing states of one item in a multiple relance run, including an error state.
 */
namespace BatMobile.Site.Reserve.Relance
{
	public enum RelanceMultipleItemState
	{
		NotCompleted,
		InProgress,
		InError,
		Prepared,
		Completed
	}
}
