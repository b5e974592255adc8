/*
 * Presents a step model's label, falling back to a feminine placeholder when no model is set; a
 * step can also be built from a bare label.
 */
using BatMobile.Site.Models;
using BatMobile.Wording;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.ViewModels
{
    public class EtapeViewModel : ObservableObject
    {
        public Etape Model { get; set; }

        public virtual string Label => Model?.Label;

        public virtual string LabelToDisplay => Model != null ? Model.Label : Wording.Skeleton.noValue_f;

        public EtapeViewModel(Etape model)
        {
            Model = model;
        }

        public EtapeViewModel(string etapeLabel)
        {
            Model = new Etape { Nom = etapeLabel };
        }
    }
}
