namespace BatMobile.Site.Decoupage.Model.Infos
{
	/// <summary>
	/// An object that can provide a model.
	/// </summary>
	public interface IModelable<T>
	{
		/// <summary>
		/// Gets the model.
		/// </summary>
		T Model { get; set; }
	}
}
