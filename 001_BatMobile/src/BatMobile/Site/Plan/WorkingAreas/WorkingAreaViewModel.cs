/*
 * Wraps one working area for binding and exposes its points straight from the wrapped area, so
 * views need not reach into Area.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace BatMobile.Site.Plan.WorkingAreas
{
    public class WorkingAreaViewModel : SolbeRia.XForms.SDK.Utils.ObservableObject
    {
        public WorkingArea Area { get; set; }

        public IEnumerable<Point> Points => Area.Points;

        public WorkingAreaViewModel(WorkingArea area)
        {
            Area = area;
        }
    }
}
