/*
 * Drives the plan page's quick reserve creation: one handler keeps taking photos until the quick
 * edition is valid, the other adds a quick reserve, asks what kind of intervention it was, saves
 * it, then leaves the page and clears both quick creation commands.
 */
using System;
using BatMobile.Navigation;
using BatMobile.Reservations;
using BatMobile.Reservations.Planning;
using BatMobile.SDK.Controls.ImageTake;
using BatMobile.Skeleton.Framework;
using Xamarin.Forms;

namespace BatMobile.Site.Plan {
    public partial class PlanPage : PageSkeleton, ITrackablePage {
        private async void QuickCreation_OnTaken(object sender, EventArgs e) {
            if (this.BindingContext is PlanViewModel planVm) {
                // A failed photo is reported and the camera opens again; only a valid quick
                // edition ends the loop.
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
                        // The accept button, the accounting one, returns true and marks the
                        // reserve as accounting; the technical one returns false.
                        bool result = await this.DisplayAlert("Ajout rapide", "Quelle est le résultat de votre intervention", "Autre intervention (comptable)", "Intervention technique");

                        finish = true;
                        planVM.ResQuickEditionVM.IsAccounting = result;
            await planVM.ResQuickEditionVM.SaveAs(true);
                    } else if (planVM.ResQuickEditionVM != null) {
                        // "Retour" returns true and leaves without saving; "Photo" returns false,
                        // so the loop tries to add the reserve again.
                        finish = await this.DisplayAlert("Ajout rapide", "Photo obligatoire !", "Retour", "Photo");

                        if (!finish) {
                            (sender as View)?.Focus();
                        }
                    }
                }

  await Navigation.PopAsync().ConfigureAwait(true);
  planVM.CancelQuickCreationCommand = null;
  planVM.AddQuickCreationCommand = null;
            }
        }
    }
}
