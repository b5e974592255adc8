/*
 * Same pattern for the page break choice: a yes/no label, a view model returning it from ToString,
 * and a cast of the template's stored number back to PageBreak.
 */
namespace BatMobile.Site.Reserve.Export.Options
{
	#region PageBreak

	public static class PageBreakExtensions
	{
		public static string ValueToString(this PageBreak pageBreak)
		{
			switch (pageBreak)
			{
				case PageBreak.No:
					return Wording.Skeleton.no;
				// Anything other than No, even an undefined value, reads as yes.
				default:
				case PageBreak.Yes:
					return Wording.Skeleton.yes;
			}
		}

		public static PageBreakViewModel ToViewModel(this PageBreak pageBreak) => new PageBreakViewModel(pageBreak);
		public static PageBreak GetSelectedPageBreak(this ReportOptionsTemplateModel template) => (PageBreak)template.SelectedPageBreak;
	}

	public class PageBreakViewModel
	{
		public PageBreak PageBreak { get; set; }

		public PageBreakViewModel(PageBreak pageBreak)
		{
			PageBreak = pageBreak;
		}

		public override string ToString() => PageBreak.ValueToString();
	}

	#endregion
}
