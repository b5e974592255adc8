/*
 * Migration step with an id, an async check of whether it applies, and the async migration itself.
 */
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
    public interface IMigratorRule
    {
        string GetMigrationId();
        Task<bool> CheckRuleConditionAsync(object parameter = null);
        Task ApplyRuleMigrationAsync(object parameter = null);
    }
}
