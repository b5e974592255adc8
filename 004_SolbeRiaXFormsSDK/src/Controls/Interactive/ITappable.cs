/*
 * Lets a control raise Tapped through OnTapped with PointEventArgs.
 */
using System;

namespace SolbeRia.XForms.SDK.Controls.Interactive
{
    public interface ITappable
    {
        event EventHandler<PointEventArgs> Tapped;

        void OnTapped(PointEventArgs e);
    }
}
