/*
 * Gives the label for a page orientation and wraps it in a view model whose ToString returns it;
 * GetSelectedOrientation casts the template's stored number back to Orientation.
 */
namespace BatMobile.Site.Reserve.Export.Options
{
	#region Orientation

	public static class OrientationExtensions
	{
		public static string ValueToString(this Orientation orientation)
		{
			switch (orientation)
			{
				case Orientation.Landscape:
					return Wording.Business.orientationLandscape;
				// Any value other than Landscape, including an undefined number cast from the
				// template, reads as portrait.
				default:
				case Orientation.Portrait:
					return Wording.Business.orientationPortrait;
			}
		}

		public static OrientationViewModel ToViewModel(this Orientation orientation) => new OrientationViewModel(orientation);
		public static Orientation GetSelectedOrientation(this ReportOptionsTemplateModel template) => (Orientation)template.SelectedOrientation;
	}

	public class OrientationViewModel
	{
		public Orientation Orientation { get; set; }

		public OrientationViewModel(Orientation orientation)
		{
			Orientation = orientation;
		}

		public override string ToString() => Orientation.ValueToString();
	}

	#endregion
}
