/*
 * Wraps one DocumentationChoice for a settings list, pairing it with the command to run and a flag
 * for whether it can be chosen.
 */
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Skeleton.Settings.Documentation
{
    public class DocumentationChoiceViewModel : ObservableObject
    {
        /// <summary>
        /// Title and Icon are worked out from Choice on each read, so they follow whatever Choice
        /// currently holds.
        /// </summary>
        public string Title => Choice.GetTitle();

        public DocumentationChoice Choice { get; set; }

        public Command<DocumentationChoice> Command { get; set; }
        public bool IsEnabled { get; set; }

        public string Icon => Choice.GetIcon();

        public DocumentationChoiceViewModel(DocumentationChoice choice, Command<DocumentationChoice> command, bool isEnabled = true)
        {
            Choice = choice;
            Command = command;
            IsEnabled = isEnabled;
        }
    }
}
