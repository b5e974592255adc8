/*
 * Presents a company model's name for editing and display, writing edits straight into the model.
 */
using BatMobile.Site.Models;
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.ViewModels
{
    public class EntrepriseViewModel : ObservableObject
    {
        public EntrepriseModel Model { get; protected set; }

        public string Nom
        {
            get => Model != null ? Model.Nom : string.Empty;
            set
            {
                // Without a model the assignment is dropped and nothing is raised.
                if (Model != null)
                {
                    Model.Nom = value;
                    OnPropertyChanged(nameof(Nom));
                    OnPropertyChanged(nameof(NomToDisplay));
                }
            }
        }

        /// <summary>
        /// The placeholder applies only when there is no model; a model whose name is null still
        /// yields null.
        /// </summary>
        public string NomToDisplay => Model != null ? Model.Nom : Wording.Skeleton.noValue_f;

        public EntrepriseViewModel(EntrepriseModel model)
        {
            Model = model;
        }
    }
}
