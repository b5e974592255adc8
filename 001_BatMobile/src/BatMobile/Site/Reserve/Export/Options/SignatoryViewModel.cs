/*
 * Wraps a SignatoryDto for data binding. Type, Contact and IsNeeded write through to the model and
 * raise change notifications, while CanBeHidden is state kept only in the view model.
 * ToggleIsNeededCommand flips IsNeeded through that same setter, so bindings refresh. UpdateModel
 * swaps the wrapped model and re-raises the three model-backed properties. Types is built once in
 * the constructor and is not rebuilt when the model changes.
 */
using SolbeRia.XForms.SDK.Utils;
using System.Collections.ObjectModel;
using BatMobile.Skeleton.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Export.Options
{
    public class SignatoryViewModel : ObservableObject
    {
        #region Fields.

        bool _canBeHidden;

        #endregion Fields.

        #region Properties.

        public SignatoryDto Model { get; private set; }

        public ObservableCollection<string> Types { get; set; }

        #region Proxies.

        /// <summary>
        /// True only when Types has two or more entries. No change notification is raised for it.
        /// </summary>
        public bool HasMultipleTypes
        {
            get { return Types.Count > 1; }
        }

        public string Type
        {
            get
            {
                return this.Model.Type;
            }
            set
            {
                this.Model.Type = value;
                this.OnPropertyChanged("Type");
            }
        }

        /// <summary>
        /// Contact reads and writes the model's Entreprise field, not its Contact field.
        /// </summary>
        public string Contact
        {
            get
            {
                return this.Model.Entreprise;
            }
            set
            {
                this.Model.Entreprise = value;
                this.OnPropertyChanged("Contact");
            }
        }

        public bool IsNeeded
        {
            get
            {
                return this.Model.IsNeeded;
            }
            set
            {
                this.Model.IsNeeded = value;
                this.OnPropertyChanged("IsNeeded");
            }
        }

        public bool CanBeHidden
        {
            get { return _canBeHidden; }
            set
            {
                _canBeHidden = value;
                OnPropertyChanged("CanBeHidden");
            }
        }

        public Command ToggleIsNeededCommand { get; set; }

        #endregion Proxies.

        #endregion Properties.

        #region Constructor.

        public SignatoryViewModel(SignatoryDto model)
        {
            this.Model = model;
            // model is dereferenced here, so a null model throws NullReferenceException in the
            // constructor.
            this.Types = new ObservableCollection<string>(model.Type.AsEnumerable());
            // The command goes through the IsNeeded property, so the model is updated and
            // "IsNeeded" is notified on each toggle.
            ToggleIsNeededCommand = new Command(() => IsNeeded = !IsNeeded);
        }

        #endregion Constructor.

        #region Public members

        public void UpdateModel(SignatoryDto model)
        {
            // Types and HasMultipleTypes still reflect the first model's Type after this swap.
            Model = model;

            this.OnPropertyChanged("Contact");
            this.OnPropertyChanged("IsNeeded");
            OnPropertyChanged("Type");
        }

        #endregion Public members
    }
}
