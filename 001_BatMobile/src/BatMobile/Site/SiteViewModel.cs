/*
 * Exposes a site model to bindings and forwards its name from the model's site information.
 */
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site
{
public class SiteViewModel : ObservableObject

    {

        public SiteModel Site { get; private set; }

  

public string Name => this.Site.SiteInfos.Name;

 

public SiteViewModel(SiteModel site)

{

this.Site = site;

}

}
}
