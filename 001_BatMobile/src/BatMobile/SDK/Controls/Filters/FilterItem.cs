/*
 * Plain data for one filter option: a display label and a string value, with a DateFilterItem
 * variant adding IsValueDate and IsDefaultItem flags.
 */
using Humanizer;
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.Filters
{
	public class FilterItem
	{
        public string Label { get; set; }
        public string Value { get; set; }

        public FilterItem()
        {

        }

        public FilterItem(string label, string value)
        {
            Label = label;
            Value = value;
        }



    }

    public class DateFilterItem : FilterItem
    {
        public bool IsValueDate { get; set; }

        public bool IsDefaultItem { get; set; }

        public DateFilterItem(bool isDefaultItem = false) : base()
        {
            IsDefaultItem = isDefaultItem;
        }

        /// <summary>
        /// Items built from a label and a value are never default items.
        /// </summary>
        public DateFilterItem(string label, string value) : base(label, value)
        {
            IsDefaultItem = false;
        }

    }
}
