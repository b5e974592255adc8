using BatMobile.Database.Accessors;
using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit.Elements.Edition;
using BatMobile.Skeleton;
using BatMobile.Wording;
using System;
using System.Linq;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Audit.FormTemplates.Selection
{
    public static class AuditFormTemplateSelectionService
    {
        /// <summary>
        /// Returns the id of the chosen template, or null after an error message when no template
        /// fits the element type.
        /// </summary>
        public static async Task<string> SelectTemplateFromListAsync(AuditAccessService accessService, AuditFormType elementType, string selectedTemplateId = null)
        {
            // Récupération des templates disponibles
            var templates = await AuditFormTemplateAccessor.GetAuditFormTemplatesAsync(accessService.SiteId, accessService.Module.Id);

            // Sélection des templates disponibles pour le type sélectionné
            var availableTemplates = templates.Where(form => form.AvailableForType(elementType)).OrderBy(form => form.GetName()).ToList();


            // Condition de fin si l'élement ne peut pas être créé
            if (!availableTemplates.Any())
            {
                await Messager.MessageAsync(Wording.Skeleton.error, Wording.Audit.creationElementErrorNoFormMessage, Wording.Skeleton.ok);
                return null;
            }

            // Création et ouverture d'un formulaire de sélection dans une popup
            AuditFormSelectionViewModel selectionViewModel = new AuditFormSelectionViewModel();
            // selectedTemplateId, when given, is passed on to the popup to mark the current
            // choice.
            await selectionViewModel.LoadVMAsync(availableTemplates, selectedTemplateId);

            // Sélection du formulaire
            return await selectionViewModel.SelectFormAsync();
        }
    }
}
