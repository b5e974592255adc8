/*
 * Wraps a meter element's points in an observable collection built as a copy of element.Points. On
 * any collection change, the handler clears the model's list and refills it from the whole
 * collection. The model's list therefore keeps the view's content and order, but only while
 * LoadEventHandlers is attached.
 */
using SolbeRia.PCL.SDK.Observable;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.ViewModel
{
    public class AuditMeterElementItemViewModel : AuditComplexElementItemViewModel
    {
        public AuditMeterElementItemViewModel(MeterAuditElement element) : base(element)
        {
            Points = new ObservableCollectionExtended<Point>(element.Points);
        }

        protected override void Points_CollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Model is MeterAuditElement mElement)
            {
                mElement.Points.Clear();
                mElement.Points.AddRange(Points);
            }
        }
    }
}
