using System;
using BatMobile.SDK.Controls;
using BatMobile.SDK.Utils.Tracking;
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
        }

        private async void QuickCreation_OnTaken(object sender, EventArgs e) {
            if (this.BindingContext is PlanViewModel planVm) {
                // A failed or cancelled capture is handled and the camera reopens until the entry
                // is valid.
                do {
                    try {
                        await CameraGallery.TakePhoto(planVm.ResQuickEditionVM.Photos);
                    }
                    catch (System.Exception ex) {
                        ex.HandleException();
                    }
                } while (!planVm.ResQuickEditionVM.IsValid);
            }
        }

        private async void QuickCreationInit_OnLoad(object sender, EventArgs e) {
            if (this.BindingContext is PlanViewModel planVM) {
                bool finish = false;

        while (!finish) {
                    await planVM.TryAddQuickReserve();
                    if (planVM.ResQuickEditionVM?.IsValid == true) {
                        // DisplayAlert returns true for the first button, so true means accounting
                        // work.
                        bool result = await this.DisplayAlert("Ajout rapide", "Quelle est le résultat de votre intervention", "Autre intervention (comptable)", "Intervention technique");

                        finish = true;
                        planVM.ResQuickEditionVM.IsAccounting = result;
            await planVM.ResQuickEditionVM.SaveAs(true);
                    } else if (planVM.ResQuickEditionVM != null) {
                        // "Retour" returns true and ends the loop; "Photo" returns false and
                        // retries the add.
                        finish = await this.DisplayAlert("Ajout rapide", "Photo obligatoire !", "Retour", "Photo");

                        if (!finish) {
                            (sender as View)?.Focus();
                        }
                    }
                }

  // The page is popped whether the entry was saved or abandoned.
  await Navigation.PopAsync().ConfigureAwait(true);
  planVM.CancelQuickCreationCommand = null;
  planVM.AddQuickCreationCommand = null;
            }
        }
    }
}
