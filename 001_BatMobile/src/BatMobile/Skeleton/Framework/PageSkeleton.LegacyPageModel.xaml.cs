/*
 * Content page bound to the supplied page model, carrying an error flag and flow state that start
 * false and Normal.
 */
using BatMobile.SDK.Controls;

using BatMobile.SDK.Loc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SolbeRia.XForms.SDK.Extensions;

namespace BatMobile.Skeleton.Framework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageSkeleton : ContentPage, IPageSkeleton
    {
        public bool HasError { get; set; } = false;
        public FlowState FlowState { get; set; } = FlowState.Normal;

        public PageSkeleton(PageModel model)
        {
            // Assigned before InitializeComponent so the XAML elements inherit the model as they
            // are built.
            BindingContext = model;
            InitializeComponent();

        }
    }
}
