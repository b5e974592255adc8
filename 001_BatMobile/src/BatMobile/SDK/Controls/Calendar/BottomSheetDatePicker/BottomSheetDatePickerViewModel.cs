/*
 * Drives a bottom-sheet date picker popup and turns the user's choice into an awaitable result.
 * PickAsync creates a new completion source, shows a popup bound to this view model, and waits
 * until ValidateCommand or CancelCommand completes it. It then closes the popup and returns the
 * result. The commands rely on _tcs, which is set only inside PickAsync, so they must not run
 * before it is called.
 */
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Threading.Tasks;

namespace BatMobile.SDK.Controls.Calendar.BottomSheetDatePicker
{
	public class BottomSheetDatePickerViewModel : ObservableObject
	{
		/// <summary>
		/// Shared by PickAsync and both commands. TrySetResult keeps only the first completion, so
		/// later taps are ignored.
		/// </summary>
		TaskCompletionSource<CalendarResult> _tcs;

		DateTime? _primaryDate;
		DateTime? _secondaryDate;
		public CalendarDateMode DateMode { get; }
		public CalendarSelectionMode SelectionMode { get; }
		public DayOfWeek FirstDayOfWeek => SolbeRia.XForms.SDK.Utils.DateTools.GetFirstDayOfWeek(true);

		public DateTime? PrimaryDate
		{
			get => _primaryDate;
			set { _primaryDate = value; OnPropertyChanged(nameof(PrimaryDate)); }
		}

		public DateTime? SecondaryDate
		{
			get => _secondaryDate;
			set { _secondaryDate = value; OnPropertyChanged(nameof(SecondaryDate)); }
		}

		public Xamarin.Forms.Command ValidateCommand { get; set; }
		public Xamarin.Forms.Command CancelCommand { get; set; }

		public BottomSheetDatePickerViewModel(CalendarDateMode dateMode, CalendarSelectionMode selectionMode, DateTime? initialPrimaryDate = default, DateTime? initialSecondaryDate = default)
		{
			DateMode = dateMode;
			SelectionMode = selectionMode;
			PrimaryDate = initialPrimaryDate;
			SecondaryDate = initialSecondaryDate;

			ValidateCommand = new Xamarin.Forms.Command(ValidateAsync);
			CancelCommand = new Xamarin.Forms.Command(CancelAsync);
		}

		private void CancelAsync()
		{
			// Cancel reports both dates as null.
			_tcs.TrySetResult(new CalendarResult(null, null));
		}

		private void ValidateAsync()
		{
			// In Week mode, SecondaryDate is dropped when
			// DateTools.GetFirstDayOfWeek(SecondaryDate, Monday) equals PrimaryDate. The result
			// then carries only PrimaryDate; in every other case both dates pass through
			// unchanged.
			_tcs.TrySetResult(new CalendarResult(PrimaryDate, DateMode == CalendarDateMode.Week && SecondaryDate.HasValue && DateTools.GetFirstDayOfWeek(SecondaryDate.Value, DayOfWeek.Monday) == PrimaryDate ? null : SecondaryDate));
		}

		public async Task<CalendarResult> PickAsync()
		{
			_tcs = new TaskCompletionSource<CalendarResult>();

			BottomSheetDatePicker popup = new BottomSheetDatePicker(this);
			await BatMobile.Services.DisplayPopupService.Instance.PushPopupAsync(popup);

			// Completes only when a command runs. The popup stays open until then and is closed
			// after either outcome.
			CalendarResult res = await _tcs.Task;

			await BatMobile.Services.DisplayPopupService.Instance.ClosePopupAsync(popup);

			return res;
		}
	}

	public struct CalendarResult
	{
		public DateTime? PrimaryDate { get; set; }
		public DateTime? SecondaryDate { get; set; }

		public CalendarResult(DateTime? primaryDate, DateTime? secondaryDate)
		{
			PrimaryDate = primaryDate;
			SecondaryDate = secondaryDate;
		}
	}
}
