/*
 * Maps each property type value to its localized label from the Business or Skeleton wording
 * resources, and gives the fixed order in which the types are listed.
 */
using BatMobile.Wording;
using System.Collections.Generic;

namespace BatMobile.Site.Decoupage.Model.Infos
{
    public static class BienEnumExtensions
    {
        /// <summary>
        /// Any value not covered by a case gets defaultValue back, which is an empty string unless
        /// the caller passes another one.
        /// </summary>
        public static string ValueToString(this BienEnum mode, string defaultValue = "")
        {
            switch (mode)
            {
                case BienEnum.APARTEMENT:
                    return Business.apartment;
                case BienEnum.MAISON:
                    return Business.house;
                case BienEnum.PARTIES_COMMUNES:
                    return Business.commonPart;
                case BienEnum.LOCAL_COMMERCIAL:
                    return Business.localCommercial;
                case BienEnum.BUREAUX:
                    return Business.offices;
                case BienEnum.OTHER:
                    return Wording.Skeleton.other;
                default:
                    return defaultValue;
            }
        }

        /// <summary>
        /// A new list is built on each call, so a caller can change the result without affecting
        /// later calls.
        /// </summary>
        public static IEnumerable<BienEnum> GetOrderedBiensEnum() => new List<BienEnum>()
        {
            BienEnum.APARTEMENT,
            BienEnum.MAISON,
            BienEnum.PARTIES_COMMUNES,
            BienEnum.LOCAL_COMMERCIAL,
            BienEnum.BUREAUX,
            BienEnum.OTHER
        };
    }
}
