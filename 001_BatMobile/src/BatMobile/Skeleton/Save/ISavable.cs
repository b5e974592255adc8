using System.Threading.Tasks;
using BatMobile.SDK.Serialization;

namespace BatMobile.Skeleton.Save
{
	/// <summary>
	/// Object that can be saved inside the data base with the save method.
	/// </summary>
	public interface ISavable
    {
		/// <summary>
		/// The unique id identifying this object when it was saved.
		/// </summary>
		string Id { get; }

		/// <summary>
		/// Does some pre-process on saved document e.g to remove some pictures 
		/// </summary>
		Task BeforeSaving(ISerializer serializer);

		/// <summary>
		/// Initialize data after importing from the web server.
		/// </summary>
		/// <param name="serializer">The attachments serializer.</param>
		Task Initialize(ISerializer serializer);

		/// <summary>
		/// Save the object inside the data base.
		/// </summary>
		Task Save();

		/// <summary>
		/// Save the object inside the data base for import purpose.
		/// </summary>
		Task SaveForImport();
	}
}
