/*
 * Shows elements either as a grid or as a tree.
 */
namespace BatMobile.SDK.ElementsVisualizer
{
    public enum VisualizationMode
    {
        Grid,
        Tree
    }
}
