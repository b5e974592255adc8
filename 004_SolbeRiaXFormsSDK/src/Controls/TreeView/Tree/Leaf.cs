using System.Collections.Generic;

namespace SolbeRia.XForms.SDK.Controls.TreeView.Tree
{
    public class Leaf<T> : INode<T>, INode
    {

        #region Properties

        /// <summary>
        /// Holds the data of node
        /// </summary>
        public T Data { get; private set; }

        /// <summary>
        /// Parent of node
        /// </summary>
        public ITree Parent { get; set; }

        #endregion Properties


        #region Constructors

        public Leaf() { }

        public Leaf(T data)
        {
            this.Data = data;
        }

        #endregion Constructors

        #region Methods   

        /// <summary>
        /// Return all the parents of node
        /// </summary>
        public IEnumerable<ITree> GetParents()
        {
            // Returns a new list: empty when there is no parent, otherwise the parent and its
            // ancestors as the parent reports them; the leaf itself is never included.
            List<ITree> parents = new List<ITree>();

            if (this.Parent != null)
            {
                parents.AddRange(this.Parent.GetParentsAndSelf());
            }

            return parents;
        }

        #endregion Methods
    }
}
