using BatMobile.SDK.Controls;

using BatMobile.Skeleton.Framework.Extensions;
using BatMobile.SDK.Extensions;
using BatMobile.SDK.Loc;
using BatMobile.SDK.Interfaces;
using BatMobile.Skeleton.Framework.PageModelEssentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SolbeRia.XForms.SDK.Extensions;
using SolbeRia.PCL.SDK.Interfaces;
using SolbeRia.Forms.Core.Data;
using SolbeRia.PCL.SDK.Logging;

namespace BatMobile.Skeleton.Framework
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageSkeleton : ContentPage, IPageSkeleton
    {
        public bool HasError { get; set; } = false;
        /// <summary>
        /// This hides ContentPage.IsBusy, so setting it does not change the base property or
        /// anything bound to it.
        /// </summary>
        public new bool IsBusy { get; set; } = false;
        public FlowState FlowState { get; set; } = FlowState.Normal;

        /// <summary>
        /// The XAML reads this through x:Static when InitializeComponent runs, so a change only
        /// affects pages built afterwards.
        /// </summary>
        public static double BUTTON_WIDTH { get; set; } = MobileHelper.BUTTON_WIDTH;
        public static double NAVIGATIONBAR_FASIZE { get; set; } = MobileHelper.NAVIGATIONBAR_FASIZE;

        public PageSkeleton()
        {
            InitializeComponent();
        }

        public PageSkeleton(PageModel model)
        {
            BindingContext = model;
            InitializeComponent();

        }
    }
}
