/*
 * Keeps an in-memory list of navigation parameters, each wrapped with a date, in the order they
 * were added, and returns them either all or from a given date onward.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Skeleton.Navigation
{
    public class NavigationHistory
    {
        List<NavigationElement> _history = new List<NavigationElement>();

        public void Add(INavigationParameter param)
        {
            _history.Add(new NavigationElement(param));
        }

        /// <summary>
        /// Get navigation from date
        /// </summary>
        /// <param name="date">null if you want all</param>
        /// <returns></returns>
        public IEnumerable<INavigationParameter> GetFrom(DateTime? date)
        {
            if (date == null)
            {
                return _history.Select(e => e.Parameter);
            }
            // SkipWhile drops only the leading entries older than date and stops at the first one
            // that is not, so any later entry is returned even if it is older.
            return _history.SkipWhile(e => e.Date < date).Select(e => e.Parameter);
        }
    }
}
