/*
 * Maps SplitOption values to display wording and wraps them in SplitOptionViewModel. It also reads
 * a template's selected split option by casting the stored value to SplitOption.
 */
namespace BatMobile.Site.Reserve.Export.Options
{
    public static class SplitOptionsExtensions
    {
        public static string ValueToString(this SplitOption option)
        {
            switch (option)
            {
                case SplitOption.LARGE:
                    // LARGE and DETAILED use the scale 50 and scale 200 wordings, and NONE uses
                    // the real-size wording.
                    return Wording.Business.splitOptionScale50;
                case SplitOption.ADJUSTED:
                    return Wording.Business.splitOptionAdjusted;
                case SplitOption.DETAILED:
                    return Wording.Business.splitOptionScale200;
                case SplitOption.NONE:
                    return Wording.Business.splitOptionRealSize;
                // Values outside the four named cases give an empty string, so the wrapping view
                // model displays nothing.
                default:
                    return string.Empty;
            }
        }

        public static SplitOptionViewModel ToViewModel(this SplitOption option)
        {
            return new SplitOptionViewModel(option);
        }

        public static SplitOption GetSelectedSplitOption(this ReportOptionsTemplateModel template)
        {
            return (SplitOption)template.SelectedSplitOption;
        }
    }
}
