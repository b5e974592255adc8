/*
 * Device calendar access: test whether a matching event exists, add an event and get a success
 * flag with a message, or show a date.
 */
using System;

namespace BatMobile.Services
{
	public interface ICalendarService
	{
		bool CheckEventExist(DateTime startDate, DateTime endDate, string title, string description, string location);
		(bool Sucess, string Message) AddEventToCalendar(DateTime startDate, DateTime endDate, string title, string description, string location);
		void ShowCalendar(DateTime date);
	}
}
