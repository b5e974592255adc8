/*
 * Contract for an asynchronous action that takes a sender and a parameter and returns a boolean.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace BatMobile.SDK.Behaviors
{
    [Preserve(AllMembers = true)]
    public interface IAction
    {
        Task<bool> Execute(object sender, object parameter);
    }
}
