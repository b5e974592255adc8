/*
 * A module identified by Id, whose name is produced by GetName.
 */
namespace BatMobile.Site.Models
{
    public interface IModule
	{
		string Id { get; }
		string GetName();
	}
}
