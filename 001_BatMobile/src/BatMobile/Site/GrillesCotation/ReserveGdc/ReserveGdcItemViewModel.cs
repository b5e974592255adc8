/*
 * Lists one GDC reserve, showing whether it has no control point link. Selecting it forwards the
 * item to an optional outer command. Opening the form passes the plan id last given to
 * SetCurrentPlanId, which may be null.
 */
using BatMobile.Modules;
using BatMobile.Site.Decoupage.Model;
using BatMobile.Site.Reserve;
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Item;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BatMobile.Site.GrillesCotation.ReserveGdc
{
    public class ReserveGdcItemViewModel : ReserveItemViewModel
    {
        Command<ReserveGdcItemViewModel> _selectCommand;
        public new ReserveGdcModel ModelGDC
        {
            get => Model as ReserveGdcModel;
            set => Model = value;
        }

        /// <summary>
        /// Computed on each read from the model. Refresh raises its change so the list updates
        /// after the link changes.
        /// </summary>
        public bool IsNotLinked => !ModelGDC.HasPointControle();
        public Command SelectCommand { get; set; }

        string _currentPlanId = null;

        public ReserveGdcItemViewModel(ReserveGdcModel model, ModuleContext moduleContext, Command<ReserveGdcItemViewModel> selectCommand = null) : base(model, moduleContext)
        {
            _selectCommand = selectCommand;
            SelectCommand = new Command(Select);
        }

        void Select()
        {
            // Does nothing when no select command was supplied to the constructor.
            _selectCommand?.Execute(this);
        }

        public override async Task OpenInFormAsync(IReserveAccessService accessService, IEnumerable<ReserveItemViewModel> reserves = null)
        {
            // The `as` cast passes null when the access service is not a ReserveAccessServiceBase.
            await this.OpenReserveFormAsync(accessService as ReserveAccessServiceBase, reserves, _currentPlanId);
        }

        public override void Refresh()
        {
            base.Refresh();

            OnPropertyChanged(nameof(IsNotLinked));
        }

        public void SetCurrentPlanId(string currentPlanId)
        {
            _currentPlanId = currentPlanId;
        }
    }
}
