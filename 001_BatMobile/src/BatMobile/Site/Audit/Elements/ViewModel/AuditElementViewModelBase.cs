/*
 * Root of the element view models. It holds the element as Model and a display number made of
 * Number plus an optional suffix. The default LoadVMAsync completes at once, and subclasses
 * override it to load their data.
 */
using BatMobile.SDK.Controls.DataList;
using BatMobile.Site.Audit.Elements.ElementsList;
using BatMobile.Site.Audit.FormTemplates;
using SolbeRia.Forms.Core;
using SolbeRia.Forms.Core.Values;
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System.Threading.Tasks;

namespace BatMobile.Site.Audit.Elements.ViewModel
{
    public abstract class AuditElementViewModelBase : ObservableObject
    {
        public AuditElementBase Model { get; set; }

        /// <summary>
        /// For example, Number 12 with Suffixe "b" gives "12b", and a null suffix gives "12".
        /// </summary>
        public string NumberPresentation => Model.Number + (Model.Suffixe ?? string.Empty);

        public AuditElementViewModelBase(AuditElementBase element)
        {
            Model = element;
        }

        public virtual Task LoadVMAsync()
        {
            return Task.FromResult(true);
        }
    }
}
