/*
 * Exposes a SummaryNews item's icon and text for binding, reading through to the wrapped instance
 * on each access.
 */
namespace BatMobile.Skeleton.ReleaseNotes
{
    public class SummaryNewsViewModel
    {
        public SummaryNews News { get; set; }

        public string AwesomeIcon => News.AwesomeIcon;

        public string Text => News.Text;

        public SummaryNewsViewModel(SummaryNews news)
        {
            News = news;
        }
    }
}
