/*
 * Stores a module's optional custom name and state for Json.NET serialization, skipping the
 * derived defaults, and Reset and the module constructor restore the default state.
 */
using BatMobile.SDK.Loc;
using Newtonsoft.Json;
using System;
using System.Globalization;

namespace BatMobile.Modules
{
	[Serializable]
	public class ModuleSettings
	{
		public ApplicationModule Module { get; set; }

		public string Name { get; set; }

		public ModuleState State { get; set; }

		[JsonIgnore]
		public string DefaultName => Module.ModuleToString();

		[JsonIgnore]
		public ModuleState DefaultState
		{
			get
			{
				// Every listed case and the default yield Enabled.
				switch (Module)
				{
					case ApplicationModule.OPR: return ModuleState.Enabled;
					case ApplicationModule.OBVOBEX: return ModuleState.Enabled;
					case ApplicationModule.GDC: return ModuleState.Enabled;

					default: return ModuleState.Enabled;
				}
			}
		}

		public ModuleSettings()
		{

		}

		public ModuleSettings(ApplicationModule module)
		{
			Module = module;
			State = DefaultState;
		}

		public void Reset()
		{
			Name = null;
			State = DefaultState;
		}

		/// <summary>
		/// Equality uses the module alone and ignores Name and State, and GetHashCode matches this.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
				return false;

			var item = (ModuleSettings)obj;
			return Module == item.Module;
		}

		public override int GetHashCode()
		{
			return Module.GetHashCode();
		}

		public string GetName()
		{
			if (string.IsNullOrEmpty(Name))
			{
				return DefaultName;
			}
			else
			{
				// A Name equal to the module's name in any available culture counts as
				// uncustomized, so the current language's default is shown instead.
				foreach (CultureInfo culture in Translator.AVAILABLE_CULTURES)
				{
					if (Name == Module.ModuleToString(culture))
					{
						return DefaultName;
					}
				}

				return Name;
			}
		}
	}
}
