/*
 * A node knows its parent tree and its parents; the generic form adds typed Data.
 */
using System.Collections.Generic;

namespace SolbeRia.XForms.SDK.Controls.TreeView.Tree {
    public interface INode
    {
        ITree Parent { get; set; }

        IEnumerable<ITree> GetParents();
    }

    public interface INode<T> : INode
    {
        T Data { get; }
    }
}
