/*
 * Wraps an ElementRemis model so that its four text fields can be edited with change
 * notifications. Each property reads and writes the model directly and then raises a change event
 * under its own name. Copy takes values from another wrapper and passes them through these
 * setters.
 */
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Obvobex.ElementRemis
{
    public class ElementRemisViewModel : ObservableObject
    {
        public string Intitule
        {
            get { return Model.Intitule; }
            set { Model.Intitule = value; OnPropertyChanged("Intitule"); }
        }

        public string Reference
        {
            get { return Model.Reference; }
            set { Model.Reference = value; OnPropertyChanged("Reference"); }
        }

        public string Commentaire
        {
            get { return Model.Commentaire; }
            set { Model.Commentaire = value; OnPropertyChanged("Commentaire"); }
        }

        public string Nombre
        {
            get { return Model.Nombre; }
            set { Model.Nombre = value; OnPropertyChanged("Nombre"); }
        }

        /// <summary>
        /// Replacing the model raises no change notification, so bound views keep showing the old
        /// values.
        /// </summary>
        public ElementRemis Model { get; set; }


        public ElementRemisViewModel(ElementRemis model)
        {
            Model = model;
        }

        public void Copy(ElementRemisViewModel elementRemisVM)
        {
            // Values go through the setters into this instance's own model, not the source's, and
            // each raises its notification.
            Intitule = elementRemisVM.Intitule;
            Reference = elementRemisVM.Reference;
            Nombre = elementRemisVM.Nombre;
            Commentaire = elementRemisVM.Commentaire;
        }
    }
}
