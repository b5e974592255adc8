/*
 * Plain serializable signatory record whose IsNeeded flag starts as true. Clone copies every field
 * into a new instance, and since the fields are strings or a bool, the copy shares nothing mutable
 * with the source.
 */
using Newtonsoft.Json;
using System;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Export.Options
{
    [Serializable]
    public class SignatoryDto
    {
        public string Id;

        public string Type;

        public string Entreprise;

        public string Contact;

        public string Email;

        public bool IsNeeded;

        public SignatoryDto()
        {
            IsNeeded = true;
        }

        public SignatoryDto Clone()
        {
            return new SignatoryDto
            {
                Id = this.Id,
                Type = this.Type,
                Entreprise = this.Entreprise,
                Contact = this.Contact,
                Email = this.Email,
                IsNeeded = this.IsNeeded
            };
        }
    }
}
