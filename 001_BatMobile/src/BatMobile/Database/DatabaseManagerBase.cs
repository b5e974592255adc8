/*
 * Wraps one SQLite file behind an async sqlite-net connection and gives derived managers shared
 * table setup, lookups, saves and deletes. A subclass supplies the folder, the file name and the
 * record types. InitAsync creates the folder, opens the connection in _connection and creates a
 * table per type, and the query and delete methods need that connection open. CloseDatabaseAsync
 * closes and nulls it. Bulk saves and deletes run inside one transaction, so a failing item rolls
 * back the whole batch.
 */
using BatMobile.Skeleton.Save;
using BatMobile.Utils;
using MoreLinq;
using PCLStorage;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BatMobile.Database
{
	public abstract class DatabaseManagerBase
	{
		/// <summary>
		/// Set by InitAsync and cleared by CloseDatabaseAsync; shared by the query, save and delete
		/// methods.
		/// </summary>
		protected SQLiteAsyncConnection _connection;

		protected const string DatabaseNameSuffix = "database.db3";

		protected abstract IEnumerable<Type> GetDatabasableTypes();
		public abstract string GetDatabaseFolderPath();
		public abstract string GetDatabaseFileName();

		protected async Task InitAsync()
		{
			await SDK.Utils.IOHelper.CreateDirectoryStructureIfNeeded(GetDatabaseFolderPath()).NoSync();
			// DateTime values are stored as ticks rather than text; the folder has to exist first,
			// hence the directory creation just above.
			_connection = new SQLiteAsyncConnection(GetDatabaseFilePath(), storeDateTimeAsTicks: true);

			await InitDatabaseTablesAsync().NoSync();
		}

		protected async Task InitDatabaseTablesAsync()
		{
			try
			{
				IEnumerable<Type> types = GetDatabasableTypes();
				foreach (var type in types)
				{
					// A thrown exception ends the loop, so types after the failing one get no
					// table; the message is only printed.
					await _connection.CreateTableAsync(type).NoSync();
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		public string GetDatabaseFilePath()
		{
			return System.IO.Path.Combine(GetDatabaseFolderPath(), GetDatabaseFileName());
		}

		public virtual async Task CloseDatabaseAsync()
		{
			await _connection.CloseAsync().NoSync();
			_connection = null;
		}

		public async Task<bool> CheckTableExistsAsync(string tableName)
		{
			string tableExistsQuery = "SELECT * FROM sqlite_master WHERE type = 'table' AND tbl_name = ?;";
			try
			{
				// ExecuteScalar reads the first column of the first matching row, which is null
				// when no table has that name; any error also yields false.
				return await _connection.ExecuteScalarAsync<string>(tableExistsQuery, tableName).NoSync() != null;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public async Task DeleteTableAsync(string tableName)
		{
			// Single quotes in the name are doubled so the whole name stays inside the quoted
			// identifier.
			await _connection.ExecuteScalarAsync<string>($"DROP Table '{tableName?.Replace("'", "''")}'");
		}

		public async Task ClearDatabaseAsync()
		{
			// TableMappings holds only the types this connection has mapped, such as those created
			// at init; a table that fails to clear is skipped so the rest are still emptied.
			foreach (var tableMapping in _connection.TableMappings)
			{
				try
				{
					await _connection.DeleteAllAsync(tableMapping).NoSync();
				}
				catch { }
			}
			// VACUUM rebuilds the file so the space freed by the deletes is given back.
			await _connection.ExecuteAsync("VACUUM").NoSync();
		}

		public async Task<bool> DeleteBulkAsync(IEnumerable<ISavable> items)
		{
			try
			{
				// All deletes share one transaction: one failure rolls back every delete and the
				// method returns false.
				await _connection.RunInTransactionAsync(conn =>
				{
					foreach (var item in items)
					{
						conn.Delete(item);
					}
				}).NoSync();

				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				return false;
			}
		}

		public async Task DeleteWhereAsync<T>(string whereClause)
		{
			await _connection.DeleteWhereAsync<T>(whereClause).NoSync();
		}

		public async Task DeleteAllAsync<T>()
		{
			await _connection.DeleteAllAsync<T>().NoSync();
		}

		public async Task DeleteAllAsync(Type type)
		{
			await _connection.DeleteAllAsync(type).NoSync();
		}

		public async Task DeleteAsync(ISavable item)
		{
			await _connection.DeleteAsync(item).NoSync();
		}

		public async Task DeleteAsync<T>(string id)
		{
			await _connection.DeleteAsync<T>(id).NoSync();
		}

		public async Task DeleteBulkManyAsync(IEnumerable<string> ids)
		{
			// Each id is tried against every table type, each type in its own transaction, so a
			// failure in one table is printed and the other tables are still processed.
			var types = GetDatabasableTypes();
			foreach (Type type in types)
			{
				await DeleteManyAsync(type, ids).NoSync();
			}
		}

		public async Task DeleteManyAsync(Type type, IEnumerable<string> ids)
		{
			try
			{
				await _connection.RunInTransactionAsync(conn =>
				{
					foreach (var id in ids)
					{
						conn.Delete(id, type);
					}
				}).NoSync();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		public async Task<object> Get(string id, string tableName)
		{
			if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(tableName))
				return null;

			// Only tables this connection has mapped can be found; the row is read by primary key
			// and the first match, or null, is returned.
			TableMapping tableMapping = _connection.TableMappings.Where(mapping => mapping.TableName.Equals(tableName)).FirstOrDefault();
			return (await _connection.QueryAsync(tableMapping, tableMapping.GetByPrimaryKeySql, id).NoSync()).FirstOrDefault();
		}

		public async Task<object> Get(string id, Type type)
		{
			TableMapping tableMapping = _connection.TableMappings.Where(mapping => mapping.MappedType.Equals(type)).FirstOrDefault();
			return (await _connection.QueryAsync(tableMapping, tableMapping.GetByPrimaryKeySql, id).NoSync()).FirstOrDefault();
		}

		public Task<T> Get<T>(string id)
			where T : ISavable, new()
		{
			return _connection.Table<T>().Where(i => i.Id == id).FirstOrDefaultAsync();
		}

		public async Task<IEnumerable<T>> GetBulk<T>(IEnumerable<string> ids)
			where T : ISavable, new()
		{
			List<T> items = new List<T>();

			var batches = ids.Batch(100).GetEnumerator();
			while (batches.MoveNext())
			{
				// MoreLinq's Batch caps each query at 100 ids; for 250 ids this runs three queries
				// with 100, 100 and 50 placeholders.
				var batch = batches.Current;
				// The table name is taken from the class name and each id is bound to a ?
				// placeholder; ids with no row are simply absent from the result.
				string request = "Select * from " + typeof(T).Name + " where Id in (" + string.Join(", ", batch.Select(id => "?")) + ")";
				var itemsRequest = await _connection.QueryAsync<T>(request, batch.Cast<object>().ToArray()).NoSync();
				items.AddRange(itemsRequest);
			}

			return items;
		}

		public async Task<IEnumerable<string>> GetAllIdsAsync(Type type)
		{
			// Relies on the table being named after the type; returns the Id column of every row.
			return await Query($"SELECT Id FROM {type.Name}").NoSync();
		}

		/// <summary>
		/// Beware ! Do not use this method to overwrite existing item in database.
		/// Prefer using SaveOrUpdateBulkAsync in this case
		/// </summary>
		public async Task SaveBulkAsync(IEnumerable<ISavable> items)
		{
			// Insert fails on a row whose key already exists, which rolls back the whole batch.
			await _connection.RunInTransactionAsync(conn =>
			{
				foreach (var item in items)
					conn.Insert(item);
			}).NoSync();
		}

		public async Task SaveOrUpdateBulkAsync(IEnumerable<ISavable> items)
		{
			await _connection.RunInTransactionAsync(conn =>
			{
				foreach (var item in items)
					conn.InsertOrReplace(item);
			}).NoSync();
		}

		public async Task<bool> SaveOrUpdateAsync(ISavable item)
		{
			return await _connection.InsertOrReplaceAsync(item).NoSync() > 0;
		}

		/// <summary>
		/// Beware ! Use this method only for testing, this is a major security flaw
		/// </summary>
		public async Task RunInTransaction(IEnumerable<string> queries)
		{
			try
			{
				// Queries run in order in one transaction; the first failure rolls back all of
				// them and is only printed, not rethrown.
				await _connection.RunInTransactionAsync(conn =>
				{
					foreach (var query in queries)
						conn.Execute(query);
				}).NoSync();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		/// <summary>
		/// Beware ! Use this method only for testing, this is a major security flaw
		/// </summary>
		public async Task<IEnumerable<string>> Query(string query)
		{
			return await _connection.SingleQueryAsync<string>(query).NoSync();
		}

		/// <summary>
		/// Beware ! Use this method only for testing, this is a major security flaw
		/// </summary>
		public async Task<IEnumerable<T>> Query<T>(string query)
		{
			return await _connection.SingleQueryAsync<T>(query).NoSync();
		}

		/// <summary>
		/// Beware ! Use this method only for testing, this is a major security flaw
		/// </summary>
		public async Task<IEnumerable<T>> QueryNonTable<T>(string query)
			where T : new()
		{
			return await _connection.QueryAsync<T>(query).NoSync();
		}
	}

	public class DatabaseTable : Attribute
	{
		/// <summary>
		/// Standard tables are created when the user-space database opens; DemoOnly ones only by
		/// UserSpaceDatabaseManager.InitDemoAsync.
		/// </summary>
		public DatabaseTableType Type { get; set; }

		public DatabaseTable(DatabaseTableType type = DatabaseTableType.Standard)
		{
			Type = type;
		}
	}

	/// <summary>
	/// Marks a record type that belongs to a construction site: SitesAccessor deletes its rows
	/// when the site's data is removed.
	/// </summary>
	public class SiteTable : Attribute
	{
	}
}
