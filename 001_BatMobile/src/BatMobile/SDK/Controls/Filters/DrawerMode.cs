/*
 * Content type of a filter drawer: string values or dates.
 */
using System;

namespace BatMobile.SDK.Controls.Filters
{
    public enum DrawerMode
    {
        String,
        Date
    }
}
