using Xamarin.Forms;

namespace BatMobile.SDK.ElementsVisualizer
{
    /// <summary>
    /// Templates of an <see cref="ElementsVisualizer"/>: one for the grid mode, one for the tree mode.
    /// </summary>
    public class VisualizationTemplateSelector
    {
        public DataTemplate GridTemplate { get; set; }

        public DataTemplateSelector TreeTemplate { get; set; }
    }
}
