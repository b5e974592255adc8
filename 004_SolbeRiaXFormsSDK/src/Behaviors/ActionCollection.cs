using System.Collections.Specialized;
using SolbeRia.XForms.SDK.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ListBox = Xamarin.Forms.ListView;

namespace SolbeRia.XForms.SDK.Behaviors
{
    /// <summary>
    /// Collection of actions
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ActionCollection : BindableObjectCollection
    {
        public ActionCollection()
        {
            this.CollectionChanged += this.ActionCollection_CollectionChanged;
        }

        /// <summary>
        /// Don't allow objects other than actions in the collection
        /// </summary>
        /// <param name="bindable"></param>
        private static void VerifyType(BindableObject bindable)
        {
            // A null item also fails this test and is rejected.
            if (bindable as IAction == null)
            {
                throw new System.InvalidOperationException("Non-IAction added to IAction collection");
            }
        }

        /// <summary>
        /// Invokes type verification when an item is replaced or the collection is reset
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ActionCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var notifyCollectionChangedAction = e.Action;
            // Add and Remove raise no check here.
            if (notifyCollectionChangedAction != NotifyCollectionChangedAction.Reset)
            {
                if (notifyCollectionChangedAction == NotifyCollectionChangedAction.Replace)
                {
                    VerifyType(this[e.NewStartingIndex]);
                }
            }
            else
            {
                // Runs after the change is already applied, so a thrown exception leaves the
                // rejected item in the collection.
                foreach (BindableObject bindableObject in this)
                {
                    VerifyType(bindableObject);
                }
            }
        }
    }
}
