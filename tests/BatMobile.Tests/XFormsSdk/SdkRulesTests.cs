/*
 * Checks helpers of the XForms SDK: name ranking and string comparison in Tools, and day counting
 * in WeekMode.
 */
using System;
using System.Linq;
using SolbeRia.XForms.SDK.Utils;
using Xunit;

namespace BatMobile.Tests.XFormsSdk
{
    public class SdkRulesTests
    {
        [Fact]
        public void Tools_RankNamesByTheirNumberAndTakeEmptyAsNull()
        {
            // Numbers rank by value, "3,5 bis" between 2 and 10 and "Lot" last; null equals the
            // empty string.
            Assert.Equal(new[] { "2", "3,5 bis", "10", "Lot" }, new[] { "10", "Lot", "3,5 bis", "2" }.OrderBy(Tools.StringToDouble));
            Assert.True(((string)null).CheckStringsEquality(string.Empty));
            Assert.False("a".CheckStringsEquality("b"));
        }

        [Fact]
        public void WeekMode_DelayCountsTheDaysOfTheMode()
        {
            var friday = new DateTime(2024, 3, 1);
            var monday = new DateTime(2024, 3, 4);

            // From a Friday to the next Monday: one working day, two or three under the other
            // modes, minus one backwards.
            Assert.Equal(1, WeekMode.Working.ComputeDelay(friday, monday));
            Assert.Equal(2, WeekMode.SundayTosaturday.ComputeDelay(friday, monday));
            Assert.Equal(3, WeekMode.SundayTosunday.ComputeDelay(friday, monday));
            Assert.Equal(-1, WeekMode.Working.ComputeDelay(monday, friday));
        }
    }
}
