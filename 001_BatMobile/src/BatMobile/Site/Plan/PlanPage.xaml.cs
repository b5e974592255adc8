using System;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Utils.Tracking;
using BatMobile.Site.GrillesCotation.View;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Skeleton.Framework;
using MoreLinq;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Plan {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlanPage : PageSkeleton, ITrackablePage {
        /// <summary>
        /// Name reported to usage tracking; the page is tracked on every visit.
        /// </summary>
        public string FriendlyName => "Drawing";

        public bool TrackOnce => false;

        public PlanPage(IPageSkeletonViewModel vm) : base(vm)
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(offPlanStack, CreateReserveItemTemplate());
            // The quick-creation wizard over the whole page, shown while the view model has it opened.
            mainGrid.Children.Add(new WizardCreationChecklist(vm), 0, 1, 0, 3);
        }

        void DocumentView_DocumentLoaded(object sender, EventArgs e)
        {
            if (ViewModel is PlanViewModel planVM)
            {
                planVM.IsPdfLoaded = true;
            }
        }

        /// <summary>
        /// As on the grid plan: a tap measures in measure mode, else places the reserve being added.
        /// </summary>
        void pdfView_SingleTapped(object sender, SolbeRia.XForms.PointEventArgs e)
        {
            if (ViewModel is PlanViewModel planVM)
            {
                if (planVM.IsInMeasureMode)
                {
                    measureLayer.PdfViewSingleTapped(sender, e);
                }
                else if (planVM.IsInAddMode && planVM.PlanTappedCommand.CanExecute(e.Point))
                {
                    planVM.PlanTappedCommand.Execute(e.Point);
                }
            }
        }

        void pdfView_LongTapped(object sender, SolbeRia.XForms.PointEventArgs e)
        {
            if (ViewModel is PlanViewModel planVM)
            {
                if (planVM.IsInMeasureMode)
                {
                    measureLayer.PdfViewLongTapped(sender, e);
                }
                else if (planVM.LongTapPositionActionsCommand.CanExecute(e.Point))
                {
                    planVM.LongTapPositionActionsCommand.Execute(e.Point);
                }
            }
        }

        /// <summary>
        /// The pins are drawn once the plan is rendered, as on the audit plan.
        /// </summary>
        async void DocumentView_DocumentRendered(object sender, EventArgs e)
        {
            if (ViewModel is PlanViewModel planVM)
            {
                await planVM.DisplayElementsAsync(System.Threading.CancellationToken.None);
            }
        }
    }
}
