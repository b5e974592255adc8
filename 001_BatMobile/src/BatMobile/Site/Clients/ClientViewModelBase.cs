/*
 * Wraps a ClientBase model for data binding. Each editable property reads and writes straight
 * through to Model, then raises change notification for itself and for the display properties
 * computed from it, such as Identite, ContactString, DatesString and the availability flags.
 * Subclasses fix Status and extend OnValuesChanged. Copy pulls another view model's model data in
 * and then re-raises every property so bound views refresh. The call, SMS and mail commands hand
 * the current Telephone or Email to ContactService.
 */
using System;
using BatMobile.Referentiel.Contact;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using BatMobile.Services;
using System.Threading.Tasks;
using BatMobile.Site.Decoupage.Model.Infos;
using System.Collections.Generic;
using BatMobile.Skeleton;
using System.Windows.Input;

namespace BatMobile.Site.Clients
{
    public abstract class ClientViewModelBase : ObservableObject
    {
        /// <summary>
        /// Shared, static choices for the civility picker; any other text typed in is kept by the
        /// Civilite setter as free text.
        /// </summary>
        public static List<string> AvailableCivilite = new List<string>() { Wording.Business.civiliteM, Wording.Business.civiliteMme, Wording.Business.civiliteMAndMme };

        /// <summary>
        /// Backing store for the base Status; subclasses that override the getter with a fixed
        /// value ignore it.
        /// </summary>
        private ContactStatus _status;

        public ClientBase Model { get; set; }

        public string Civilite
        {
            get { return Model.GetCivilite(); }
            // Clears the free-text civility first so a stale value never survives, converts the
            // text to the enum, and keeps the raw text only when it maps to Other. Identite is
            // raised too because it is built from the civility.
            set
            {
                Model.CiviliteString = string.Empty;
                Model.Civilite = value.StringToCivilite();
                if (Model.Civilite == ContactCivilite.Other)
                    Model.CiviliteString = value;
                OnPropertyChanged(nameof(Civilite));
                OnPropertyChanged(nameof(Identite));
            }
        }

        public string Identite
        {
            get { return Model.Identite; }
        }

        public string Nom
        {
            get { return Model.Nom; }
            set
            {
                Model.Nom = value;
                OnPropertyChanged(nameof(Nom));
                OnPropertyChanged(nameof(Identite));
            }
        }

        public string Prenom
        {
            get { return Model.Prenom; }
            set
            {
                Model.Prenom = value;
                OnPropertyChanged(nameof(Prenom));
                OnPropertyChanged(nameof(Identite));
            }
        }

        /// <summary>
        /// Virtual so each concrete client view model can report a fixed status instead of this
        /// stored one.
        /// </summary>
        public virtual ContactStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }

        /// <summary>
        /// Joins the model's identity with the status text, which depends on the residence context
        /// given at construction.
        /// </summary>
        public virtual string Presentation
        {
            get { return Model.Identite + ", " + Status.StatusToString(_typeResidenceContext); }
        }

        public string Telephone
        {
            get { return Model.Telephone; }
            // Besides Telephone, raises every property read from it so the availability flags and
            // the combined contact text update together.
            set
            {
                Model.Telephone = value;
                OnPropertyChanged(nameof(Telephone));
                OnPropertyChanged(nameof(IsTelephoneAvailable));
                OnPropertyChanged(nameof(NoInfoAvailable));
                OnPropertyChanged(nameof(ContactString));
            }
        }

        public string Adresse
        {
            get { return Model.Adresse; }
            set
            {
                Model.Adresse = value;
                OnPropertyChanged(nameof(Adresse));
            }
        }

        public string Email
        {
            get { return Model.Email; }
            set
            {
                Model.Email = value;
                OnPropertyChanged(nameof(Email));
                OnPropertyChanged(nameof(IsMailAvailable));
                OnPropertyChanged(nameof(NoInfoAvailable));
                OnPropertyChanged(nameof(ContactString));
            }
        }

        public string Observations
        {
            get { return Model.Observations; }
            set
            {
                Model.Observations = value;
                OnPropertyChanged(nameof(Observations));
            }
        }

        public DateTime? DateEntree
        {
            get { return Model.DateEntree; }
            // Only acts on a real change. A null value is stored as
            // ApplicationServices.NO_DATE_SELECTED, so afterwards the getter returns that marker
            // and not null, which is why DateEntreeNotEmpty checks for both.
            set
            {
                if (Model.DateEntree != value)
                {
                    Model.DateEntree = value ?? ApplicationServices.NO_DATE_SELECTED;
                    OnPropertyChanged(nameof(DateEntree));
                    OnPropertyChanged(nameof(DateEntreeNotEmpty));
                    OnPropertyChanged(nameof(DatesString));
                }
            }
        }

        /// <summary>
        /// False when the date is null or equals the no-date marker; DatesString relies on this to
        /// print "-" instead of the marker.
        /// </summary>
        public bool DateEntreeNotEmpty { get { return DateEntree.HasValue && DateEntree.Value != ApplicationServices.NO_DATE_SELECTED; } }

        public DateTime? DateSortie
        {
            get { return Model.DateSortie; }
            // Same rule as DateEntree: only a changed value is written, and null is stored as the
            // no-date marker.
            set
            {
                if (Model.DateSortie != value)
                {
                    Model.DateSortie = value ?? ApplicationServices.NO_DATE_SELECTED;
                    OnPropertyChanged(nameof(DateSortie));
                    OnPropertyChanged(nameof(DateSortieNotEmpty));
                    OnPropertyChanged(nameof(DatesString));
                }
            }
        }

        public bool DateSortieNotEmpty { get { return DateSortie.HasValue && DateSortie.Value != ApplicationServices.NO_DATE_SELECTED; } }

        /// <summary>
        /// Two lines, entry then exit. Each shows the date in the current culture's short format
        /// ("d"), or "-" when the date is empty.
        /// </summary>
        public string DatesString { get { return Wording.Skeleton.entering + Wording.Skeleton.colon + (DateEntreeNotEmpty ? DateEntree.Value.ToString("d") : "-") + "\n" + Wording.Skeleton.exit + Wording.Skeleton.colon + (DateSortieNotEmpty ? DateSortie.Value.ToString("d") : "-"); } }

        public bool IsTelephoneAvailable => !string.IsNullOrEmpty(Telephone);

        public bool IsMailAvailable => !string.IsNullOrEmpty(Model.Email);

        /// <summary>
        /// True only when both phone and email are null or empty, letting the view show a
        /// placeholder.
        /// </summary>
        public bool NoInfoAvailable => (!IsMailAvailable && !IsTelephoneAvailable);

        /// <summary>
        /// With phone and email both set, this gives "phone\nemail". With no phone it is just the
        /// email, so there is no leading blank line.
        /// </summary>
        public string ContactString => Telephone + ((IsTelephoneAvailable) ? "\n" : string.Empty) + Email;

        public ICommand CallCommand { get; set; }

        public ICommand SMSCommand { get; set; }

        public ICommand MailCommand { get; set; }

        /// <summary>
        /// The residence context is stored before anything reads Presentation. The command lambdas
        /// read Telephone and Email when they run, so edits made after construction are used.
        /// </summary>
        protected ClientViewModelBase(ClientBase model, TypeResidence typeResidenceContext = TypeResidence.ResidencePrincipale)
        {
            _typeResidenceContext = typeResidenceContext;
            Model = model;
            CallCommand = new Command(async () => await ContactService.PhoneCall(Telephone));
            SMSCommand = new Command(async () => await ContactService.SendSMS(Telephone));
            MailCommand = new Command(async () => await ContactService.SendMail(Email));
        }

        /// <summary>
        /// Default load has nothing to fetch and returns an already completed task.
        /// </summary>
        public virtual Task LoadVMAsync() => Task.FromResult(true);

        /// <summary>
        /// Copies the other view model's model data into this view model's model. The model object
        /// itself is not replaced, so bindings on this view model stay attached, and
        /// OnValuesChanged then refreshes them.
        /// </summary>
        public void Copy(ClientViewModelBase client)
        {
            Model.Copy(client.Model);
            OnValuesChanged();
        }

        /// <summary>
        /// Raises every bindable value at once after a bulk change such as Copy. Subclasses
        /// override it to add their own properties, calling the base first.
        /// </summary>
        public virtual void OnValuesChanged()
        {
            OnPropertyChanged(nameof(Nom));
            OnPropertyChanged(nameof(Prenom));
            OnPropertyChanged(nameof(Telephone));
            OnPropertyChanged(nameof(Adresse));
            OnPropertyChanged(nameof(Email));
            OnPropertyChanged(nameof(ContactString));
            OnPropertyChanged(nameof(DatesString));
            OnPropertyChanged(nameof(Observations));
            OnPropertyChanged(nameof(Presentation));
            OnPropertyChanged(nameof(Identite));
            OnPropertyChanged(nameof(Civilite));
            OnPropertyChanged(nameof(DateEntree));
            OnPropertyChanged(nameof(DateEntreeNotEmpty));
            OnPropertyChanged(nameof(DateSortie));
            OnPropertyChanged(nameof(DateSortieNotEmpty));
            OnPropertyChanged(nameof(IsTelephoneAvailable));
            OnPropertyChanged(nameof(IsMailAvailable));
            OnPropertyChanged(nameof(NoInfoAvailable));
        }

        /// <summary>
        /// Residence context used by Presentation to word the status; it is set only in the
        /// constructor.
        /// </summary>
        protected TypeResidence _typeResidenceContext;
    }
}
