/*
 * Navigation for an element visualizer: an async refresh after the display mode is switched, and
 * jumps to the root or back to a breadcrumb level. It also has checks that decide whether those
 * actions and the breadcrumb are available.
 */
using SolbeRia.XForms.SDK.Controls.Breadcrumb;
using System.Threading.Tasks;

namespace BatMobile.SDK.ElementsVisualizer
{
    public interface IElementsVisualizationContext<T>
    {
        Task UpdateFromSwitchAsync();
        Task JumpToRootAsync();
        bool CanJumpToRoot();
        Task JumpBackToElementAsync(BreadcrumbLevel level);
        bool CanSwitchDisplayMode();
        bool IsBreadcrumbVisible();
    }
}
