/*
 * Runs a password-entry form. The main password is first checked locally for length, an uppercase
 * letter, a digit and allowed characters. Only when all of those pass is it sent to
 * PasswordValidationService, and the answer is kept in a nullable flag. A confirmation field must
 * match the main password exactly. The derived properties are computed on read, so each edit
 * raises change events for them and makes ValidateCommand re-check CanValidate. Confirming or
 * cancelling is passed on to the PasswordEditor that built this view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using BatMobile.Synchronization.Services.Users;
using SolbeRia.PCL.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.SkeletonImpl.Users.Edition
{
    public class PasswordEditionViewModel : ObservableObject
    {
        private readonly PasswordEditor _passwordEditor;

        private string _mainPassword;
        private string _confirmationPassword;
        /// <summary>
        /// Null means there is no server answer yet for the current main password; true or false is
        /// the answer for that text.
        /// </summary>
        private bool? _mainPasswordBlackListValid = null;
        private bool _mainPasswordBlackListValidationComputing = false;

        public string MainPassword
        {
            get => _mainPassword;
            set 
            { 
                _mainPassword = value; 
                // Drops the previous server answer so it can never validate the new text; the
                // refresh calls below raise the notification.
                _mainPasswordBlackListValid = null;
                OnPropertyChanged(nameof(MainPassword));
                
                RefreshMainPasswordProperties();
                // ConfirmationIsValid also depends on MainPassword, so the confirmation state must
                // be refreshed here too.
                RefreshConfirmationProperties();

                // For example, "Abcdefg1" (8 characters, upper A, digit 1) starts a request, but
                // "abcdefg1" does not; the task is not awaited.
                if (MainPasswordLocalValid)
                {
                    _ = ComputeServerValidationAsync();
                }
            }
        }

        public string ConfirmationPassword
        {
            get => _confirmationPassword;
            set
            { 
                _confirmationPassword = value;
                OnPropertyChanged(nameof(ConfirmationPassword));
                RefreshConfirmationProperties();
            }
        }

        /// <summary>
        /// A null password gives null &gt;= 8, which evaluates to false.
        /// </summary>
        public bool MainPasswordLengthValid => MainPassword?.Length >= 8;

        public bool MainPasswordUpperValid => MainPassword?.Any(c => char.IsUpper(c)) ?? false;

        public bool MainPasswordNumberValid => MainPassword?.Any(c => char.IsNumber(c)) ?? false;

        private static readonly HashSet<char> _forbiddenChars = new HashSet<char>() { '¨', '¶', 'Δ', '©', 'π', 'Π', '™', '®' };

        /// <summary>
        /// The == true check turns a null password into false, and the &amp;&amp; then skips
        /// ContainsDiacritics so it is never called on null.
        /// </summary>
        public bool MainPasswordCharactersValid => MainPassword?.All(c => !_forbiddenChars.Contains(c)) == true && !MainPassword.ContainsDiacritics();

        public bool? MainPasswordBlackListValid
        {
            get => _mainPasswordBlackListValid;
            set
            {
                _mainPasswordBlackListValid = value;
                OnPropertyChanged(nameof(MainPasswordBlackListValid));

                RefreshMainPasswordProperties();
            }
        }

        public bool MainPasswordBlackListValidationComputing
        {
            get => _mainPasswordBlackListValidationComputing;
            set
            {
                _mainPasswordBlackListValidationComputing = value;
                OnPropertyChanged(nameof(MainPasswordBlackListValidationComputing));

                // Starting a check clears any earlier answer, so MainPasswordValid stays false
                // until the new answer arrives.
                if (_mainPasswordBlackListValidationComputing)
                {
                    _mainPasswordBlackListValid = null;
                }

                RefreshMainPasswordProperties();
            }
        }

        /// <summary>
        /// An unknown (null) server answer counts as invalid.
        /// </summary>
        public bool MainPasswordValid => MainPasswordLocalValid && (MainPasswordBlackListValid ?? false) && !MainPasswordBlackListValidationComputing;

        public bool MainPasswordLocalValid => MainPasswordLengthValid && MainPasswordUpperValid && MainPasswordNumberValid && MainPasswordCharactersValid;

        public bool MainPasswordErrorMessageVisible => !string.IsNullOrEmpty(MainPassword);

        public bool ConfirmationIsValid => MainPasswordValid && string.Equals(ConfirmationPassword, MainPassword);

        public bool ConfirmationErrorMessageVisible => !string.IsNullOrEmpty(ConfirmationPassword);

        public MutexAsyncCommand ValidateCommand { get; set; }
        public MutexAsyncCommand CancelCommand { get; set; }

        public PasswordEditionViewModel(PasswordEditor passwordEditor)
        {
            _passwordEditor = passwordEditor;

            ValidateCommand = new MutexAsyncCommand(ValidateAsync, CanValidate);
            CancelCommand = new MutexAsyncCommand(CancelAsync);
        }

        /// <summary>
        /// These properties have no setters, so their change events must be raised by hand;
        /// ChangeCanExecute makes the command query CanValidate again.
        /// </summary>
        protected void RefreshMainPasswordProperties()
        {
            OnPropertyChanged(nameof(MainPasswordLengthValid));
            OnPropertyChanged(nameof(MainPasswordUpperValid));
            OnPropertyChanged(nameof(MainPasswordNumberValid));
            OnPropertyChanged(nameof(MainPasswordCharactersValid));
            OnPropertyChanged(nameof(MainPasswordBlackListValid));
            OnPropertyChanged(nameof(MainPasswordValid));
            OnPropertyChanged(nameof(MainPasswordErrorMessageVisible));

            ValidateCommand?.ChangeCanExecute();
        }

        protected void RefreshConfirmationProperties()
        {
            OnPropertyChanged(nameof(ConfirmationIsValid));
            OnPropertyChanged(nameof(ConfirmationErrorMessageVisible));

            ValidateCommand?.ChangeCanExecute();
        }

        /// <summary>
        /// Runs one request per qualifying edit; an answer arriving after the password has changed
        /// again is discarded.
        /// </summary>
        protected async System.Threading.Tasks.Task ComputeServerValidationAsync()
        {
            // Captured before the await so the answer can be matched to the text it was computed
            // for.
            string password = MainPassword;
            MainPasswordBlackListValidationComputing = true;

            PasswordValidationService validationService = new PasswordValidationService();
            var result = await validationService.ValidatePasswordAsync(password);
            // The text changed while waiting, so this answer is discarded and neither flag is
            // updated.
            if (!string.Equals(password, MainPassword))
            {
                return;
            }
            // The result is stored before the computing flag is cleared; MainPasswordValid turns
            // true only once both are set.
            MainPasswordBlackListValid = result;

            MainPasswordBlackListValidationComputing = false;
        }

        protected async System.Threading.Tasks.Task CancelAsync()
        {
            await _passwordEditor.CancelAsync();
        }

        /// <summary>
        /// The editor closes the popup and completes the caller's pending task with this password.
        /// </summary>
        public async System.Threading.Tasks.Task ValidateAsync()
        {
            await _passwordEditor.ConfirmPasswordAsync(MainPassword);
        }

        public bool CanValidate()
        {
            return MainPasswordValid && ConfirmationIsValid;
        }
    }
}
