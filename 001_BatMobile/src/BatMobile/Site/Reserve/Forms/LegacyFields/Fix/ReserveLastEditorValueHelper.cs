/*
 * Supplies the full name of the user who last edited the reserve as a string field value, by
 * resolving the LastEditor key through the users accessor.
 */
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using System.Collections.Generic;
using BatMobile.Site.Reserve.Base;
using BatMobile.Database.Accessors;
using BatMobile.Skeleton.Users;
using System.Threading.Tasks;
using BatMobile.Wording;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public class ReserveLastEditorValueHelper : LegacyFieldValueHelper<string>
    {
        public ReserveLastEditorValueHelper(IField field) : base(field)
        {

        }

        public override string GetValue(IFormValues formvalues)
        {
            var lastEditorKey = (formvalues as ReserveModelBase).LastEditor;
            // An unknown user falls back to the raw LastEditor key itself, so the field still
            // shows an identifier when the lookup returns null.
            return Task.Run(() => UsersAccessor.GetUserByKeyAsync(lastEditorKey)).Result?.GetUserFullName() ?? lastEditorKey;
        }

        public override string ValueToString(IFormValues formvalues) => GetValue(formvalues);

        public override string GetDefaultLabel() => Business.defectLastEditor;

        public override IComparer<string> GetValueComparer() => Comparer<string>.Default;
    }
}
