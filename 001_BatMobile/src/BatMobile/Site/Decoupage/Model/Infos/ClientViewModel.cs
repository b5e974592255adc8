/*
 * View model for a Client shown on a plan; cloning copies the underlying model through
 * Client.Clone and reuses the same plan, access service and residence-type context.
 */
using BatMobile.Site.Clients;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Decoupage.Model.Infos
{
    public class ClientViewModel : ClientFinalViewModelBase, ICopyable<ClientViewModel>
    {
        /// <summary>
        /// Null when the base Model is not a Client.
        /// </summary>
        public Client ClientModel => Model as Client;

        public ClientViewModel(Client model, PlanModel plan, IAccessService accessService, TypeResidence typeResidenceContext = TypeResidence.ResidencePrincipale) 
            : base(model, plan, accessService, typeResidenceContext) { }

        public void Copy(ClientViewModel client)
        {
            base.Copy(client);
        }

        /// <summary>
        /// The object initializer sets Status after the constructor has run, so the clone keeps
        /// this instance's Status.
        /// </summary>
        public ClientViewModel Clone() => new ClientViewModel(ClientModel.Clone(), _plan, _accessService, _typeResidenceContext)
        {
            Status = Status,
        };
    }
}
