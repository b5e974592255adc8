/*
 * Exposes the site name from site-specific form values as a read-only legacy field value, labelled
 * with the site wording and sorted with the default string comparer.
 */
using System;
using System.Collections.Generic;
using BatMobile.FormTemplates;
using SolbeRia.Forms.Core.Values;
using SolbeRia.Forms.Core.Fields;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public class SiteValueHelper : LegacyFieldValueHelper<string>
    {
        public SiteValueHelper(IField field) : base(field)
        {
        }

        public override string GetValue(IFormValues formValues)
        {
            var siteData = formValues as ISiteFormValues;
            // Form values that are not ISiteFormValues yield an empty string; otherwise the name
            // is read through Root.SiteInfos.
            return siteData != null ? siteData.Root.SiteInfos.Name : string.Empty;
        }

        public override string ValueToString(IFormValues formValues)
        {
            return GetValue(formValues);
        }

        public override void SetValue(IFormValues formValues, string value)
        {
            // Writes are refused because the value comes from the site data, not from the field's
            // own storage.
            throw new NotSupportedException();
        }

        public override string GetDefaultLabel()
        {
            return Wording.Business.site;
        }

        public override IComparer<string> GetValueComparer()
        {
            return Comparer<string>.Default;
        }
    }
}
