/*
 * Holds one summary line: an icon identifier and its text.
 */
namespace BatMobile.Skeleton.ReleaseNotes
{
    public class SummaryNews
    {
        public string AwesomeIcon;
        public string Text;
    }
}
