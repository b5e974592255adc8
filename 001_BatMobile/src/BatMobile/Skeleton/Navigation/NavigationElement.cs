using System;

namespace BatMobile.Skeleton.Navigation
{
    /// <summary>Element of the navigation history.</summary>
    public sealed class NavigationElement
    {
        // Members  ----------------------------------------------------------
        /// <summary>We store the date at which the element was created.</summary>
        public DateTime Date
        {
            get;
            // Private setters keep the element immutable once it is in the history.
            private set;
        } // Date

        /// <summary>Navigation parameter associated to this element.</summary>
        public INavigationParameter Parameter
        {
            get;
            private set;
        } // Parameter

        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="parameter"></param>
        public NavigationElement(INavigationParameter parameter)
        {
            // Stored as given, with no null check.
            Parameter = parameter;
            // Stamped once in UTC at construction and never changed afterwards, so history entries
            // can be ordered by creation time whatever the device time zone.
            Date = DateTime.UtcNow;
        } // NavigationElement
    } // class NavigationElement
}
