namespace SolbeRia.Annotations.Tools
{
    /// <summary>
    /// Tools of the annotation screen: drawing tools, then the hand and the actions on the whole image.
    /// </summary>
    public enum AnnotationToolType
    {
        Pencil,
        Line,
        Arrow,
        Rectangle,
        Ellipse,
        Text,
        Eraser,
        Hand,
        CropRotate,
        Rotate,
        Horodatage
    }

    public static class AnnotationToolTypeExtensions
    {
        /// <summary>
        /// Actions on the whole image, not offered among the drawing tools.
        /// </summary>
        public static bool IsActionTool(this AnnotationToolType tool)
        {
            return tool == AnnotationToolType.CropRotate || tool == AnnotationToolType.Rotate || tool == AnnotationToolType.Horodatage;
        }

        public static bool IsTextTool(this AnnotationToolType tool)
        {
            return tool == AnnotationToolType.Text;
        }

        /// <summary>
        /// Shapes drawn from the first to the last point of the touch.
        /// </summary>
        public static bool IsShapeTool(this AnnotationToolType tool)
        {
            return tool == AnnotationToolType.Line || tool == AnnotationToolType.Arrow || tool == AnnotationToolType.Rectangle || tool == AnnotationToolType.Ellipse;
        }

        /// <summary>
        /// Annotations filled with their colour (text glyphs) rather than outlined with it.
        /// </summary>
        public static bool IsDefaultShapeSolid(this AnnotationToolType tool)
        {
            return tool.IsTextTool();
        }

        /// <summary>
        /// Shapes that have an inside, which may get a second colour.
        /// </summary>
        public static bool IsClosedShape(this AnnotationToolType tool)
        {
            return tool == AnnotationToolType.Rectangle || tool == AnnotationToolType.Ellipse;
        }

        /// <summary>
        /// Font Awesome glyph of the tool.
        /// </summary>
        public static string GetIcon(this AnnotationToolType tool)
        {
            switch (tool)
            {
                case AnnotationToolType.Pencil: return "\uF303";
                case AnnotationToolType.Line: return "\uF068";
                case AnnotationToolType.Arrow: return "\uF061";
                case AnnotationToolType.Rectangle: return "\uF0C8";
                case AnnotationToolType.Ellipse: return "\uF111";
                case AnnotationToolType.Text: return "\uF031";
                case AnnotationToolType.Eraser: return "\uF12D";
                case AnnotationToolType.Hand: return "\uF256";
                case AnnotationToolType.CropRotate: return "\uF125";
                case AnnotationToolType.Rotate: return "\uF01E";
                default: return "\uF017";
            }
        }
    }
}
