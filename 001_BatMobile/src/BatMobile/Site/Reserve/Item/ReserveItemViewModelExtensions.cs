using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.Resolver;
using BatMobile.Skeleton;
using BatMobile.Skeleton.Edition;
using BatMobile.Skeleton.Framework;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Users;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Item
{
    public static class ReserveItemViewModelExtensions
    {
        /// <summary>
        /// Opens the reserve's form and navigates to it: the subcontractor's form for a
        /// subcontractor, else the edition form, which goes through the given reserves in their
        /// order and knows the plan it was opened from.
        /// </summary>
        public static async Task OpenReserveFormAsync(this ReserveViewModelBase reserveVM, ReserveAccessServiceBase accessService, IEnumerable<ReserveItemViewModel> reserves = null, string idPlan = null)
        {
            PageSkeleton page;
            if (ApplicationServices.Session.CurrentUser.IsSubcontractor()
                && reserveVM.Model.Accept(new ReserveEditionSubcontractorViewModelResolver(accessService)) is ReserveEditionSubcontractorViewModel subVM)
            {
                page = new ReserveFormPageSubcontractor(new SubcontractorReserveFormViewModel(subVM, accessService));
            }
            else
            {
                var editionVM = reserveVM.Model.Accept(new ReserveEditionViewModelResolver(accessService));
                editionVM.FromPlanId = idPlan;
                page = new ReserveFormPage(new ReserveFormViewModel(editionVM, accessService,
                    reserves != null ? new DocumentEditionSequenceManager(reserves.Select(r => (DocumentBase)r.Model).ToList()) : null));
            }
            await AppViewModel.Instance.NavigateAsync(page, true);
        }

        /// <summary>
        /// The due date shows in the raised colour once it is past and the reserve still open.
        /// </summary>
        public static Color GetDateLabelColor(this ReserveViewModelBase reserveVM)
        {
            var model = reserveVM.Model;
            bool isLate = model.DateButoirMode == DateButoirModes.Date && model.DateButoir.Date < DateTime.Today && !model.State.IsClosed();
            return isLate ? (Color)Application.Current.Resources["RaisedColor"] : Color.Default;
        }
    }
}
