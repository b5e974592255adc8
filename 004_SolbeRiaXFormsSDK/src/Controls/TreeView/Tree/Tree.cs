using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms.Internals;

namespace SolbeRia.XForms.SDK.Controls.TreeView.Tree
{
    /// <summary>
    /// Tree.
    /// </summary>
    public class Tree<T> : ObservableObject, ITree<T>
    {
        #region Fields

        /// <summary>
        /// Created lazily on the first read of Items. HasItems, Clear, GetChildren, GetEnumerator
        /// and Dispose read the field directly, so they never allocate the list.
        /// </summary>
        private ObservableCollectionExtended<INode> m_items;
        /// <summary>
        /// One wrapper instance is kept so the same delegate can be both attached and detached.
        /// </summary>
        private WeakEventHandler<NotifyCollectionChangedEventArgs> _itemsOnCollectionChangedHandler;
        /// <summary>
        /// Dispose resets this flag so the next read of Items attaches the handler again. Clear
        /// detaches and reattaches on its own, so it leaves the flag alone.
        /// </summary>
        private bool _hasCollectionChangedHandler;
        #endregion

        #region Events

        /// <summary>
        /// Collection changed event
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion

        #region Properties

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>The data.</value>
        public T Data { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has items.
        /// </summary>
        /// <value><c>true</c> if this instance has items; otherwise, <c>false</c>.</value>
        public bool HasItems => m_items != null && m_items.Count > 0;

        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public ITree Parent { get; set; }

        /// <summary>
        /// Gets items list.
        /// </summary>
        /// <value>The items.</value>
        public IList<INode> Items
        {
            get
            {
                if (m_items == null)
                {
                    m_items = new ObservableCollectionExtended<INode>();
                }

                // Without this flag, every read of Items would add another subscription and
                // forward each change more than once.
                if (!_hasCollectionChangedHandler)
                {
                    m_items.CollectionChanged += _itemsOnCollectionChangedHandler.Handler;
                    _hasCollectionChangedHandler = true;
                }

                return m_items;
            }
        }

        private bool _isOpen = true;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is open.
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }
            set
            {
                _isOpen = value;
                OnPropertyChanged(nameof(IsOpen));
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Tree"/> class.
        /// </summary>
        public Tree()
            : this(default(T), null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tree"/> class.
        /// </summary>
        /// <param name="data">Data.</param>
        public Tree(T data)
            : this(data, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Tree"/> class.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="items">Items.</param>
        public Tree(T data, params INode[] items)
        {
            // This must be created before the Add calls below. Add reads Items, which attaches
            // this handler.
            _itemsOnCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(ItemsOnCollectionChanged);
            Data = data;

            // The items array is null when the array is passed as null, as the other constructors
            // do.
            if (items != null)
            {
                foreach (INode item in items)
                {
                    Add(item);
                }
            }
        }
        #endregion

        #region Handlers

        private void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            OnCollectionChanged(args);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Raises the collection changed event.
        /// </summary>
        /// <param name="e">The e.</param>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // HasItems is raised on every change, including the Reset that Clear raises.
            OnPropertyChanged(nameof(HasItems));
            var collectionChanged = CollectionChanged;
            collectionChanged?.Invoke(this, e);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Clone this instance.
        /// </summary>
        /// <returns>Tree</returns>
        public Tree<T> Clone()
        {
            // The copy keeps IsOpen and has no Parent. Only Leaf<T> and Tree<T> children are
            // copied, and any other node type is dropped. Leaves are rebuilt from the same Data,
            // so Data objects are shared rather than copied.
            var ret = new Tree<T>(Data) { IsOpen = this.IsOpen };
            foreach (var node in Items)
            {
                var item = node as Leaf<T>;
                if (item != null)
                {
                    ret.Add(new Leaf<T>(item.Data));
                }
                else
                {
                    var subTree = node as Tree<T>;
                    if (subTree != null)
                    {
                        ret.Add(subTree.Clone());
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Accept the specified node.
        /// </summary>
        /// <param name="node">Node.</param>
        /// <returns><c>true</c> if the node is neither this tree nor one of its parents.</returns>
        public bool Accept(INode node)
        {
            // This tree and its ancestors are refused, because nesting one of them here would make
            // the Parent chain loop.
            return !GetParentsAndSelf().Contains(node);
        }

        /// <summary>
        /// Add the specified node.
        /// </summary>
        /// <param name="newNode">Node.</param>
        public virtual void Add(INode newNode)
        {
            // A null node is ignored. A node that is not INode<T> throws.
            if (newNode == null)
            {
                return;
            }
            if (newNode is INode<T> node)
            {
                // Parent is set before the insert, so listeners on the collection already see the
                // new parent.
                node.Parent = this;
                Items.Add(node);
                return;
            }

            throw new InvalidOperationException("Cannot add unknown content type.");
        }

        /// <summary>
        /// Insert the specified node at the given index.
        /// </summary>
        /// <param name="newNode">Node.</param>
        /// <param name="index">Index.</param>
        public virtual void Add(INode newNode, int index)
        {
            // A negative index is ignored without an error. Other out-of-range indexes are left
            // for Insert to handle.
            if (newNode == null || index < 0)
            {
                return;
            }
            if (newNode is INode<T> node)
            {
                node.Parent = this;
                Items.Insert(index, node);
                return;
            }

            throw new InvalidOperationException("Cannot add unknown content type.");
        }

        public virtual void AddRange(IEnumerable<INode<T>> newNodes)
        {
            if (newNodes == null)
            {
                return;
            }
            // Null entries get no parent but are still passed to AddRange. Items is always an
            // ObservableCollectionExtended, so the type test below always passes.
            var nodeList = newNodes.ToList();
            nodeList.ForEach(node => { if (node != null) node.Parent = this; });
            if (Items is ObservableCollectionExtended<INode> nodes)
            {
                nodes.AddRange(nodeList);
            }
        }

        /// <summary>
        /// Remove all items
        /// </summary>
        public void Clear()
        {
            if (m_items == null)
            {
                return;
            }

            // The forwarding handler is detached while children are cleared. Listeners then get
            // the single Reset raised below. The handler is reattached afterwards.
            m_items.CollectionChanged -= _itemsOnCollectionChangedHandler.Handler;
            foreach (INode item in Items)
            {
                // Removed children are unlinked from this tree. Subtrees are disposed so they stop
                // forwarding their own changes.
                item.Parent = null;
                var subTree = item as Tree<T>;
                subTree?.Dispose();
            }
            m_items.Clear();

            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            m_items.CollectionChanged += _itemsOnCollectionChangedHandler.Handler;
        }

        /// <summary>
        /// Delete the specified node.
        /// </summary>
        /// <param name="data">Node.</param>
        public virtual void Remove(INode data)
        {
            if (data is INode<T> node2)
            {
                // If the node is not a child, Parent is still cleared, and a subtree is still
                // disposed.
                Items.Remove(node2);
                node2.Parent = null;
                var subTree = node2 as Tree<T>;
                subTree?.Dispose();
            }
        }

        /// <summary>
        /// Gets the index of the specified node
        /// </summary>
        /// <param name="node">the node</param>
        /// <returns>the index, or -1</returns>
        public int IndexOf(INode node)
        {
            if (node is INode<T> node2)
            {
                return Items.IndexOf(node2);
            }
            return -1;
        }

        /// <summary>
        /// Gets the parents.
        /// </summary>
        /// <returns>The parents.</returns>
        public IEnumerable<ITree> GetParents()
        {
            // Ancestors are returned from the nearest parent up to the root, excluding this tree.
            var ret = new List<ITree>();
            if (Parent != null)
            {
                ret.AddRange(Parent.GetParentsAndSelf());
            }
            return ret;
        }

        /// <summary>
        /// Gets the parents and self.
        /// </summary>
        /// <returns>The parents and self.</returns>
        public IEnumerable<ITree> GetParentsAndSelf()
        {
            // This tree comes first, then each parent up to the root. The recursion is as deep as
            // the nesting.
            var ret = new List<ITree>();
            ret.Add(this);
            if (Parent != null)
            {
                ret.AddRange(Parent.GetParentsAndSelf());
            }
            return ret;
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <returns>The children.</returns>
        /// <param name="includingThis">If set to <c>true</c> including this.</param>
        public IEnumerable<INode> GetChildren(bool includingThis = false)
        {
            // All direct children come first, then the descendants of each subtree. Example: root
            // holding tree A (with a1) and leaf B gives A, B, a1.
            var ret = new List<INode>();
            if (includingThis)
            {
                ret.Add(this);
            }
            if (m_items != null)
            {
                ret.AddRange(m_items);
                ret.AddRange(m_items.OfType<ITree>().SelectMany(item => item.GetChildren(false)));
            }
            return ret;
        }
        #endregion

        #region IEnumerable implementation

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public IEnumerator<INode> GetEnumerator()
        {
            if (m_items != null)
                return m_items.GetEnumerator();
            else
                return Enumerable.Empty<INode>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region IDispose implementation

        /// <summary>
        /// Detaches the items handler and disposes the child trees.
        /// </summary>
        public void Dispose()
        {
            // This only detaches handlers, recursively. Items and Parent links stay as they are,
            // and reading Items afterwards resubscribes.
            if (m_items != null)
            {
                m_items.CollectionChanged -= _itemsOnCollectionChangedHandler.Handler;
                _hasCollectionChangedHandler = false;
                m_items.OfType<Tree<T>>().ForEach(child => child.Dispose());
            }
        }
        #endregion
    }
}
