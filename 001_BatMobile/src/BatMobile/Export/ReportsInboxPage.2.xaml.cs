using BatMobile.Skeleton.Framework;
using Xamarin.Forms.Xaml;

namespace BatMobile.Export
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsInboxPage : PageSkeleton
    {
        /// <summary>
        /// Builds the page from its XAML at runtime.
        /// </summary>
        void __InitComponentRuntime()
        {
            // Must run first, because the name lookup below only finds elements after loading.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::BatMobile.Export.ReportsInboxPage));
            inboxPage = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::BatMobile.Skeleton.Framework.PageSkeleton>((global::Xamarin.Forms.Element)this, "inboxPage");
        }
    }
}
