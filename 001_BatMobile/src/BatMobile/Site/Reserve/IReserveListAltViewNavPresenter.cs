/*
 * Contract for a presenter that exposes an icon, its font style and a command that switches to an
 * alternate view.
 */
using BatMobile.SDK.Controls.FontControls;
using System.Windows.Input;

namespace BatMobile.Site.Reserve
{
    public interface IReserveListAltViewNavPresenter
    {
        string Icon { get; }
        FontAwesomeTypes FontType { get; }

        ICommand SwitchToAltViewCommand { get; }        
    }
}
