/*
 * Event data that carries which kind of tree view insertion was requested; the type is set after
 * construction.
 */
using System;

namespace BatMobile.Site.CompteRendu.Views.TreeView
{
    public class TreeViewInsertionEventArgs : EventArgs
    {
        public TreeViewInsertionType Type { get; set; }

        public TreeViewInsertionEventArgs()
        {
        }
    }
}
