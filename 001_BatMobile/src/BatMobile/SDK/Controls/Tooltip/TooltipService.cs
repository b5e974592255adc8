/*
 * Wraps a target element, text and optional width in a Tooltip and awaits its display through the
 * shared popup service.
 */
using BatMobile.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.Tooltip
{
    public static class TooltipService
    {
        public static async Task OpenTooltipAsync(string text, VisualElement visualElement, double width = -1)
        {
            await  DisplayPopupService.Instance.ShowPopupAsync(new Tooltip(visualElement, text, width));
        }
    }
}
