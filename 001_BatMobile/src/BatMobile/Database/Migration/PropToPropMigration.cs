/*
 * Generic rule that runs a caller-supplied SQL statement when the table named after T exists and T
 * declares both property names.
 */
using System;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public class PropToPropMigration<T> : IMigratorRule where T : DatabaseTable
    {
        private readonly string _originProp;
        private readonly string _newProp;
        private readonly Func<string> _getQuery;

        public PropToPropMigration(string originProp, string newProp, Func<string> getQuery)
        {
            _originProp = originProp;
            _newProp = newProp;
            _getQuery = getQuery;
        }

        public async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            // The query text is built only when the rule is applied.
            await UserSpaceDatabaseManager.Instance.Query(_getQuery());
        }

        public async Task<bool> CheckRuleConditionAsync(object parameter = null)
        {
            // No ExecutedMigration check here, so the condition holds again on every run while the
            // table and both properties exist.
            var h = await UserSpaceDatabaseManager.Instance.CheckTableExistsAsync(typeof(T).Name) &&
                   typeof(T).GetProperty(_originProp) != null &&
                   typeof(T).GetProperty(_newProp) != null;
            return h;
        }

        public string GetMigrationId()
        {
            return "PropToPropMigration_" + _originProp + "_" + _newProp;
        }
    }
}
