/*
 * Client model for the site split that adds cloning to ClientBase: Clone builds a new instance
 * with the same Id, then pulls the remaining state through ClientBase.Copy.
 */
using BatMobile.Site.Clients;
using BatMobile.SDK.Utils;

namespace BatMobile.Site.Decoupage.Model.Infos
{
    [System.Serializable]
    public class Client : ClientBase, ICloneable<Client>, ICopyable<Client>
    {
        public Client() { }

        public Client(string id) : base(id) { }

        public Client Clone()
        {
            Client client = new Client(this.Id);
            client.Copy(this);
            return client;
        }

        public void Copy(Client otherClient)
        {
            base.Copy(otherClient);
        }
    }
}
