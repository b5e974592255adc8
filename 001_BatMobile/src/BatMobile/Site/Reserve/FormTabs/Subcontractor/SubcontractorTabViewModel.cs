/*
 * Provides the signature tab for a subcontractor reserve. LoadVMAsync initializes the shared
 * edition view model at most once, guarded by its IsLoaded flag. It then retrieves the
 * subcontractor reserve from that model.
 */
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Edition;
using BatMobile.Site.Reserve.OBVOBEX;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.FormTabs.Subcontractor
{
	public class SubcontractorTabViewModel : QuitusSignatureTabViewModelBase
	{
		SubcontractorReserve _subcontractorReserve;
		public ReserveEditionViewModelBase ReserveEditionVM { get; set; }
		public bool IsLoaded { get; set; }

		public SubcontractorTabViewModel(ReserveEditionViewModelBase reserveEditionVM)
			: base(reserveEditionVM?.Model)
		{
			ReserveEditionVM = reserveEditionVM;
		}
		protected override IReserveSignaturable GetSignatureReserve() => _subcontractorReserve;

		public async Task LoadVMAsync()
		{
			if (!ReserveEditionVM.IsLoaded)
			{
				await ReserveEditionVM.InitAsync(null);
				ReserveEditionVM.IsLoaded = true;
			}
			// GetSignatureReserve returns this field, so it must be set before
			// RefreshSignatureInfos reads signature data.
			_subcontractorReserve = await SubcontractorReserve.RetrieveFromReserveAsync(ReserveEditionVM.Model);
			RefreshSignatureInfos();
		}
	}
}
