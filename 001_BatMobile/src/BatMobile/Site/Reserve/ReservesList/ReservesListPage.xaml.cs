/*
 * Reserves list page built on PageSkeleton that gives a tracking name, adds a contact toolbar
 * button in demo sessions, and passes a TemplateSize from its width to a ReservesListViewModelBase
 * view model. The size is set once at first layout and again on each orientation change, where the
 * view model's columns are also refreshed.
 */
using BatMobile.SDK.Loc;
using BatMobile.SDK.Utils.Tracking;
using SolbeRia.XForms.SDK.Controls.FontAwesome;
using SolbeRia.XForms.SDK.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BatMobile.Export;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Framework;
using BatMobile.SDK;

namespace BatMobile.Site.Reserve.ReservesList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservesListPage : PageSkeleton, ITrackablePage
    {
        #region Public properties

        public string FriendlyName
        {
            get
            {
                // The prefix joins the shared suffix, giving "Late defects list" for a
                // DashboardReservesListViewModel and "Defects list" for any other view model.
                var keyWord = this.ViewModel is DashboardReservesListViewModel ? "Late d" : "D";
                return $"{keyWord}efects list";
            }
        }

        /// <summary>
        /// Returning false lets tracking report the page more than once.
        /// </summary>
        public bool TrackOnce => false;

        #endregion

        #region Constructor

        public ReservesListPage(IPageSkeletonViewModel vm, bool canGoHome = true)
            : base(vm, false, canGoHome)
        {
            // We are on demo site
            if (ApplicationServices.Session.IsDemoSession)
            {
                // Inserting at index 0 places the contact button ahead of any toolbar items
                // already in the list.
                ToolBarItemsPrimary.Insert(0,
                    new SkeletonToolBarItem('\uF059'.ToString(), Wording.Skeleton.contact,
                    new Command(async () => await ApplicationServices.DisplayContactPopup()), awType: FontAwesomeTypes.Solid));
            }

            this.InitializeComponent();
        }
        #endregion
        #region Methods





        /// <summary>
        /// Evenement lorsqu'on change l'orientation
        /// </summary>
        protected override void OnOrientationChanged(PageOrientationEventArgs pageOrientationEventArgs)
        {
            // Only a ReservesListViewModelBase takes a template size, so other view models skip
            // the update and go straight to the base handler.
            if (ViewModel is ReservesListViewModelBase rVM)
            {
                rVM.CurrentTemplateSize = GetTemplateSizeFromWidth(this.Width);
                // The size is set first so the column refresh uses the width after rotation.
                rVM.RefreshColumnsAsync();
            }
            base.OnOrientationChanged(pageOrientationEventArgs);
        }

        /// <summary>
        /// Evenement au premier affichage avec taille connue
        /// </summary>
        protected override void OnFirstSizeAllocated(double width, double height)
        {
            base.OnFirstSizeAllocated(width, height);
            if (ViewModel is ReservesListViewModelBase rVM)
            {
                // This sets the starting size but does not refresh the columns, unlike the
                // orientation handler.
                rVM.CurrentTemplateSize = GetTemplateSizeFromWidth(width);
            }
        }

        /// <summary>
        /// Evenement d'allocation de taille changée
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The background is set to white again on every size allocation, not only the first.
            this.BackgroundColor = Color.White;
        }


        /// <summary>
        /// Converti la taille de la page en taille de template
        /// </summary>
        protected TemplateSize GetTemplateSizeFromWidth(double width)
        {
            // Both bounds of Medium are inclusive: 400 and 800 give Medium, 399.9 gives Small and
            // 800.5 gives Large.
            if (width < 400) return TemplateSize.Small;
            if (width >= 400 && width <= 800) return TemplateSize.Medium;
            return TemplateSize.Large;
        }
        #endregion
    }
}
