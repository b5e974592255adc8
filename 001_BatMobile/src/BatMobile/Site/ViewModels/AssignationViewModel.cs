/*
 * Wraps an assignation for binding, reading its company and task from the model on each access,
 * without raising change notifications.
 */
using BatMobile.Site.Assignation;
using BatMobile.Site.Models;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.ViewModels
{
    public class AssignationViewModel : ObservableObject
    {
        public AssignationModel Model { get; protected set; }

        public EntrepriseModel Entreprise => Model.Entreprise;
        public ITacheChantier Tache => Model.Tache;

        public AssignationViewModel(AssignationModel model)
        {
            Model = model;
        }
    }
}
