using System;
using System.Collections.Generic;

namespace SolbeRia.XForms.SDK.Controls.TreeView.Tree
{
    /// <summary>
    /// A tree holding data of type T, whose children can be enumerated.
    /// </summary>
    public interface ITree<T> : ITree, INode<T>, IEnumerable<INode>, IDisposable
    {
    }
}
