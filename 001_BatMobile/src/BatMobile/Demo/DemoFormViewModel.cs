#region API

using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using BatMobile.SDK.Controls.Notification;
using BatMobile.CouchDB.Exceptions;
using SolbeRia.XForms.SDK.Utils;
using Tools = SolbeRia.XForms.SDK.Utils.Tools;
using BatMobile.Skeleton;
using BatMobile.SDK.Loc;
using BatMobile.Synchronization.Services;
using BatMobile.Wording;
#endregion

namespace BatMobile.Demo
{
    /// <summary>
    /// Modal view type.
    /// </summary>
    public class DemoFormViewModel : DemoViewModelBase
    {
        #region Variables

        /// <summary>
        /// The is valid email (should really stop making those fake private props).
        /// </summary>
        bool _isValidEmail;

        /// <summary>
        /// The sending indicator.
        /// </summary>
        bool _sendingInfos;

        /// <summary>
        /// The contact information
        /// </summary>
        DemoContactInfos _demoContactInfos;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance is valid email.
        /// </summary>
        /// <value><c>true</c> if this instance is valid email; otherwise, <c>false</c>.</value>
        public bool IsValidEmail
        {
            get => _isValidEmail; set
            {
                _isValidEmail = value;
                OnPropertyChanged(nameof(IsValidEmail));
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            // LoadAsync must complete before these properties are read or set. Until then
            // _demoContactInfos is null, and every getter and setter except IsSent's getter
            // dereferences it.
            get => _demoContactInfos.Name; set
            {
                _demoContactInfos.Name = value;
                OnPropertyChanged(nameof(Name));
                // Re-evaluates CanSendInfos so the send command is enabled or disabled as each
                // field is edited.
                SendFormInfosCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets the name of the first.
        /// </summary>
        /// <value>The name of the first.</value>
        public string FirstName
        {
            get => _demoContactInfos.FirstName; set
            {
                _demoContactInfos.FirstName = value;
                OnPropertyChanged(nameof(FirstName));
                SendFormInfosCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        /// <value>The phone number.</value>
        public string PhoneNumber
        {
            get => _demoContactInfos.Telephone; set
            {
                _demoContactInfos.Telephone = value;
                OnPropertyChanged(nameof(PhoneNumber));
                SendFormInfosCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>The email.</value>
        public string Email
        {
            get => _demoContactInfos.Mail; set
            {
                _demoContactInfos.Mail = value;
                // IsValidEmail is set before ChangeCanExecute runs, so CanSendInfos sees the
                // validity of the new value.
                IsValidEmail = Tools.CheckEmailAddress(value);
                OnPropertyChanged(nameof(Email));
                SendFormInfosCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>The country.</value>
        public string Country
        {
            get => _demoContactInfos.Country; set
            {
                _demoContactInfos.Country = value;
                OnPropertyChanged(nameof(Country));
                SendFormInfosCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets the country code.
        /// </summary>
        /// <value>The country code.</value>
        public string CountryCode
        {
            get => _demoContactInfos.CountryCode; set
            {
                _demoContactInfos.CountryCode = value;
                // Prefixes a plus sign: "33" is stored as "+33", while "+33" is kept as is. Null
                // or empty values stay unchanged, and sending falls back to "+33". There is no
                // ChangeCanExecute here because CanSendInfos ignores the country code.
                if (!string.IsNullOrEmpty(value) && !value.StartsWith("+")) {
                    _demoContactInfos.CountryCode = "+" + _demoContactInfos.CountryCode;
                }
                OnPropertyChanged(nameof(CountryCode));
            }
        }

        /// <summary>
        /// Gets or sets the company.
        /// </summary>
        /// <value>The company.</value>
        public string Company
        {
            get => _demoContactInfos.Company; set
            {
                _demoContactInfos.Company = value;
                OnPropertyChanged(nameof(Company));
                SendFormInfosCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is agree.
        /// </summary>
        /// <value><c>true</c> if this instance is agree; otherwise, <c>false</c>.</value>
        public bool IsAgree
        {
            get => _demoContactInfos.IsAgree; set
            {
                _demoContactInfos.IsAgree = value;
                OnPropertyChanged(nameof(IsAgree));
                SendFormInfosCommand?.ChangeCanExecute();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is sent.
        /// </summary>
        /// <value><c>true</c> if this instance is sent; otherwise, <c>false</c>.</value>
        public bool IsSent
        {
            // The null check lets IsSent be read before LoadAsync and report false. The setter
            // still needs loaded infos.
            get => _demoContactInfos?.IsSent ?? false;
            set
            {
                _demoContactInfos.IsSent = value;
                OnPropertyChanged(nameof(IsSent));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether sending indicator is displayed.
        /// </summary>
        /// <value><c>true</c> if sending indicator is displayed; otherwise, <c>false</c>.</value>
        public bool SendingInfos
        {
            get => _sendingInfos;
            set
            {
                _sendingInfos = value;
                OnPropertyChanged(nameof(SendingInfos));
            }
        }

        /// <summary>
        /// Gets the switch is agree command.
        /// </summary>
        /// <value>The switch is agree command.</value>
        public Command SwitchIsAgreeCommand { get; protected set; }

        /// <summary>
        /// Gets or sets the send form information.
        /// </summary>
        /// <value>The send form information.</value>
        public MutexAsyncCommand SendFormInfosCommand { get; set; }

        /// <summary>
        /// Gets or sets the cancel action.
        /// </summary>
        /// <value>The cancel action.</value>
        public MutexAsyncCommand ClosePopupCommand { get; set; }

        /// <summary>
        /// Gets the open rgpd command.
        /// </summary>
        /// <value>The open rgpd command.</value>
        public MutexAsyncCommand<string> OpenRGPDCommand { get; protected set; }

        #endregion

        #region Con-Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DemoFormViewModel"/> class.
        /// </summary>
        public DemoFormViewModel(MutexAsyncCommand closePopupCommand)
        {
            SendFormInfosCommand = new MutexAsyncCommand(SendFormInfosAsync, CanSendInfos);
            SwitchIsAgreeCommand = new Command(() => IsAgree = !IsAgree);
            ClosePopupCommand = closePopupCommand;
            // The URL is opened only when not running on iOS. On iOS the command can never
            // execute.
            OpenRGPDCommand = new MutexAsyncCommand<string>((url) => Tools.OpenInBrowser(url), s => Device.RuntimePlatform != Device.iOS);
        }
        #endregion

        #region

        /// <summary>
        /// Sends the form information asynchronous.
        /// </summary>
        /// <returns></returns>
        async Task SendFormInfosAsync()
        {
            // If the form was already sent, the user must confirm before it is sent again.
            // Cancelling returns without sending.
            if (IsSent && !(await AppViewModel.Instance.MessageAsync(
                  string.Empty, Wording.Skeleton.demoFormAlreadySentValidation, Wording.Skeleton.ok, Wording.Skeleton.cancel)))
                return;
            // 0 means success, 1 means the connection failed, and 2 means any other exception.
            // Notifications are awaited after the try block rather than inside the catch blocks.
            int error = 0;
            try {
                SendingInfos = true;
                var marketingContactService = new MarketingContactService();
                // A new DemoContactInfos is built with isSent false, so the stored instance is not
                // what is sent. The from field joins the app name, version string and platform
                // with spaces.
                await marketingContactService.SendMarketingContactInfosAsync(
                    new DemoContactInfos(
                        name: Name,
                        firstName: FirstName,
                        company: Company,
                        language: Translator.Language,
                        mail: Email,
                        telephone: PhoneNumber,
                        country: Country,
                        countryCode: string.IsNullOrEmpty(CountryCode) ? "+33" : CountryCode,
                        source: (ApplicationServices.AppName + " " + AppInfo.VersionString + " " + DeviceInfo.Platform.ToString()),
                        isAgree: IsAgree,
                        isSent: false
                    ));
            }
            catch (ConnectionFailedException) {
                error = 1;
            }
            catch (Exception) {
                error = 2;
            }
            switch (error) {
                case 1:
                    await NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.demoFormNoConnection, NotificationMode.Failure, 4000);
                    SendingInfos = false;
                    break;
                case 2:
                    await NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.demoFormError, NotificationMode.Failure, 4000);
                    SendingInfos = false;
                    break;
                default:
                    // IsSent is set before saving, so the stored infos record that the form was
                    // sent. This is what later suppresses the popup.
                    IsSent = true;
                    await SaveContactInfos();
                    SendingInfos = false;
                    // Closes with toPostpone left false, so no new display is scheduled after a
                    // successful send.
                    await ApplicationServices.DemoHelper.CloseDemoPopup();
                    await NotificationPopup.LaunchNewNotificationAsync(Wording.Skeleton.demoFormSuccess, NotificationMode.Success, 4000);
                    break;
            }
        }

        /// <summary>
        /// Determines whether this instance [can send infos].
        /// </summary>
        /// <returns><c>true</c> if this instance [can send infos]; otherwise, <c>false</c>.</returns>
        public bool CanSendInfos()
        {
            // Every field except the country code must be non-empty, the email must also pass
            // validation, and consent is required. Whitespace-only text counts as filled.
            bool nameFilled = !string.IsNullOrEmpty(Name);
            bool firstNameFilled = !string.IsNullOrEmpty(FirstName);
            bool companyFilled = !string.IsNullOrEmpty(Company);
            bool mailFilled = !string.IsNullOrEmpty(Email) && IsValidEmail;
            bool phoneNumberFilled = !string.IsNullOrEmpty(PhoneNumber);
            bool countryFilled = !string.IsNullOrEmpty(Country);
            bool agreement = IsAgree;
            return nameFilled && firstNameFilled && companyFilled && mailFilled && phoneNumberFilled && countryFilled && agreement;
        }


        /// <summary>
        /// Loads the asynchronous.
        /// </summary>
        /// <returns></returns>
        public async Task LoadAsync()
        {
            // Loads the stored infos or creates new ones. Every property except IsSent depends on
            // this having completed.
            _demoContactInfos = await DemoContactInfos.GetOrCreateCurrentDemoInfosAsync();
        }

        /// <summary>
        /// Saves the contact infos.
        /// </summary>
        /// <returns></returns>
        public async Task SaveContactInfos()
        {
            await _demoContactInfos.Save();
        }
        #endregion
    }
}
