/*
 * Serializable client status with fixed values: On is 0, Off is 1 and Maintenance is 2.
 */
using System;

namespace BatMobile.ObvobexClient
{
	[Serializable]
	public enum ObvobexClientStatus
	{
		On = 0,
		Off = 1,
		Maintenance = 2
	}
}
