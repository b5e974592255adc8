/*
 * Wraps a Gestionnaire model in a professional client view model, giving typed access to it,
 * copying another instance's professional data in place, and building an independent duplicate.
 */
using BatMobile.Site.Clients;

namespace BatMobile.Site.Decoupage.Model.Infos
{
    public class GestionnaireViewModel : ProfessionalClientViewModelBase
    {
        public Gestionnaire GestionnaireModel
        {
            // Uses an as-cast, so this yields null when Model is not a Gestionnaire.
            get => Model as Gestionnaire;
        }
        public GestionnaireViewModel(Gestionnaire gestionnaire, PlanModel plan, IAccessService accessService) : base(gestionnaire, plan, accessService)
        {
        }

        public void Copy(GestionnaireViewModel client)
        {
            ProfessionalModel.Copy(client.ProfessionalModel);
            // Raises the change notification once the copy has finished; Status is not copied.
            OnValuesChanged();
        }
        /// <summary>
        /// The clone gets a cloned model but shares the same plan and access service, and its
        /// Status is set explicitly to Gestionnaire.
        /// </summary>
        public GestionnaireViewModel Clone() => new GestionnaireViewModel(GestionnaireModel.Clone(), _plan, _accessService)
        {
            Status = ContactStatus.Gestionnaire
        };
    }
}
