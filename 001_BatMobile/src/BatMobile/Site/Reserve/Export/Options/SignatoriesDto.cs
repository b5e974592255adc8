/*
 * Holds the signatory block of an export: a text shown before the list, and a list of SignatoryDto
 * that starts out empty. SignatoryExtensions turns a Signatory value into its display wording.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BatMobile.Utils;
using SolbeRia.XForms.SDK.Utils;
using Xamarin.Forms;

namespace BatMobile.Site.Reserve.Export.Options
{
    [Serializable]
    public class SignatoriesDto
    {
        public string BeforeText;

        /// <summary>
        /// ItemTypeNameHandling None stops Json.NET from writing $type for list items, even when
        /// the outer serializer settings turn type names on.
        /// </summary>
        [JsonProperty("SignatoriesList", ItemTypeNameHandling = TypeNameHandling.None)]
        public List<SignatoryDto> SignatoriesList;

        public SignatoriesDto()
        {
            SignatoriesList = new List<SignatoryDto>();
        }
    }

    public static class SignatoryExtensions
    {
        public static string ValueToString(this Signatory signatory)
        {
            switch (signatory)
            {
                case Signatory.PropertyManagementCompany:
                    return Wording.Business.propertyManagementCompany;
                case Signatory.CoOwnershipBoard:
                    return Wording.Business.coOwnershipBoard;
                // Any Signatory value other than the two listed gives an empty string.
                default:
                    return string.Empty;
            }
        }
    }
}
