/*
 * A tree is a node that holds child nodes and raises collection-change notifications. It can be
 * open or closed, adds nodes at the end or at an index, has an Accept test for nodes, and walks
 * its children or its parents.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace SolbeRia.XForms.SDK.Controls.TreeView.Tree
{
    public interface ITree : INotifyCollectionChanged, INode
    {
        bool HasItems { get; }

        IList<INode> Items { get; }

        bool IsOpen { get; set; }

        void Add(INode node);

        void Add(INode node, int index);

        void Remove(INode node);

        bool Accept(INode node);

        int IndexOf(INode node);

        IEnumerable<INode> GetChildren(bool includingThis = false);

        IEnumerable<ITree> GetParentsAndSelf();
    }
}
