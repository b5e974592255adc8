/*
 * Keeps an entry's text numeric. On each text change, the handler appends a zero so partial input
 * can parse, and trims invalid input from the end until it parses. When the entry loses focus, an
 * empty field gets the default value, and any text that parses is reformatted as a
 * culture-formatted number. Bindable properties turn validation on or off and set the default
 * value and the decimal count. Text assigned by either step raises the text-change handler again.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using BatMobile.SDK.Loc;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls
{
    public class NumericExtendedEntry : ExtendedEntry
	{
		public static readonly BindableProperty NumericValidationProperty = BindableProperty.Create(nameof(NumericValidation), typeof(bool), typeof(NumericExtendedEntry), true);

		public static readonly BindableProperty DecimalNumberProperty = BindableProperty.Create(nameof(DecimalNumber), typeof(int?), typeof(NumericExtendedEntry), null);

		/// <summary>
		/// The current culture turns the zero into text once, and that text is written into an
		/// empty field when focus is lost.
		/// </summary>
		public static readonly BindableProperty DefaultNumericValueProperty = BindableProperty.Create(nameof(DefaultNumericValue), typeof(string), typeof(NumericExtendedEntry), 0.ToString());

		public static readonly BindableProperty AcceptNumericSignedValueProperty = BindableProperty.Create(nameof(AcceptNumericSignedValue), typeof(bool), typeof(NumericExtendedEntry), false);

		public bool AcceptNumericSignedValue
		{
			get { return (bool)GetValue(AcceptNumericSignedValueProperty); }
			set { SetValue(AcceptNumericSignedValueProperty, value); }
		}
		public string DefaultNumericValue
		{
			get { return (string)GetValue(DefaultNumericValueProperty); }
			set { SetValue(DefaultNumericValueProperty, value); }
		}

		public int? DecimalNumber
		{
			get { return (int?)GetValue(DecimalNumberProperty); }
			set { SetValue(DecimalNumberProperty, value); }
		}

		public bool NumericValidation
		{
			get { return (bool)GetValue(NumericValidationProperty); }
			set { SetValue(NumericValidationProperty, value); }
		}

		public NumericExtendedEntry()
		{
			Keyboard = Keyboard.Numeric;
		}


		#region Events
		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// This runs only when IsFocused changes to false, so formatting happens on blur and
			// not when the field gains focus.
			if (propertyName == IsFocusedProperty.PropertyName && !IsFocused)
			{
				ValidNumericValue();
			}
		}


		protected override void OnTextChanged(string oldValue, string newValue)
		{
			base.OnTextChanged(oldValue, newValue);
			ApplyNumericValidationIfNecessary();
		}

		protected void ApplyNumericValidationIfNecessary()
		{
			if (NumericValidation && !string.IsNullOrWhiteSpace(Text))
			{
				// The appended zero lets unfinished input such as "12." or "-" parse as "12.0" or
				// "-0", so typing isn't cut off midway. The invariant parse of the raw text is a
				// fallback.
				var text = Text + "0";
				var isValid = float.TryParse(text, out var value) || double.TryParse(Text, NumberStyles.Any, CultureInfo.InvariantCulture, out var doubleValue);
				if (!isValid)
				{
					var validText = Text.ToString();
					// This drops one character at a time until the rest parses as a float or
					// nothing is left. For example, "12x" becomes "12".
					do
					{
						validText = validText.Remove(validText.Length - 1, 1);
					} while (!string.IsNullOrEmpty(validText) && !float.TryParse(validText, out value));
					// Setting Text raises OnTextChanged again, which rechecks the trimmed value.
					Text = validText;
				}
			}
		}



		protected void ValidNumericValue()
		{
			if (NumericValidation)
			{
				if (string.IsNullOrEmpty(Text))
				{
					Text = DefaultNumericValue;
				}
				var result = double.NaN;
				// The current culture is tried first, then the invariant culture. For example,
				// with DecimalNumber 2 and an en-US culture, "1234.5" becomes "1,234.50".
				if (!string.IsNullOrEmpty(Text) && (double.TryParse(Text, out result) || double.TryParse(Text, NumberStyles.Any, CultureInfo.InvariantCulture, out result)))
				{
					// A null DecimalNumber gives plain "N", which uses the current culture's default
					// decimal count. The output includes group separators from that culture, which
					// the validation parses with the same culture.
					Text = result.ToString("N" + (DecimalNumber?.ToString() ?? string.Empty), CultureInfo.CurrentCulture);
				}
			}
		}
		#endregion
	}
}
