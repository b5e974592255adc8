/*
 * Event arguments that carry an optional drag context object for drag events.
 */
using System;

namespace SolbeRia.XForms.SDK.Controls.DragAndDrop
{
    public class DragChangedArgs : EventArgs
    {
        public object DragContext { get; set; }
    }
}
