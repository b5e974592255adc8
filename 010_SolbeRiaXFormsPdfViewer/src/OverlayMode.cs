/*
 * Declares OverlayMode, an enumeration with two named members.
 */
namespace SolbeRia.XForms.PdfViewer
{
    public enum OverlayMode
    {
        /// <summary>
        /// Backed by 0, so default and unset OverlayMode values read as Browse.
        /// </summary>
        Browse,
        Input
    };

}
