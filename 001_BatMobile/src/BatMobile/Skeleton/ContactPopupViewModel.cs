/*
 * Backs the contact popup by building its commands and the list of contact items that the popup
 * binds to. Each item pairs an icon string, a label and the command it runs, wrapped in
 * MutexAsyncCommand. The website item stays in the list on every platform, but its command cannot
 * run on iOS. The mail item's label differs on Android. The server diagnostic item is added only
 * outside demo sessions. The actions open a browser, compose an email, start a phone call or push
 * the diagnostic popup, and show an error message through ApplicationServices.Messager when
 * dialing fails.
 */
using BatMobile;
using BatMobile.Resources;
using BatMobile.Services;
using BatMobile.Support.ServerDiagnostic;
using SolbeRia.XForms.SDK.Services;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BatMobile.Skeleton
{
    public class ContactPopupViewModel : ObservableObject
    {
        #region Commands

        public MutexAsyncCommand ClosePopupCommand { get; set; }
        public MutexAsyncCommand OpenWebSiteAndroidCommand { get; protected set; }
        public MutexAsyncCommand OpenWebSiteCommand { get; protected set; }
        public MutexAsyncCommand MailContactCommand { get; set; }
        public MutexAsyncCommand PhoneContactCommand { get; set; }
        public MutexAsyncCommand OpenServerDiagnosticPopupCommand { get; set; }

        #endregion Commands

        #region Properties

        public ObservableCollection<ContactItemViewModel> ContactActions { get; set; }

        #endregion Properties

        #region Constructeur

        public ContactPopupViewModel(string username = null, string password = null)
        {
            // Closing uses CloseAllPopupAsync, so any popup stacked above this one, such as the
            // diagnostic popup, closes too.
            ClosePopupCommand = new MutexAsyncCommand(CloseAsync);

            // The can-execute check rules out iOS; the item is still listed, but its command is
            // disabled there.
            OpenWebSiteAndroidCommand = new MutexAsyncCommand(async () => 
            {
                // The settings lookup falls back to an empty string, so a missing website setting
                // opens an empty address.
                await Tools.OpenInBrowser(AppSettingsManager.Settings[AppSetting.WebSite, ""]);
            }, () => Device.RuntimePlatform != Device.iOS);
            OpenWebSiteCommand = new MutexAsyncCommand(async () => 
            {
                await Tools.OpenInBrowser(EnvironmentStrings.OnlineSupportHome);
            });
            MailContactCommand = new MutexAsyncCommand(MailContactAsync);
            PhoneContactCommand = new MutexAsyncCommand(PhoneContactAsync);
            OpenServerDiagnosticPopupCommand = new MutexAsyncCommand(OpenServerDiagnosticPopupAsync);

            // init observable
            ObservableCollection<ContactItemViewModel> collection = new ObservableCollection<ContactItemViewModel>();
            // The collection's order is the order of the items: support, website, mail, phone,
            // then diagnostic when it is added.
            collection.Add(new ContactItemViewModel(char.ConvertFromUtf32(0xF0AC), Wording.Skeleton.contactSupport, OpenWebSiteCommand));
            collection.Add(new ContactItemViewModel(char.ConvertFromUtf32(0xF0AC), Wording.Skeleton.contactWebsite, OpenWebSiteAndroidCommand));
            collection.Add(new ContactItemViewModel(char.ConvertFromUtf32(0xF0E0), Device.RuntimePlatform == Device.Android ? Wording.Skeleton.contactCommercial : Wording.Skeleton.contactUs, MailContactCommand));
            collection.Add(new ContactItemViewModel(char.ConvertFromUtf32(0xF095), Wording.Skeleton.contactPhone, PhoneContactCommand));
            ContactActions = collection;
            // A null session counts as not demo, so the diagnostic item is added before sign-in.
            if (ApplicationServices.Session?.IsDemoSession != true)
            {
                ContactActions.Add(new ContactItemViewModel(char.ConvertFromUtf32(0xF233), Wording.Business.serverDiagnostic, OpenServerDiagnosticPopupCommand));
            }
        }

        #endregion Constructeur
        
        #region Commandes
        
        private async Task CloseAsync()
        {
            await DisplayPopupService.Instance.CloseAllPopupAsync();
        }

        private async Task OpenServerDiagnosticPopupAsync()
        {
            await DisplayPopupService.Instance.PushPopupAsync(new ServerDiagnosticPopup(new ServerDiagnosticViewModel()));
        }

        private async Task MailContactAsync()
        {
            // A missing contact mail setting gives an empty recipient; the subject is empty and
            // the body starts with blank lines before the footer.
            await ContactService.SendMail(AppSettingsManager.Settings[AppSetting.ContactMail, ""], "", "\n\n\n Powered by " + Wording.General.appTitle + " Mobile");
        }

        private async Task PhoneContactAsync()
        {
            try
            {
                // PhoneDialer.Open throws FeatureNotSupportedException on devices that cannot
                // dial, which gets its own message; any other failure gets the generic error.
                PhoneDialer.Open("+33 0 00 00 00 00");
            }
            catch (FeatureNotSupportedException)
            {
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.phoneCallError, Wording.Skeleton.ok);
            }
            catch (System.Exception)
            {
                await ApplicationServices.Messager.MessageAsync(Wording.Skeleton.error, Wording.Business.unexpectedError, Wording.Skeleton.ok);
            }
        }
        
        #endregion
    }
}
