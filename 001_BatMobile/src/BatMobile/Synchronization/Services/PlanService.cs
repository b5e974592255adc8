/*
 * Attachment service for plans. Its attachment URL template is built from the owning part's IdRoot
 * and the plan's id instead of from ItemRelativeUrl.
 */
using BatMobile.Skeleton.Synchronization.Dto;
using BatMobile.Site.Decoupage.Model;
using BatMobile.SDK.Utils;

namespace BatMobile.Synchronization.Services
{
    public class PlanService : IllustratedDocumentBaseService
    {
        protected override string AttachmentRelativeUrl => UrlBuilder.Combine(new[] { "/chantierservices/", Part.IdRoot, "/plans/", _document.Id, "attachment", "{0}" });

        /// <summary>
        /// This is _document cast with as, so it is null when the document is not a PartBaseModel.
        /// </summary>
        public PartBaseModel Part { get => _document as PartBaseModel; }

        public PlanService(PlanModel plan) : base(plan)
        {
        }
    }
}
