using System.Threading.Tasks;
using BatMobile.Site.Obvobex.Synchronization;

namespace BatMobile.Synchronization.Services.PlanInfos
{
	/// <summary>
	/// Pushes the part of a plan's details changes that its route handles.
	/// </summary>
	public interface ISitePlanInfosService
	{
		Task CommitDataArrayAsync(PlanInfosChanges planInfosChanges);
	}
}
