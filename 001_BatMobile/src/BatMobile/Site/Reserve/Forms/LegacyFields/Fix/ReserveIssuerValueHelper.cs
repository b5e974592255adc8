/*
 * Supplies the reserve issuer's full name as a string field value, looking the user up by the
 * issuer key held on the reserve model.
 */
using BatMobile.Database.Accessors;
using BatMobile.Skeleton.Users;
using BatMobile.Wording;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Base;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public class ReserveIssuerValueHelper : LegacyFieldValueHelper<string>
    {
        public ReserveIssuerValueHelper(IField field) : base(field)
        {

        }

        public override string GetValue(IFormValues formvalues)
        {
            var issuerKey = (formvalues as ReserveModelBase).GetIssuerKey();
            // The user lookup runs on a thread-pool task and .Result waits for it. If no user
            // comes back, the null-conditional chain falls back to an empty string, which is also
            // the display text.
            return Task.Run(() => UsersAccessor.GetUserByKeyAsync(issuerKey)).Result?.GetUserFullName() ?? string.Empty;
        }

        public override string ValueToString(IFormValues formvalues) => GetValue(formvalues);

        public override string GetDefaultLabel() => Business.issuer;

        public override IComparer<string> GetValueComparer() => Comparer<string>.Default;
    }
}
