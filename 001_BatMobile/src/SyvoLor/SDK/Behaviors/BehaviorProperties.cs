using ListBox = Xamarin.Forms.ListView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using SolbeRia.XForms.SDK.Behaviors;

namespace SyvoLor.SDK.Behaviors
{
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
            // Each instance gets its own collection here; a default value on the property would be
            // one instance shared by every behavior.
            this.SetValue(ActionsProperty, new ActionCollection());
        }

        /// <summary>
        /// Read-only: items are added to the existing collection, never by replacing it.
        /// </summary>
        public ActionCollection Actions
        {
            get { return (ActionCollection)this.GetValue(ActionsProperty); }
        }

    }
}
