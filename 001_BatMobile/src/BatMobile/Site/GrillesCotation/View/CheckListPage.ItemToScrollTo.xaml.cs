/*
 * Gives the CheckListPage content view a bindable property that scrolls its CollectionView to
 * whichever item the property is set to, and loads the view's XAML at runtime. That load then
 * fills the element fields by name lookup. Scrolling relies on mainView, which stays null until
 * that loading has run.
 */
using System.Runtime.CompilerServices;
using BatMobile.Site.GrillesCotation.PointsControle;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace BatMobile.Site.GrillesCotation.View
{
    public partial class CheckListPage : global::Xamarin.Forms.ContentView { 
        /// <summary>
        /// With TwoWay as the default mode, bindings that give no mode also push values set on the
        /// view back to their source.
        /// </summary>
        public static readonly BindableProperty ItemToScrollToProperty = BindableProperty.Create(
        propertyName: nameof(ItemToScrollTo),
        returnType: typeof(object),
        declaringType: typeof(CheckListPage),
            defaultValue: null,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnItemToScrollToChanged);

        /// <summary>
        /// Brings the new item into view in the check list.
        /// </summary>
        private static void OnItemToScrollToChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null value skips scrolling, so clearing the property leaves the list where it is.
            if (newValue != null)
                ((CheckListPage)bindable).mainView?.ScrollTo(newValue, position: ScrollToPosition.Center);
        }

        private void __InitComponentRuntime()
        {
            // Loading must come first, because the lookups below find only names the XAML load has
            // registered.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(CheckListPage));
            // Each lookup returns null when no element carries that exact name, leaving the
            // matching field null.
            Page = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ContentView>(this, "Page");
            conformeButtonBulk = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SolbeRia.XForms.SDK.Controls.Buttons.ContentButton>(this, "conformeButtonBulk");
            nonconformeButtonBulk = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SolbeRia.XForms.SDK.Controls.Buttons.ContentButton>(this, "nonconformeButtonBulk");
            indisponibleButtonBulk = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SolbeRia.XForms.SDK.Controls.Buttons.ContentButton>(this, "indisponibleButtonBulk");
            mainView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.CollectionView>(this, "mainView");
        }
    }
}
