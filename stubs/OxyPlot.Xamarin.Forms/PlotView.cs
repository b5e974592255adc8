// Stand-in for the OxyPlot.Xamarin.Forms package: a plain Xamarin.Forms view holding the plot model
// (OxyPlot.Core is served and used as it is). No platform renderer is rebuilt here, so nothing is drawn.
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : View
    {
        public static readonly BindableProperty ModelProperty = BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }
    }
}
