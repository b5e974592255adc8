/*
 * Wraps a Contact for binding, exposing its phone numbers read-only and a command that places a
 * call through ContactService.
 */
using BatMobile.Services;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Referentiel.Contact
{
    public class ContactViewModel : ObservableObject
    {
        public Contact Model
        {
            get;
            set;
        }

        public string Telephone
        {
            // Reads Model on every get, so Model must be set before binding; no change
            // notification is raised.
            get => Model.Telephone;
        }


        public string Mobile
        {
            get => Model.Mobile;
        }

        public MutexAsyncCommand CallContactCommand
        {
            get;
            set;
        }

        public ContactViewModel(Contact contact)
        {
            Model = contact;

            // The number to dial is the command parameter, not a value taken from Model.
            CallContactCommand = new MutexAsyncCommand<string>(async (n) =>
            {
                await ContactService.PhoneCall(n);
            });
        }
    }
}
