using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.CompteRendu.Models.Elements
{
    /// <summary>
    /// Extensions sur PhotoSize
    /// </summary>
    public static class PhotoSizeExtensions
    {
        /// <summary>
        /// Affiche le nom de la taille de la photo
        /// </summary>
        /// <param name="photoSize"></param>
        /// <returns></returns>
        public static string PhotoSizeToString(this PhotoSize photoSize)
        {
            // Sizes without a label fall back to the enum name.
            switch (photoSize)
            {
                case PhotoSize.Small:
                    return Wording.Minutes.photoSizeSmall;
                case PhotoSize.Medium:
                    return Wording.Minutes.photoSizeMedium;
                case PhotoSize.Large:
                    return Wording.Minutes.photoSizeLarge;
                default:
                    return photoSize.ToString();
            }
        }
    }
}
