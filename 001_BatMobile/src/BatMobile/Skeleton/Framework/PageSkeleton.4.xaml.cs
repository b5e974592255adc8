using BatMobile.SDK.Controls;

using BatMobile.Skeleton.Framework.Extensions;
using BatMobile.SDK.Extensions;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Interfaces;
using BatMobile.Skeleton.Framework.PageModelEssentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SolbeRia.PCL.SDK.Interfaces;
using SolbeRia.Forms.Core.Data;
using SolbeRia.PCL.SDK.Logging;

namespace BatMobile.Skeleton.Framework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageSkeleton : ContentPage, IPageSkeleton
    {
        public bool HasError { get; set; } = false;
        public FlowState FlowState { get; set; } = FlowState.Normal;

        public PageSkeleton(PageModel model)
        {
            BindingContext = model;
            InitializeComponent();

        }
    }
}
