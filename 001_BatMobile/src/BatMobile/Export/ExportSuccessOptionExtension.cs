/*
 * Maps each export success option to its display text from the wording resources, for showing the
 * choices to the user.
 */
namespace BatMobile.Export
{
    public static class ExportSuccessOptionExtension
    {
        public static string ValueToString(this ExportSuccessOption option)
        {
            switch (option)
            {
                case ExportSuccessOption.SendEmail:
                    return Wording.Business.sendDocumentToContacts;

                case ExportSuccessOption.AddToGed:
                    return Wording.Business.gedImportDocument;

                case ExportSuccessOption.Download:
                    return Wording.Skeleton.downloadDocument;

                // Any value without its own case, including a combination of several options, gets
                // an empty string instead of text.
                default:
                    return string.Empty;
            }
        }
    }
}
