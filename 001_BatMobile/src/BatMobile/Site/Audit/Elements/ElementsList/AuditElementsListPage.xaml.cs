/*
 * Sets up a XAML-compiled page on PageSkeleton that hands the view model and home flag to the base
 * constructor, with false as its second argument, and in demo sessions puts a contact toolbar item
 * first before loading the XAML.
 */
using System;
using System.Resources;
using BatMobile.Export;
using BatMobile.SDK;
using BatMobile.Site.Audit.Elements.ElementsList;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Site.Audit.Elements.ElementsList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditElementsListPage : PageSkeleton
    {
        public AuditElementsListPage(IPageSkeletonViewModel vm, bool canGoHome = true) : base(vm, false, canGoHome)
        {
            // Index 0 makes the contact item the first primary toolbar entry, and tapping it
            // awaits the contact popup.
            if (Session.IsDemoSession)
                ToolBarItemsPrimary.Insert(0,
                                           new SkeletonToolBarItem("\uf059", Wording.Skeleton.contact,
                                                                   new Command(async () => await ApplicationServices.DisplayContactPopup())));
            InitializeComponent();
        }
    }
}
