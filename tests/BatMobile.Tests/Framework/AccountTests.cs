/*
 * Drives the account screen end to end. From the signed-in sites page the test opens the user
 * edition page through the overflow menu, changes the password in its popup, edits the name and
 * mail, and goes back to save. A local server answers every call and logs each one except token
 * refreshes. The test can then check the exact requests and bodies the app sent, and that the
 * stored user afterwards carries what the server answered.
 */
using System.Collections.Generic;
using System.Linq;
using BatMobile.Database.Accessors;
using BatMobile.SDK.Controls.Notification;
using BatMobile.Services;
using BatMobile.SDK.Controls.PhotoGallery;
using BatMobile.Sites;
using BatMobile.Skeleton;
using BatMobile.SkeletonImpl.Users.Edition;
using Rg.Plugins.Popup.Services;
using Xunit;
using static BatMobile.Tests.AppTestHost;
using static BatMobile.Tests.Framework.FrameworkApp;

namespace BatMobile.Tests.Framework
{
    public class AccountTests : System.IDisposable
    {
        /// <summary>
        /// Each test ends by signing out and leaving the sign-in page unshown, so the next test
        /// starts from the same state.
        /// </summary>
        public void Dispose() => Leave();

        [Fact]
        public void MyAccount_ReloadsTheUser_SendsTheEditedNameAndTheNewPassword_KeepsTheServersUser() => AppTestHost.Run(async () =>
        {
            var page = await SignedInAsync();
            var sent = new List<string>();
            using (ServeOnline((request, body) =>
            {
                string path = request.Url.AbsolutePath;
                // Each log entry is the method, the path without the users service prefix, and the
                // body with all whitespace removed, so JSON formatting does not affect the
                // comparison.
                if (!path.EndsWith("/refresh")) lock (sent) sent.Add($"{request.HttpMethod} {path.Replace("/webservices/referentielservices/users/v2", "")} {System.Text.RegularExpressions.Regex.Replace(body, "\\s", "")}");
                if (path.EndsWith("/refresh")) return (200, "{\"access_token\":\"a1\",\"refresh_token\":\"r1\"}");
                if (path.EndsWith("/validatecredentials")) return (200, "{}");
                // A GET answers the name the page loads first; any other method answers the edited
                // name.
                string name = request.HttpMethod == "GET" ? "Bobby" : "Robert";
                return (200, $"{{\"id\":\"u1\",\"username\":\"bob\",\"userKey\":\"k-u1\",\"firstname\":\"{name}\",\"email\":\"bob@localhost\",\"spaceIds\":[\"s1\"],\"typeBySpace\":{{\"s1\":2}}}}");
            }, new List<string>()))
            {
                // Opens the overflow popup and taps the item showing this icon, which leads to the
                // user edition page.
                await TapOverflowItemAsync(page, "\uF406");
                await Until(() => Nav.CurrentPage is UserEditionPage);
                var accountPage = (UserEditionPage)Nav.CurrentPage;
                var account = (UserEditionViewModel)accountPage.ViewModel;
                // Waits for the reloaded user to arrive and the form to become editable before
                // reading the name.
                await Until(() => account.CanEdit);
                Assert.Equal("Bobby", account.FirstName);
                // The photo: the page's gallery on the view model's photos and commands.
                var gallery = Views(accountPage).OfType<PieceJointeGallery>().Single();
                Assert.Same(account.Photos, gallery.Items);
                Assert.Same(account.AddPhotoCommand, gallery.AddItemCommand);

                await TapOverflowItemAsync(accountPage, "\uF13E");
                await Until(() => PopupNavigation.Instance.PopupStack.OfType<PasswordEditPopup>().Any());
                var password = (PasswordEditionViewModel)PopupNavigation.Instance.PopupStack.OfType<PasswordEditPopup>().Single().BindingContext;
                // Both fields get the same password so the popup's validation can pass.
                password.MainPassword = password.ConfirmationPassword = "Secret12";
                await Until(() => password.CanValidate());
                await password.ValidateCommand.ExecuteAsync();
                // Waits for the validated password to reach the account page before the form is
                // saved.
                await Until(() => account.ModifyPasswordCommand.CanExecute(null));
                // The form can be saved once the mail is typed (IsValidEmail is false until then).
                (account.FirstName, account.Mail) = ("Robert", "robert@site.test");
                // Going back saves the edits; the test then waits for the sites page.
                await TapAsync(Bar(accountPage), b => b.Command == account.GoBackCommand);
                await Until(() => Nav.CurrentPage is SitesPage);
            }

            Assert.IsType<SitesPage>(Nav.CurrentPage);
            // The saved-changes notification is expected; closing all popups keeps it from
            // reaching later tests.
            await Until(() => PopupNavigation.Instance.PopupStack.OfType<NotificationPopup>().Any(n => n.Notification.Text == Wording.Skeleton.modificationsSaved));
            await DisplayPopupService.Instance.CloseAllPopupAsync();
            // Distinct folds repeated calls; the expected order is: read the user, check the
            // credentials, save the profile, then change the password.
            Assert.Equal(new[] { "GET /currentuser ", "PUT /validatecredentials {\"password\":\"Secret12\"}", "POST /currentuser {\"firstname\":\"Robert\",\"email\":\"robert@site.test\"}",
                "POST /currentuser/credentials {\"password\":\"Secret12\"}" }, sent.Distinct());
            // The locally stored current user carries the name from the server's answer.
            Assert.Equal("Robert", (await UsersAccessor.GetCurrentUserAsync()).FirstName);
        });
    }
}
