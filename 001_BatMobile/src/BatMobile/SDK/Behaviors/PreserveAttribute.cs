/*
 * Attribute that can mark any code element and carries two public flags, set through constructors
 * and otherwise unused here.
 */
using System;
namespace BatMobile.SDK.Behaviors
{
    [AttributeUsage(AttributeTargets.All)]
    public class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;

        public PreserveAttribute(bool allMembers, bool conditional = false)
        {
            AllMembers = allMembers;
            Conditional = conditional;
        }

        public PreserveAttribute()
        {
        }

        /// <summary>
        /// Sets only AllMembers, leaving Conditional at its default false.
        /// </summary>
        public PreserveAttribute(bool allMembers) => AllMembers = allMembers;
    }
}
