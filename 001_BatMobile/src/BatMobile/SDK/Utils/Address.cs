/*
 * Holds a postal address as three free-text parts and formats them for display.
 */
using System;

namespace BatMobile.SDK.Utils
{
    [Serializable]
    public class Address
    {
        public string NumAndStreet { get; set; }

        public string ZipCode { get; set; }

        public string City { get; set; }

        public string Resume => NumAndStreet + " " + ZipCode + " " + City;

        /// <summary>
        /// The space is added only when ZipCode is set, so a null ZipCode with City "X" gives "X"
        /// rather than " X".
        /// </summary>
        public string ZipCodeCity => ZipCode + (!string.IsNullOrEmpty(ZipCode) ? " " : "") + City;

        public override string ToString()
        {
            // Trim removes the newline and spaces left by empty parts, so an all-null address
            // yields "".
            return (NumAndStreet + '\n' + ZipCode + ' ' + City).Trim();
        }

        public bool IsEmpty() => string.IsNullOrEmpty(NumAndStreet) && string.IsNullOrEmpty(ZipCode) && string.IsNullOrEmpty(City);
    }
}
