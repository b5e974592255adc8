/*
 * Holds a client's civility, names, contact details, entry and exit dates and notes, as a base for
 * concrete client types. The id constructor puts every text field at an empty string and both
 * dates at NO_DATE_SELECTED, which is exactly the state IsEmpty reports as empty. Copy transfers
 * every field except Id, and Clone adds the Id on top. Equals matches on Id when both clients have
 * one, and on first and last name otherwise.
 */
using System;
using BatMobile.Referentiel.Contact;
using BatMobile.SDK.Utils;
using BatMobile.Skeleton;

namespace BatMobile.Site.Clients
{
    [Serializable]
    public abstract class ClientBase : ICopyable<ClientBase>
    {
        #region Public Properties
        public string Id { get; set; }
        public ContactCivilite Civilite { get; set; }
        public string CiviliteString { get; set; }
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public string Telephone { get; set; }
        public string Email { get; set; }
        public string Adresse { get; set; }
        public DateTime DateEntree { get; set; }
        public DateTime DateSortie { get; set; }
        public string Observations { get; set; }

        /// <summary>
        /// Joins the civility text, first name and last name with single spaces, so an empty
        /// civility leaves a leading space.
        /// </summary>
        public virtual string Identite => GetCivilite() + " " + Prenom + " " + Nom;
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every property at its default: strings null, dates DateTime.MinValue and Civilite
        /// at the enum's zero value.
        /// </summary>
        protected ClientBase()
        {
            
        }

        /// <summary>
        /// Strings start empty rather than null, so the name comparisons in Equals and
        /// IsEquivalentTo have an instance to call on.
        /// </summary>
        protected ClientBase(string id)
        {
            Id = id;
            CiviliteString = string.Empty;
            Nom = string.Empty;
            Prenom = string.Empty;
            Telephone = string.Empty;
            Email = string.Empty;
            Adresse = string.Empty;
            DateEntree = ApplicationServices.NO_DATE_SELECTED;
            DateSortie = ApplicationServices.NO_DATE_SELECTED;
            Observations = string.Empty;
        }

        /// <summary>
        /// Copy alone keeps this instance's Id, while Clone also takes the other's Id and so yields
        /// a full duplicate.
        /// </summary>
        public void Clone(ClientBase client)
        {
            Id = client.Id;
            Copy(client);
        }

        public void Copy(ClientBase otherClient)
        {
            Civilite = otherClient.Civilite;
            CiviliteString = otherClient.CiviliteString;
            Nom = otherClient.Nom;
            Prenom = otherClient.Prenom;
            Telephone = otherClient.Telephone;
            Email = otherClient.Email;
            Adresse = otherClient.Adresse;
            DateEntree = otherClient.DateEntree;
            DateSortie = otherClient.DateSortie;
            Observations = otherClient.Observations;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only the Other value uses the free-text CiviliteString; every other value is turned into
        /// text by the extension.
        /// </summary>
        public string GetCivilite() => Civilite == ContactCivilite.Other ? CiviliteString : ContactCiviliteExtensions.CiviliteToString(Civilite);

        /// <summary>
        /// Ignores Id and civility and compares the names ordinally, so case differences make two
        /// clients not equivalent.
        /// </summary>
        public bool IsEquivalentTo(ClientBase otherClient) => Prenom.Equals(otherClient.Prenom) && Nom.Equals(otherClient.Nom);

        /// <summary>
        /// Egalité de 2 clients par l'Id ou bien prenom et nom.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == this) return true;
            if (!(obj is ClientBase)) return false;

            var client = obj as ClientBase;
            // For example, ids "" and "42" with the same names give true, while ids "42" and "43"
            // give false even with the same names.
            if (string.IsNullOrEmpty(Id) || string.IsNullOrEmpty(client.Id))
            {
                return Prenom.Equals(client.Prenom) && Nom.Equals(client.Nom);
            }
            else
            {
                return Id.Equals(client.Id);
            }
        }

        public virtual bool IsEmpty()
        {
            // CiviliteString is tested with IsNullOrEmpty, so whitespace there makes the client
            // non-empty, unlike the other text fields.
            var isEmpty = Civilite == ContactCivilite.Nothing &&
                      string.IsNullOrEmpty(CiviliteString) &&
                      string.IsNullOrWhiteSpace(Nom) &&
                      string.IsNullOrWhiteSpace(Prenom) &&
                      string.IsNullOrWhiteSpace(Telephone) &&
                      string.IsNullOrWhiteSpace(Email) &&
                      string.IsNullOrWhiteSpace(Adresse) &&
                      DateEntree.Equals(ApplicationServices.NO_DATE_SELECTED) &&
                      DateSortie.Equals(ApplicationServices.NO_DATE_SELECTED) &&
                      string.IsNullOrWhiteSpace(Observations);

            return isEmpty;
        }
        #endregion
    }
}
