/*
 * Partial page that builds its XAML content, exposes a tracking name with per-visit tracking
 * turned off as a once-only setting, and caps its fields element at 700 units wide.
 */
using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Utils.Tracking;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SkeletonImpl.Users.Edition
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserEditionPage : PageSkeleton, ITrackablePage
    {
        #region ITrackablePage
        public string FriendlyName => "User edition";
        public bool TrackOnce => false;
        #endregion

        #region Ctor
        public UserEditionPage(IPageSkeletonViewModel vm) : base(vm, false, false)
        {
            InitializeComponent();
        }
        #endregion

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Recomputed on every resize: width 1024 gives 700, while width 400 stays 400.
            fields.WidthRequest = Math.Min(width, 700);
        }
    }
}
