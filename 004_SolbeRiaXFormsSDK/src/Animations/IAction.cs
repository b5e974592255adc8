/*
 * The contract the actions implement: Execute's bool reports whether a target could be animated.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace SolbeRia.XForms.SDK.Animations
{
    [Preserve(AllMembers = true)]
    public interface IAction
    {
        Task<bool> Execute(object sender, object parameter);
    }
}
