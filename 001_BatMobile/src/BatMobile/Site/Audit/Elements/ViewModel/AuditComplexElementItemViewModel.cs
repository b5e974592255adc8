/*
 * Base class for view models whose element has a point list. Derived constructors assign Points
 * after this constructor has run. The weak handler wraps the abstract Points_CollectionChanged and
 * is attached or detached by LoadEventHandlers and UnloadEventHandlers. Each call to
 * LoadEventHandlers adds one more subscription, so calls should be paired with unloads.
 */
using SolbeRia.PCL.SDK.Observable;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace BatMobile.Site.Audit.Elements.ViewModel
{
    public abstract class AuditComplexElementItemViewModel : AuditElementPlanItemViewModel
    {
        public ObservableCollectionExtended<Point> Points { get; protected set; }

        protected WeakEventHandler<NotifyCollectionChangedEventArgs> _pointsCollectionChangedHandler;

        public AuditComplexElementItemViewModel(AuditElement element) : base(element)
        {
            // The handler is only created here, because Points is still null until the derived
            // constructor assigns it; callers must call LoadEventHandlers to subscribe.
            _pointsCollectionChangedHandler = new WeakEventHandler<NotifyCollectionChangedEventArgs>(Points_CollectionChanged);
        }

        protected abstract void Points_CollectionChanged(
            object sender, NotifyCollectionChangedEventArgs e);

        public void UnloadEventHandlers()
        {
            if (Points != null)
            {
                Points.CollectionChanged -= _pointsCollectionChangedHandler.Handler;
            }
        }

        public void LoadEventHandlers()
        {
            if (Points != null)
            {
                Points.CollectionChanged += _pointsCollectionChangedHandler.Handler;
            }
        }
    }
}
