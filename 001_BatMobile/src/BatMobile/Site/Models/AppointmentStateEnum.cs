/*
 * Appointment states with explicit values 0 to 2, so stored numbers stay stable.
 */
namespace BatMobile.Site.Models
{
	public enum AppointmentStateEnum
	{
		Waiting = 0,

		ClientRefused = 1,

		ClientAccepted = 2
	}
}
