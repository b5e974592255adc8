/*
 * Shows a message with accept and cancel buttons, returning a bool, or with a single close button.
 */
using System.Threading.Tasks;

namespace SolbeRia.XForms.SDK.Services
{
    public interface IMessageService
    {
        Task<bool> MessageAsync(string title, string msg, string acceptButton, string cancelButton);

        Task MessageAsync(string title, string msg, string closeButton);
    }
}
