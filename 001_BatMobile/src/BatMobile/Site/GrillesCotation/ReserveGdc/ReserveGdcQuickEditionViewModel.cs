/*
 * Quick edition of a GDC reserve that may come with a positioned item to create. When choosing the
 * plan, an item given at construction selects its own plan and centre. Without one, the user picks
 * from all plans of the bien. The base then computes the crop. SaveCreatedPOIAsync persists that
 * item.
 */
using BatMobile.Modules;
using BatMobile.Services;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.GrillesCotation.PositionnableItem;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.GDC;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using SolbeRia.PCL.ResourceBringer;
using SolbeRia.XForms.SDK;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using BatMobile.Utils;

namespace BatMobile.Site.GrillesCotation.ReserveGdc
{
    public class ReserveGdcQuickEditionViewModel : ReserveQuickEditionViewModel
    {
        public PositionnableItemModel ToCreatePOI { get; }

        public new ReserveGdcModel ModelGDC => Model as ReserveGdcModel;
        
        public ReserveGdcQuickEditionViewModel(ReserveModelBase model, PositionnableItemModel poi, ModuleContext moduleContext) : base(model, moduleContext)
        {
            ToCreatePOI = poi;
        }

        protected override async Task<(string, Point)> GetPlanCropInfos()
        {
            BienModel bien;
            // When the parent is not a BienModel, _plan is left unchanged and only the base
            // computation runs.
            if ((bien = await Model.GetParentProjectAsync() as BienModel) != null)
            {
                if (ToCreatePOI != null)
                {
                    // The plan comes from the positioned item itself, so no selector is shown.
                    _plan = await bien.GetPlanFromPositionnableItemAsync(ToCreatePOI);

                    CenteredPosition = await ToCreatePOI.GetPositionAsync();
                }
                // Do we have to open a specific plan for this new reserve
                else
                {
                    var plans = await bien.GetPlansAsync();
                    var selectorVM = new PlanSelectorViewModel(plans.Select(p => p.Id).ToList(), null);
                    await selectorVM.InitAsync();
                    _plan = await selectorVM.ChoosePlanAsync();
                }
            }

            return await base.GetPlanCropInfos();
        }

        public async Task<PositionnableItemModel> SaveCreatedPOIAsync(BienModel bien)
        {
            // Saves and returns the item only when both it and the bien are present. Otherwise it
            // returns null without saving.
            if (ToCreatePOI != null && bien != null)
            {
                await ToCreatePOI.Save().NoSync();
                return ToCreatePOI;
            }

            return null;
        }
    }
}
