/*
 * Opens one database per user and space: the folder is that user's directory and the file name is
 * the space plus an underscore and database.db3, or just database.db3 when the space is blank, so
 * space "A" gives "A_database.db3". Its tables are the types marked DatabaseTable as Standard;
 * DemoOnly types get tables only when InitDemoAsync runs on an open connection. InitDatabaseAsync
 * replaces the static Instance, and closing resets Infos to the default.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace BatMobile.Database
{
	public struct DatabaseInfos
	{
		/// <summary>
		/// Both fields null; CloseDatabaseAsync puts this back so a closed manager names no user or
		/// space.
		/// </summary>
		public static readonly DatabaseInfos Default = new DatabaseInfos(null, null);

		public string User { get; set; }
		public string Space { get; set; }

		public DatabaseInfos(string user, string space)
		{
			User = user;
			Space = space;
		}
	}

	public class UserSpaceDatabaseManager : DatabaseManagerBase
	{
		public static UserSpaceDatabaseManager Instance;
		public DatabaseInfos Infos { get; private set; }

		/// <summary>
		/// Instances are built by InitDatabaseAsync, which also opens the connection.
		/// </summary>
		protected UserSpaceDatabaseManager(DatabaseInfos infos)
		{
			Infos = infos;
		}

		protected override IEnumerable<Type> GetDatabasableTypes()
		{
			return GetType().GetTypeInfo().Assembly.GetTypes()
				.Where(type =>
					type.GetCustomAttributes(typeof(DatabaseTable), false).Any() &&
					(type.GetCustomAttribute(typeof(DatabaseTable)) as DatabaseTable).Type == DatabaseTableType.Standard);
		}

		public static async Task InitDatabaseAsync(string userId, string space)
		{
			Instance = new UserSpaceDatabaseManager(new DatabaseInfos(userId, space));
			await Instance.InitAsync();
		}

		public static string GetDatabaseDefaultFileName(string space)
		{
			return (string.IsNullOrWhiteSpace(space) ? string.Empty : space + "_") + DatabaseNameSuffix;
		}

		public static string GetDatabaseDefaultPath(string userId, string space)
		{
			return System.IO.Path.Combine(PathFactoryBase.GetUserDirectory(userId), GetDatabaseDefaultFileName(space));
		}

		public override string GetDatabaseFolderPath()
		{
			return PathFactoryBase.GetUserDirectory(Infos.User);
		}

		public override string GetDatabaseFileName()
		{
			return GetDatabaseDefaultFileName(Infos.Space);
		}

		public override async Task CloseDatabaseAsync()
		{
			await base.CloseDatabaseAsync();
			Infos = DatabaseInfos.Default;
		}

		/// <summary>
		/// Needs the connection opened by InitDatabaseAsync; adds the DemoOnly tables that
		/// initialisation skipped.
		/// </summary>
		public async Task InitDemoAsync()
		{
			IEnumerable<Type> types = GetType().GetTypeInfo().Assembly.GetTypes()
					.Where(type =>
						type.GetCustomAttributes(typeof(DatabaseTable), false).Any() &&
						(type.GetCustomAttribute(typeof(DatabaseTable)) as DatabaseTable).Type == DatabaseTableType.DemoOnly);
			foreach (var type in types)
			{
				await _connection.CreateTableAsync(type).NoSync();
			}
		}
	}
}
