/*
 * Breadcrumb level that passes id and name to its base level and also keeps a path string.
 */
using SolbeRia.XForms.SDK.Controls.Breadcrumb;

namespace BatMobile.Site.GED.Folders
{
    public class FolderBreadcrumbViewModel : BreadcrumbLevel
    {
        public string PathIn { get; set; }

        public FolderBreadcrumbViewModel(string id, string name, string pathIn) : base(id, name)
        {
            PathIn = pathIn;
        }
    }
}
