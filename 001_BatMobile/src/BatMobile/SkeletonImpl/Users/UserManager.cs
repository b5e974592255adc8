/*
 * Provides a command that opens the edition page for the session's current user, enabled only
 * while editing is allowed.
 */
using BatMobile.Skeleton;
using BatMobile.SkeletonImpl.Users.Edition;
using SolbeRia.XForms.SDK.Utils;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.SkeletonImpl.Users
{
    public class UserManager
    {
        private IUserContext _userContext;

        public MutexAsyncCommand OpenUserEditionCommand { get; set; }

        public UserManager(IUserContext userContext)
        {
            if (userContext == null)
            {
                throw new System.ArgumentNullException("User context must not be null.");
            }

            _userContext = userContext;

            OpenUserEditionCommand = new MutexAsyncCommand(OpenUserEditionAsync, CanEditUser);
        }

        bool CanEditUser()
        {
            // Requires a session with a current user, a session that is not a demo, and permission
            // from the injected user context.
            return Session?.CurrentUser != null && !Session.IsDemoSession && _userContext.CanEditUser();
        }

        public async System.Threading.Tasks.Task OpenUserEditionAsync()
        {
            // Checked again because this public method can also be called without going through
            // the command.
            if (!CanEditUser()) return;
            
            UserEditionViewModel viewModel = new UserEditionViewModel(Session.CurrentUser);
            await AppViewModel.Instance.NavigateAsync(new UserEditionPage(viewModel));
        }
    }
}
