/*
 * Wraps an IModule for binding and exposes a Name that is read from the model on every access.
 */
using BatMobile.Site.Models;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Modules.Tiles
{
	public class SousModuleViewModel : ObservableObject
	{
		public IModule Model { get; set; }

		public string Name => Model.GetName();

		public SousModuleViewModel(IModule model)
		{
			Model = model;
		}
	}
}
