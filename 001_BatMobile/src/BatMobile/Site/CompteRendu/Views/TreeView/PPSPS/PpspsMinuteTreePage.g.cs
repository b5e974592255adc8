namespace BatMobile.Site.CompteRendu.Views.TreeView.PPSPS {
    using SolbeRia.XForms.SDK.Controls.TreeView;
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class PpspsMinuteTreePage : BatMobile.Skeleton.Framework.PageSkeleton {
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void __InitComponentRuntime() {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(PpspsMinuteTreePage));
            thisFile = ((BatMobile.Skeleton.Framework.PageSkeleton)(this.FindByName("thisFile")));
            treeView = ((TreeView)(this.FindByName("treeView")));
        }
    }
}
