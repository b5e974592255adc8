/*
 * Wraps a ReserveModule for display, with a settable open command. Its Name is read from
 * Model.GetName() each time.
 */
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.ReserveModules
{
    public class ReserveModuleViewModel
    {
        public ReserveModule Model { get; set; }
        public string Name => Model.GetName();
        public Command OpenCommand { get; set; }

        public ReserveModuleViewModel(ReserveModule model)
        {
            Model = model;
        }
    }
}
