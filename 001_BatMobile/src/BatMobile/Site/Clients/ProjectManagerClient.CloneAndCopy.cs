/*
 * Gives project manager clients cloning and copying. Both go through the ProfessionalClient copy,
 * so the base fields and the company name are all carried over.
 */
using Newtonsoft.Json;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Clients
{
    public partial class ProjectManagerClient : ProfessionalClient, ICloneable<ProjectManagerClient>, ICopyable<ProjectManagerClient>
    {
        public ProjectManagerClient() { }

        public ProjectManagerClient(string id) : base(id) { }

        /// <summary>
        /// Same Id on the clone, so edits to it can later be copied back onto the same contact.
        /// </summary>
        public ProjectManagerClient Clone()
        {
            ProjectManagerClient projectManager = new ProjectManagerClient(Id);
            projectManager.Copy(this);
            return projectManager;
        }

        public void Copy(ProjectManagerClient otherClient)
        {
            base.Copy(otherClient);
        }
    }
}
