/*
 * Sizes each plan item tile from the flow list's current width: three tiles per row on iOS tablets
 * and two elsewhere, each three quarters as tall as it is wide, and enables the item's Select
 * command.
 */
using BatMobile.FormTemplates;
using BatMobile.FormTemplates.Audit;
using BatMobile.Site.Audit.Elements.ViewModel;
using SolbeRia.Annotations;
using SolbeRia.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.Site.Audit.Plan
{
    public partial class AuditPlanPage : BatMobile.Skeleton.Framework.PageSkeleton
    {
        void UpdateGrid(TwoWayFlowListView flow, [ItemParameter] AuditElementPlanItemViewModel element)
        {
            element.Select.CanExecute = true;
            // A 900-wide flow gives 300 by 225 tiles here and 450 by 337.5 tiles otherwise.
            if (DeviceInfo.Platform == DevicePlatform.iOS && DeviceInfo.Idiom == DeviceIdiom.Tablet)
            { 
                element.Width = flow.Width / 3;
                element.Height = flow.Width / 3 * 0.75;
                // The early return keeps the two-column sizing below from overwriting the tablet
                // sizes.
                return;
            }
            element.Width = flow.Width / 2;
            element.Height = flow.Width / 2 * 0.75;
        }
    }
}
