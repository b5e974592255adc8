/*
 * Two drag modes for button controls: Simple and LongPressNeeded.
 */
using BatMobile.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.Buttons
{
    public enum DragMode
    {
        Simple,
        LongPressNeeded
    }
}
