namespace BatMobile.SDK
{
	/// <summary>
	/// A view that can reload what it shows.
	/// </summary>
	public interface IRefreshableView
	{
		void Refresh();
	}
}
