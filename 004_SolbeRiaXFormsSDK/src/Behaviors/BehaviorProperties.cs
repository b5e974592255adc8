/*
 * BehaviorBase records the element it is attached to and copies that element's BindingContext onto
 * itself. It keeps the copy current on every context change, so bindings on the behavior resolve
 * against the element's data. BehaviorPropertiesBase adds an Actions collection that XAML fills as
 * the behavior's content.
 */
using ListBox = Xamarin.Forms.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SolbeRia.XForms.SDK.Behaviors
{
    /// <summary>
    /// Base behavior set
    /// </summary>
    [Preserve(AllMembers = true)]
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        /// <summary>
        /// Set in OnAttachedTo and reset to default in OnDetachingFrom.
        /// </summary>
        public T AssociatedObject { get; private set; }

        private void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            this.AssociatedObject = bindable;
            // A null context is not copied; the behavior then picks up the context when
            // BindingContextChanged fires.
            if (bindable.BindingContext != null)
            {
                this.BindingContext = bindable.BindingContext;
            }
            // Paired with the unsubscription in OnDetachingFrom, so a detached behavior stops
            // following the element.
            bindable.BindingContextChanged += this.OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.BindingContextChanged -= this.OnBindingContextChanged;
            this.AssociatedObject = default(T);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this.BindingContext = AssociatedObject.BindingContext;
        }
    }

    /// <summary>
    /// base properties of behaviors
    /// </summary>
    [Preserve(AllMembers = true)]
    [ContentProperty("Actions")]
    public class BehaviorPropertiesBase : BehaviorBase<VisualElement>
    {
        public static readonly 
            BindableProperty ActionsProperty = BindableProperty.Create(nameof(Actions), typeof(ActionCollection), typeof(BehaviorPropertiesBase));

        public BehaviorPropertiesBase() : base()
        {
            // Created per instance here because a default value given to BindableProperty.Create
            // would be one collection shared by all instances.
            this.SetValue(ActionsProperty, new ActionCollection());
        }

        /// <summary>
        /// Read-only: XAML and callers add items to this collection rather than replacing it.
        /// </summary>
        public ActionCollection Actions
        {
            get { return (ActionCollection)this.GetValue(ActionsProperty); }
        }

    }
}
