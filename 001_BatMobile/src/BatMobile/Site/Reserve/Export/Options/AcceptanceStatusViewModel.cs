/*
 * Turns an acceptance status into its display label and wraps it in a view model for selection
 * lists. The view model keeps a defect count because the accepted-with-defects label embeds it.
 * ToString reads that count on each call, so UpdateReservesCount changes the label without
 * recreating the object.
 */
using BatMobile.Export.Options;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Site.Reserve.Export.Options
{
	public static class AcceptanceStatusExtensions
	{
		public static string ValueToString(this AcceptanceStatus choice, int reservesCount = 0)
		{
			switch (choice)
			{
				case AcceptanceStatus.Accepted:
					return Wording.Business.receptionAcceptanceNoDefect;
				case AcceptanceStatus.AcceptedWithDefects:
					// The count, 0 by default, is passed as the argument of the wording's format
					// placeholder.
					return string.Format(Wording.Business.receptionAcceptance, reservesCount);
				case AcceptanceStatus.Rejected:
					return Wording.Business.receptionAcceptanceRejected;
				default:
					return string.Empty;
			}
		}

		public static IEnumerable<AcceptanceStatus> GetAvailableStatus(Report report)
		{
			return ((AcceptanceStatus[]) Enum.GetValues(typeof(AcceptanceStatus))).Cast<AcceptanceStatus>().ToList();
		}
	}

	/// <summary>Defines the AcceptanceStatusViewModel type.</summary>
	public class AcceptanceStatusViewModel
	{
		int _reservesCount;

		public AcceptanceStatus Choice { get; set; }

		public AcceptanceStatusViewModel(AcceptanceStatus choice, int reservesCount = 0)
		{
			_reservesCount = reservesCount;
			Choice = choice;
		}

		public override string ToString() => Choice.ValueToString(_reservesCount);
		public void UpdateReservesCount(int reservesCount)
		{
			_reservesCount = reservesCount;
		}
	}
}
