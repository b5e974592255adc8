using SolbeRia.XForms.SDK.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Behaviors
{
    /// <summary>
    /// Le behavior pour la nouvelle navigation bar
    /// </summary>
    [ContentProperty("Content")]
    public class NavigationBarViewBehaviorV3 : RoutingBehavior
    {
        #region Override / Protected functions

        /// <summary>
        /// On attache notre objet, on passe le binding context
        /// </summary>
        /// <param name="bindable"></param>
        [AttachedTo(typeof(NavigationBarViewV3), InheritanceLevel.NotInherited)]
        protected override void OnAttachedTo(BindableObject bindable)
        {
            // Base attachment runs first so the relative object can be resolved before its binding
            // context is copied.
            base.OnAttachedTo(bindable);
            // The navigation bar receives the attached element's current context once; later
            // context changes are not forwarded here.
            GetRelativeObject<NavigationBarViewV3>(bindable).BindingContext = (bindable as BindableObject).BindingContext;
        }
        #endregion

        #region Private/Internal functions
        #endregion
    }
}
