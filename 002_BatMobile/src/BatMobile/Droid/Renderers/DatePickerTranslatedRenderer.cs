/*
 * Date picker renderer that localizes the native dialog to the language in Translator.Language. It
 * sets the control's text locale and rewrites the dialog header with a weekday-month-day pattern
 * for that locale. It also relabels the OK and Cancel buttons from wording resources.
 * CreateDatePickerDialog wires the show, dismiss and cancel handlers and records the starting
 * date. The header is rewritten again after its text changes. When the dialog is dismissed without
 * cancelling and the date is unchanged, the element's date is set to a sentinel and then back, so
 * confirming the same date still yields a date change.
 */
using Android.App;
using Android.Content;
using System;
using Android.Graphics;
using Android.Icu.Text;
using Android.OS;
using System.Globalization;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using SolbeRia.XForms.SDK.Utils;
using Java.Util;
using BatMobile.SDK.Loc;
using Wording = BatMobile.Wording.Skeleton;
using Android.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Text.Format;

namespace BatMobile.Droid.Renderers
{
	public class DatePickerTranslatedRenderer : DatePickerRenderer
	{
		DateTime _initialDate;
        bool _canceled;
		TextView _headerTextView;
		DatePickerDialog _dialog;
		bool _headerChangeFlag = true;

		public DatePickerTranslatedRenderer(Context context) : base(context)
		{

		}

        private void SetHeaderMonthDay(Locale locale)
        {
            try
			{
				if (_headerTextView != null)
				{
					// Detaches from the previous header view so the handler is never attached
					// twice.
					_headerTextView.TextChanged -= _headerTextView_TextChanged;
				}
				// Looks up the platform's header view id by name. If it is not found, the lookup
				// yields null and the next call throws, which the catch only logs.
				int i = Resources.GetIdentifier("date_picker_header_date", "id", "android");
				_headerTextView = _dialog.DatePicker.FindViewById<TextView>(i);
				SimpleDateFormat format = new SimpleDateFormat(Android.Text.Format.DateFormat.GetBestDateTimePattern(locale, "EMMMd"), locale);
				_headerTextView.SetTextColor(Android.Graphics.Color.White);
				_headerTextView.TextChanged += _headerTextView_TextChanged;
				string dateToDisplay;
				System.DateTime jsonFormatedDate = _dialog.DatePicker.DateTime;
				jsonFormatedDate = jsonFormatedDate.ToUniversalTime();
				// Converts the picker's date to milliseconds since the Unix epoch in UTC, the
				// value java.util.Date takes.
				dateToDisplay = format.Format(new Date((long)jsonFormatedDate.Subtract(
					new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)
					).TotalMilliseconds));
				_headerTextView.Text = dateToDisplay;
			}
			catch (Exception ex)
			{
				DebugHelper.ConsoleTrace("DatePicker TRANSLATION : " + ex.Message, DebugHelper.TraceType.ERROR);
			}
        }

		private void _headerTextView_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
		{
			// this event is call in pair, then we need to change twice on two to update
			_headerChangeFlag = !_headerChangeFlag;
			// Only every second event goes on. The flag starts true; the first change sets it
			// false and returns, and the second sets it true and rewrites the header.
			if (!_headerChangeFlag)
			{
				return;
			}
			var locale = new Locale(new CultureInfo(Translator.Language).TwoLetterISOLanguageName);
			SetHeaderMonthDay(locale);
		}

        private void Dialog_ShowEvent(object sender, EventArgs e)
		{
			try
			{
                if (sender is DatePickerDialog dialog)
                {
                    dialog.GetButton((int)DialogButtonType.Negative).Text = Wording.cancel;
                    dialog.GetButton((int)DialogButtonType.Positive).Text = Wording.ok;
                }
            }
			catch (Exception ex)
			{
				DebugHelper.ConsoleTrace("DatePicker TRANSLATION : " + ex.Message, DebugHelper.TraceType.ERROR);
			}
			// Unsubscribes after the first show, so the button labels are set once per dialog.
			_dialog.ShowEvent -= Dialog_ShowEvent;
		}

		private void Dialog_DismissEvent(object sender, EventArgs e)
		{
            _dialog.DismissEvent -= Dialog_DismissEvent;
            _dialog.CancelEvent -= Dialog_CancelEvent;

            // A confirm with no date change would otherwise not notify the element. Setting the
            // sentinel first forces a real change when the original date is assigned again.
            if (!_canceled && _initialDate == _dialog.DatePicker.DateTime)
            {
                Element.Date = Skeleton.ApplicationServices.NO_DATE_SELECTED;
                Element.Date = _dialog.DatePicker.DateTime;
            }
        }

        private void Dialog_CancelEvent(object sender, EventArgs e)
        {
            _canceled = true;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.DatePicker> e)
		{
			try
			{
				// Both the base setup and the locale setup run only on API 17 and above.
				if (((int)Build.VERSION.SdkInt) >= 17)
				{
					base.OnElementChanged(e);
					var locale = new Locale(new CultureInfo(Translator.Language).TwoLetterISOLanguageName);
					Control.TextLocale = locale;
					this.Resources.Configuration.SetLocale(locale);
				}
			}
			catch (Exception ex)
			{		
				DebugHelper.ConsoleTrace("DatePicker TRANSLATION : " + ex.Message, DebugHelper.TraceType.ERROR);
			}	
		}
		protected override DatePickerDialog CreateDatePickerDialog(int year, int month, int day)
		{
            // Reset on each new dialog, because the fields are reused every time the picker opens.
            _canceled = false;
			_dialog = base.CreateDatePickerDialog(year, month, day);
			var locale = new Locale(new CultureInfo(Translator.Language).TwoLetterISOLanguageName);
			_dialog.ShowEvent += Dialog_ShowEvent;
			SetHeaderMonthDay(locale);
			// Recorded after the header setup and before any user input, as the baseline compared
			// on dismiss.
			_initialDate = this._dialog.DatePicker.DateTime;
            _dialog.DismissEvent += Dialog_DismissEvent;
            _dialog.CancelEvent += Dialog_CancelEvent;
			
			return _dialog;
		}
	}
}
