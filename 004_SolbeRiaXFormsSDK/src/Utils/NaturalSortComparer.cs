using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SolbeRia.XForms.SDK.Utils
{
    /// <summary>
    /// Orders strings with numbers by the numbers' values: "Lot 2" before "Lot 10".
    /// </summary>
    public class NaturalSortComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            var xParts = Regex.Split(x ?? string.Empty, @"(\d+)");
            var yParts = Regex.Split(y ?? string.Empty, @"(\d+)");
            for (var i = 0; i < Math.Min(xParts.Length, yParts.Length); i++)
            {
                int result;
                // Split puts the numbers at the odd indexes: the longer number (leading zeros aside) is the greater.
                if (i % 2 == 1)
                {
                    var xNumber = xParts[i].TrimStart('0');
                    var yNumber = yParts[i].TrimStart('0');
                    result = xNumber.Length != yNumber.Length ? xNumber.Length.CompareTo(yNumber.Length) : string.CompareOrdinal(xNumber, yNumber);
                }
                else
                {
                    result = string.Compare(xParts[i], yParts[i], StringComparison.CurrentCultureIgnoreCase);
                }
                if (result != 0)
                    return result;
            }
            return xParts.Length.CompareTo(yParts.Length);
        }
    }
}
