/*
 * Shows a popup where the user types a new password twice. A caller awaits WaitResult, which gets
 * the password once both entries match and pass IsPasswordSafe, or null when the popup is closed.
 * The text-changed handlers raise notifications for the computed validity flags so the bindings
 * refresh.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Utils;
using BatMobile.Services;
using SolbeRia.PCL.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Skeleton.Users.Edition
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PasswordEditPopup : TemplatedPopupPage
	{
		/// <summary>
		/// Created by WaitResult. It is still null before that call, so a close or validation
		/// before then delivers no result.
		/// </summary>
		private TaskCompletionSource<string> _tcsSelection;
		private string _mainPassword;
		private string _confirmPassword;

		#region View

		public string MainPassword
		{
			get => _mainPassword;
			set
			{
				_mainPassword = value;
				OnPropertyChanged();
			}
		}
		public string ConfirmPassword
		{
			get => _confirmPassword;
			set
			{
				_confirmPassword = value;
				OnPropertyChanged();
			}
		}


		/// <summary>
		/// Recomputed on each read, and its setter-less value is refreshed only by the explicit
		/// notifications in the text-changed handlers.
		/// </summary>
		public bool IsMainPasswordValid => IsPasswordSafe(MainPassword);
		/// <summary>
		/// A matching confirmation of a weak password still counts as invalid.
		/// </summary>
		public bool IsConfirmPasswordValid => IsMainPasswordValid && String.Equals(ConfirmPassword, MainPassword);

		#endregion

		#region Command

		public MutexAsyncCommand CloseCommand { get; set; }
		public MutexAsyncCommand ValidateMainPasswordCommand { get; set; }
		public MutexAsyncCommand ValidateCommand { get; set; }

		#endregion

		public PasswordEditPopup()
		{
			CloseCommand = new MutexAsyncCommand(Close);
			ValidateMainPasswordCommand = new MutexAsyncCommand(ValidateMainPassword);
			ValidateCommand = new MutexAsyncCommand(Validate);
			InitializeComponent();
		}

		private async Task Close()
		{
			await DisplayPopupService.Instance.ClosePopupAsync(this);
			// TrySetResult does nothing if the source was already completed.
			_tcsSelection?.TrySetResult(null);
		}

		private async Task ValidateMainPassword(object arg)
		{
			if (IsPasswordSafe(MainPassword))
			{
				ConfirmPasswordEntry.Focus();
			}
			else
			{
				await MainPassworFaultyText.ShakeIt();
			}
		}

		private async Task Validate(object arg)
		{
			// The checks run in order. When the password is weak, only the main error text shakes,
			// even if the confirmation also differs.
			if (String.Equals(MainPassword, ConfirmPassword) && IsPasswordSafe(MainPassword))
			{
				await DisplayPopupService.Instance.ClosePopupAsync(this);
				_tcsSelection?.TrySetResult(MainPassword);
			}
			else if (!IsPasswordSafe(MainPassword))
			{
				await MainPassworFaultyText.ShakeIt();
			}
			else if (!String.Equals(MainPassword, ConfirmPassword))
			{
				await ConfirmPassworFaultyText.ShakeIt();
			}
		}

		private void MainPasswordChanged(object sender, TextChangedEventArgs e)
		{
			OnPropertyChanged(nameof(IsMainPasswordValid));
			OnPropertyChanged(nameof(IsConfirmPasswordValid));
		}

		private void ConfirmPasswordChanged(object sender, TextChangedEventArgs e)
		{
			OnPropertyChanged(nameof(IsConfirmPasswordValid));
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true stops the platform's own back handling. Close is started without
			// being awaited.
			Close();
			return true;
		}

		protected override bool OnBackgroundClicked()
		{
			return base.OnBackButtonPressed();
		}

		/// <summary>
		/// Null or under 8 characters returns false. "abcdefg1" fails the uppercase check.
		/// "Abcdef1!" fails at the diacritics check or the letters-and-digits check because of '!'.
		/// </summary>
		public static bool IsPasswordSafe(string password)
		{
			// le mot de passe doit avoir au moins 8 charactères
			if (password != null && password.Length >= 8)
			{
				// le mot de passe doit contenir au moins une majuscule
				if (password.Any(char.IsUpper))
				{
					// le mot de passe doit contenir au moins un chiffre
					if (password.Any(char.IsNumber))
					{
						// le mot de passe ne doit pas contenir d'accent
						if (!password.ContainsDiacritics())
						{
							// le mot de passe ne doit contenir que des lettres et des chiffres
							return password.All(char.IsLetterOrDigit);
						}
					}
				}
			}

			return false;
		}

		public async Task<string> WaitResult()
		{
			// Replaces any earlier source, so call it before the user can close or validate.
			_tcsSelection = new TaskCompletionSource<string>();
			return await _tcsSelection.Task;
		}
	}
}
