/*
 * Helpers for GED paths and sizes: joining path parts with a backslash, and turning a byte count
 * into a readable size in KB, MB or GB.
 */
using BatMobile.Site.GED.Docs;
using BatMobile.Site.GED.Folders;
using BatMobile.Skeleton.Framework;
using BatMobile.SkeletonImpl.Serialization;

namespace BatMobile.Site.GED.Utils
{
	public static class GedTools
	{
		public static string CombineForGed(string str1, string str2)
		{
			var res = str1;
			// A backslash is added only when neither side already has one at the join: (\A, B)
			// gives \A\B, and (\, A) gives \A.
			res += res.EndsWith(@"\") || str2.StartsWith(@"\") ? "" : @"\";
			res += str2;
			return res;
		}

		public static string GetGedItemSizeToString(long size)
		{
			// Sizes below 1024*1024 bytes are shown in KB, so 1536 gives 1.5 followed by the KB
			// label.
			if (size < 1048576)
			{
				return string.Format("{0:0.0} {1}", (size / 1024f), Wording.Ged.KB);
			}
			else if (size < 1073741824)
			{
				return string.Format("{0:0.0} {1}", (size / 1024f / 1024f), Wording.Ged.MB);
			}
			else
			{
				return string.Format("{0:0.0} {1}", (size / 1024f / 1024f / 1024f), Wording.Ged.GB);
			}
		}
	}
}
