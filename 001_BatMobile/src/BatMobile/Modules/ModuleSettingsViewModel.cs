/*
 * Exposes a ModuleSettings for data binding, writing edits into the wrapped model and raising
 * change notifications.
 */
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Modules
{
	public class ModuleSettingsViewModel : ObservableObject
	{
		public ModuleSettings Model { get; private set; }

		public string DefaultName => Model.DefaultName;

		public string Name
		{
			// Reads go through GetName, so setting a name that matches a localized module name
			// reads back as DefaultName.
			get => Model.GetName();
			set
			{
				Model.Name = value;
				OnPropertyChanged();
			}
		}

		public bool IsEnabled
		{
			get => Model.State == ModuleState.Enabled;
			set
			{
				Model.State = (value ? ModuleState.Enabled : ModuleState.Disabled);
				OnPropertyChanged();
			}
		}

		public ModuleSettingsViewModel(ModuleSettings model)
		{
			Model = model;
		}
	}
}
