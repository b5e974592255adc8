/*
 * Opens the single app-wide database, global-database.db3 in the app data directory, whose tables
 * are the types in this assembly marked GlobalDatabaseTable. InitDatabaseAsync replaces the static
 * Instance before initialising it, so Instance already points at the new manager while its tables
 * are being created.
 */
using BatMobile.Skeleton.Save;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace BatMobile.Database
{
	public class GlobalDatabaseManager : DatabaseManagerBase
	{
		public static GlobalDatabaseManager Instance;

		protected override IEnumerable<Type> GetDatabasableTypes()
		{
			return GetType().GetTypeInfo().Assembly.GetTypes()
				.Where(type => type.GetCustomAttributes(typeof(GlobalDatabaseTable), false).Any());
		}

		public static async Task InitDatabaseAsync()
		{
			Instance = new GlobalDatabaseManager();
			await Instance.InitAsync();
		}

		public override string GetDatabaseFolderPath()
		{
			return PathFactoryBase.CurrentAppDataDirectory;
		}

		public override string GetDatabaseFileName()
		{
			return "global-database.db3";
		}
	}

	public class GlobalDatabaseTable : Attribute
	{
		public GlobalDatabaseTable() { }
	}
}
