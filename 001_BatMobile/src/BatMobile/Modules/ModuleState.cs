/*
 * Serializable state of a module: enabled or disabled.
 */
using System;

namespace BatMobile.Modules
{
	[Serializable]
	public enum ModuleState
	{
		Enabled,
		Disabled
	}
}
