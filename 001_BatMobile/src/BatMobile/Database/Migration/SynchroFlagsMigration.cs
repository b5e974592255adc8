/*
 * Rule that fills in missing local synchronization states for site tiles; both its check and its
 * action need the SitesViewModel passed through Migrator and do nothing with any other parameter.
 */
using BatMobile.Sites;
using BatMobile.Skeleton;
using System;
using System.Linq;
using System.Threading.Tasks;
using static BatMobile.Skeleton.ApplicationServices;

namespace BatMobile.Database.Migration
{
    public class SynchroFlagsMigration : IMigratorRule
    {
        private Func<SitesViewModel, Task> _applyRuleAction;

        public SynchroFlagsMigration(Func<SitesViewModel, Task> applyRuleAction)
        {
            _applyRuleAction = applyRuleAction;
        }

        public async Task ApplyRuleMigrationAsync(object parameter = null)
        {
            var mainVM = parameter as SitesViewModel;
            if (mainVM != null && _applyRuleAction != null)
            {
                await _applyRuleAction(mainVM);
            }
        }

        public Task<bool> CheckRuleConditionAsync(object parameter = null)
        {
            var mainVM = parameter as SitesViewModel;
            if (mainVM != null)
            {
                // True when at least one cached SiteTileViewModel has no state and the session is
                // not a demo one; cache items of other types are ignored.
                return Task.FromResult(mainVM.GetCacheItems().OfType<Site.SiteTileViewModel>().Any(s => !s.HasState()) &&
                                                !Session.IsDemoSession);
            }
            return Task.FromResult(false);
        }

        public string GetMigrationId()
        {
            return "SynchroFlagsMigration";
        }
    }
}
