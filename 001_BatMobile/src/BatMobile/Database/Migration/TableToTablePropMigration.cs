/*
 * Rule that runs a supplied conversion while a source table exists; the target name only feeds the
 * id, e.g. "TableToTablePropMigration_Ged_MyBaseDoc" for the Ged rule.
 */
using System;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public class TableToTablePropMigration : IMigratorRule
    {
        private Func<Task> _applyRuleAction;
        protected string _originTable;
        protected string _newTable;

        public TableToTablePropMigration(string originTable, string newTable, Func<Task> applyRuleAction)
        {
            _originTable = originTable;
            _newTable = newTable;

            _applyRuleAction = applyRuleAction;
        }

        public async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            await _applyRuleAction();
        }

        public async Task<bool> CheckRuleConditionAsync(object parameter = null)
        {
            // Only the source table's existence is checked, so unless the action removes that
            // table the rule applies again on every pass.
            return await UserSpaceDatabaseManager.Instance.CheckTableExistsAsync(_originTable);
        }

        public string GetMigrationId()
        {
            return "TableToTablePropMigration_" + _originTable + "_" + _newTable;
        }
    }
}
