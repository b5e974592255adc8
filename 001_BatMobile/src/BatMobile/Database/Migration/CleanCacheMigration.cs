/*
 * Migration rule that empties temporary files: every cache file whose name contains
 * PieceJointe.TagTemp is deleted in all its formats, then the temporary minute element pictures
 * are cleared. CheckRuleConditionAsync returns true unconditionally, so the rule applies whenever
 * it is checked.
 */
using BatMobile.Database.Accessors;
using BatMobile.Services;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Database.Migration
{
	public class CleanCacheMigration : IMigratorRule
	{
		public async Task ApplyRuleMigrationAsync(object parameter = null)
		{
			var files = await SDK.Utils.IOHelper.GetFiles(PathFactoryBase.CacheDirectory, null).NoSync();
			foreach (var fileToClean in files.Where(f => f.Name.Contains(PieceJointe.TagTemp)))
			{
				await ResourceBringerService.Instance.DeleteFileFromCacheAllFormatsAsync(fileToClean.Name).NoSync();
			}
			await MinutesAccessor.ClearTempMinuteElementPicturesAsync().NoSync();
		}

		public async Task<bool> CheckRuleConditionAsync(object parameter = null)
		{
			return true;
		}

		public string GetMigrationId()
		{
			return "CleanCacheMigration";
		}
	}
}
