/*
 * Opens the edit form for an element. It builds an AuditElementFormViewModel from the element, the
 * access service, an optional sequence manager and the form action, which defaults to Edition. It
 * then navigates to a new AuditElementFormPage. The sequence manager gets a list of the item view
 * models' Model values taken when this is called.
 */
using BatMobile.Site.Audit.Elements.Edition;
using BatMobile.Site.Audit.Elements.ElementsList;
using BatMobile.Site.Audit.Elements.ViewModel;
using BatMobile.Site.Audit.FormTemplates;
using BatMobile.Site.Reserve.Export.Options;
using BatMobile.Skeleton.Edition;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.ViewModel
{
    public static class AuditElementExtensions
    {
        public static async Task OpenElementFormAsync(
            this AuditElementBase element,
            AuditAccessService accessService,
            IEnumerable<AuditElementItemViewModel> elements = null,
            FormAction formAction = FormAction.Edition)
        {
            // When elements is null, no sequence manager is passed to the form view model.
            var vm = new AuditElementFormViewModel(
                element,
                accessService,
                elements != null ? new DocumentEditionSequenceManager(elements.Select(evm => evm.Model).ToList()) : null,
                formAction);
            await AppViewModel.Instance.NavigateAsync(new AuditElementFormPage(vm));
        }
    }
}
