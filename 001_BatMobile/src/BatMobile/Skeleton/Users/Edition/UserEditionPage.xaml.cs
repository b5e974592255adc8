using BatMobile.Skeleton.Framework;
using BatMobile.SDK.Utils.Tracking;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Skeleton.Users.Edition
{
    /// <summary>
    /// Page d'edition d'un utilisateur
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserEditionPage : PageSkeleton, ITrackablePage
    {
        public string FriendlyName => "User edition";
        public bool TrackOnce => false;

        public UserEditionPage(IPageSkeletonViewModel vm) : base(vm, false, false, false)
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Caps the fields at 700 units on wide screens: a 1024-wide page gives 700, a 360-wide
            // page keeps 360.
            fields.WidthRequest = Math.Min(width, 700);
        }
    }
}
