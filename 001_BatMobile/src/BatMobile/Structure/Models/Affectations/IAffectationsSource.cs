using System.Threading.Tasks;
using BatMobile.Site.Affectations;

namespace BatMobile.Structure.Models.Affectations
{
    /// <summary>
    /// An element of the sites structure (site or site group) that holds assignments; rights are
    /// read from the nearest source in its trail that assigns the user.
    /// </summary>
    public interface IAffectationsSource
    {
        string Id { get; }

        Task<AffectationBase> GetAffectationsAsync();
    }
}
