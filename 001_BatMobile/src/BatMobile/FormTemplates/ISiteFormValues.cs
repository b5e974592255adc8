/*
 * Form values tied to a root site model and to that root's id.
 */
using BatMobile.Site;
using SolbeRia.Forms.Core.Values;

namespace BatMobile.FormTemplates
{
    public interface ISiteFormValues : IFormValues
    {
        SiteModel Root { get; }
        string IdRoot { get; }
    }
}
