/*
 * Gives a yes/no label for the Extract choice and wraps it in a view model; GetSelectedExtract
 * casts the template's stored number back to Extract.
 */
namespace BatMobile.Site.Reserve.Export.Options
{
	public static class ExtractExtensions
	{
		public static string ValueToString(this Extract extract)
		{
			switch (extract)
			{
				case Extract.No:
					return Wording.Skeleton.no;
				// Any value but No, even an undefined number cast from the template, reads as yes.
				default:
				case Extract.Yes:
					return Wording.Skeleton.yes;
			}
		}

		public static ExtractViewModel ToViewModel(this Extract extract) => new ExtractViewModel(extract);
		public static Extract GetSelectedExtract(this ReportOptionsTemplateModel template) => (Extract)template.SelectedExtract;
	}

	public class ExtractViewModel
	{
		public Extract Extract { get; set; }

		public ExtractViewModel(Extract extract)
		{
			Extract = extract;
		}

		public override string ToString() => Extract.ValueToString();
	}
}
