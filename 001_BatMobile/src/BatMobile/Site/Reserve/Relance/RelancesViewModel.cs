/*
 * Drives reminders for a single reserve through a ReserveRelanceService. A successful send sets
 * HasChanged, raises RelanceAdded and calls the changeConfirmed callback. RelanceRemoved is an
 * event handler that records the same change without sending anything. Analytics are tracked after
 * every attempt, with its success flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Services;
using BatMobile.Site.Reserve.Base;
using SolbeRia.XForms.SDK.Utils;

namespace BatMobile.Site.Reserve.Relance
{
    public class RelancesViewModel : ObservableObject
    {
        private readonly ReserveModelBase _reserve;
        private readonly ReserveRelanceService _relanceHelper;
        private readonly Action _changeConfirmed;

        public event EventHandler RelanceAdded;
        public bool HasChanged { get; private set; }

        public bool CanSendRelance
        {
            get;
            set;
        } = false;

        public RelancesViewModel(ReserveModelBase reserve, Action changeConfirmed)
        {
            _reserve = reserve;
            // A one-element list, so each reminder covers only this reserve.
            _relanceHelper = new ReserveRelanceService(new List<ReserveModelBase> { _reserve });
            _changeConfirmed = changeConfirmed;
        }

        public async Task SendRelanceAsync()
        {
            bool succes = false;
            if (await _relanceHelper.SendRelanceMailAsync())
            {
                succes = true;
                HasChanged = true;
                RelanceAdded?.Invoke(this, EventArgs.Empty);
                // Invoked without a null check, so the constructor must receive a non-null action.
                _changeConfirmed();
            }
            // Tracked on failure too, with succes left false.
            SegmentAnalyticsService.TrackDefectReminder(true, succes);
        }

        public void RelanceRemoved(object sender, EventArgs e)
        {
            HasChanged = true;
            _changeConfirmed();
        }
    }
}
