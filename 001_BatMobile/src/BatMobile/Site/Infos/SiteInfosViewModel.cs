/*
 * Wraps the site's SiteInfos for binding: setting Name writes straight into that shared object and
 * then raises the change notification.
 */
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Infos
{
    public class SiteInfosViewModel : ObservableObject
    {
        SiteInfosModel Model { get; set; }

        public SiteInfosViewModel(SiteModel site)
        {
            Model = site.SiteInfos;
        }


        public string Name
        {
            get => Model.Name;
            set
            {
                Model.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }
    }
}
