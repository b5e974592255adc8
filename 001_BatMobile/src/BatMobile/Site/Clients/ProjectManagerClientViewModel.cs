/*
 * View model for a project manager client. Its status is always the project manager status, and no
 * plan is given to the base class.
 */
using BatMobile.Site.Decoupage.Model.Infos;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Clients
{
    public class ProjectManagerClientViewModel : ProfessionalClientViewModelBase, ICopyable<ProjectManagerClientViewModel>
    {
        public ProjectManagerClient ProjectManagerClientModel { get { return Model as ProjectManagerClient; } }

        public override ContactStatus Status
        {
            get { return ContactStatus.ProjectManager; }
        }

        /// <summary>
        /// Passes a null plan, so the affectations view model built by the base class receives
        /// none.
        /// </summary>
        public ProjectManagerClientViewModel(ProjectManagerClient model, IAccessService accessService) : base(model, null, accessService) { }

        public void Copy(ProjectManagerClientViewModel client)
        {
            base.Copy(client);
        }
    }
}
