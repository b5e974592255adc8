/*
 * Maps each NavigationBackAction to the icon glyph string shown for it. Cancel, and any value not
 * listed, fall through to the same default glyph.
 */
namespace BatMobile.Skeleton.Framework
{
    public static class NavigationBackActionExtensions
    {
        public static string GetIcon(this NavigationBackAction navAction)
        {
            switch (navAction)
            {
                case NavigationBackAction.Check:
                    return "\uf00c";
                case NavigationBackAction.Back:
                    return "\uf060";
                case NavigationBackAction.Cancel:
                default:
                    return "\uf00d";
            }
        }
    }
}
