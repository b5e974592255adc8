/*
 * Exposes the next-contributor state of a reserve as a read-only legacy form field value. The
 * helper fetches the state through the reserve model's asynchronous lookup, and the extension
 * method turns the enum into wording text for display. Sorting uses the enum's default comparer,
 * so order follows the numeric values of NextContributorState.
 */
using BatMobile.Site.Reserve.MultiLevel;
using System.Collections.Generic;
using System.Threading.Tasks;
using BatMobile.Site.Reserve.Base;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using BatMobile.Wording;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Fix
{
    public static class NextContributorStateExtensions
    {
        public static string ValueToString(this NextContributorState state)
        {
            switch (state)
            {
                case NextContributorState.None:
                    return Wording.Skeleton.noValue_m;
                case NextContributorState.MeAndMyCompany:
                    return Business.meOrMyCompany;
                case NextContributorState.Other:
                    return Wording.Skeleton.other;
                default:
                    // Any value outside the three named cases yields an empty string rather than
                    // an error.
                    return string.Empty;
            }
        }
    }

    public class NextContributorValueHelper : LegacyFieldValueHelper<NextContributorState>
    {
        public NextContributorValueHelper(IField field) : base(field)
        {

        }

        public override NextContributorState GetValue(IFormValues formValues)
        {
            // The asynchronous lookup is started on a thread-pool task and .Result blocks until it
            // finishes, so callers get a plain value. formValues must be a ReserveModelBase for
            // the cast to produce an object.
            return Task.Run(() => (formValues as ReserveModelBase).GetUserNextContributorStateAsync()).Result;
        }

        public override string ValueToString(IFormValues formValues)
        {
            return GetValue(formValues).ValueToString();
        }

        public override string GetDefaultLabel() => Business.nextContributor;

        public override IComparer<NextContributorState> GetValueComparer() => Comparer<NextContributorState>.Default;
    }
}
