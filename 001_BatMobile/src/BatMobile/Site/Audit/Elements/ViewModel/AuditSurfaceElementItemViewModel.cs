/*
 * Wraps a surface element's points in an observable copy. On any change, the handler replaces the
 * model's whole point list with the collection's current items. The model is updated only while
 * LoadEventHandlers is attached; otherwise it keeps its earlier points.
 */
using SolbeRia.PCL.SDK.Observable;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.ViewModel
{
    public class AuditSurfaceElementItemViewModel : AuditComplexElementItemViewModel
    {
        public AuditSurfaceElementItemViewModel(SurfaceAuditElement element) : base(element)
        {
            Points = new ObservableCollectionExtended<Point>(element.Points);
        }

        protected override void Points_CollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Model is SurfaceAuditElement mElement)
            {
                mElement.Points.Clear();
                mElement.Points.AddRange(Points);
            }
        }
    }
}
