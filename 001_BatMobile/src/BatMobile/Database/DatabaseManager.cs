/*
 * Keeps one shared SQLite async connection to a per-user database file and wraps it with query,
 * save and delete helpers. Init stores the username and returns an AsyncLazy whose first await
 * creates the user directory, opens "database.db3" inside it and creates a table for each type in
 * this assembly marked DatabaseTable with type Standard. Every instance method uses the static
 * _connection, so the lazy Instance must be awaited before any of them is called.
 * CloseDatabaseAsync clears the connection and username, after which Init has to run again. The
 * bulk save and delete methods run each batch inside one transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using SQLite;
using BatMobile.Utils;
using BatMobile.Skeleton.Save;
using System.Linq.Expressions;
using MoreLinq;
using Nito.AsyncEx;

namespace BatMobile.Database
{
    public class DatabaseManager
    {
        /// <summary>
        /// Set by Init and cleared by CloseDatabaseAsync; Init uses it to locate the user directory
        /// that holds the database file.
        /// </summary>
        public static string Username { get; set; }

        public static readonly string DatabaseName = $"database.db3";

        /// <summary>
        /// Static and shared by every DatabaseManager; assigned only inside the lazy factory, so it
        /// stays null until Instance is first awaited.
        /// </summary>
        private static SQLiteAsyncConnection _connection;

        /// <summary>
        /// Replaced on each Init call; the factory runs once per AsyncLazy, on its first await.
        /// </summary>
        public static AsyncLazy<DatabaseManager> Instance;

        private async Task InitDatabaseAsync()
        {
            try
            {
                // The try wraps the whole loop, so the first table that fails to create stops the
                // remaining ones, yet the factory still returns the instance.
                var tables = GetDatabasableTypes();
                foreach (var table in tables)
                {
                    await _connection.CreateTableAsync(table).NoSync();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private IEnumerable<Type> GetDatabasableTypes()
        {
            // Only types in the assembly that holds DatabaseManager are scanned, and a type
            // qualifies only when its DatabaseTable attribute has type Standard; DemoOnly types
            // are left to InitDemoAsync.
            return GetType().GetTypeInfo().Assembly.GetTypes().Where(type => type.GetCustomAttributes(typeof(DatabaseTable), false).Any() && (type.GetCustomAttribute(typeof(DatabaseTable)) as DatabaseTable).Type == DatabaseTableType.Standard);
        }

        /// <summary>
        /// Nothing is opened here; the directory, connection and tables are created only when the
        /// returned AsyncLazy is awaited.
        /// </summary>
        public static AsyncLazy<DatabaseManager> Init(string username)
        {
            Username = username;
            Instance = new AsyncLazy<DatabaseManager>(async () =>
            {
                var _instance = new DatabaseManager();
                // The directory has to exist before SQLite can create the database file inside it.
                await SDK.Utils.IOHelper.CreateDirectoryStructureIfNeeded(PathFactoryBase.GetUserDirectory(Username)).NoSync();
                _connection = new SQLiteAsyncConnection(System.IO.Path.Combine(PathFactoryBase.GetUserDirectory(Username), DatabaseName));
                await _instance.InitDatabaseAsync().NoSync();
                return _instance;
            });
            return Instance;

        }

        public async Task InitDemoAsync()
        {
            // Same attribute filter as GetDatabasableTypes but for DemoOnly types; unlike
            // InitDatabaseAsync there is no catch, so a failing table creation reaches the caller.
            var tables = GetType().GetTypeInfo().Assembly.GetTypes().Where(type => type.GetCustomAttributes(typeof(DatabaseTable), false).Any() && (type.GetCustomAttribute(typeof(DatabaseTable)) as DatabaseTable).Type == DatabaseTableType.DemoOnly);
            foreach (var table in tables)
            {
                await _connection.CreateTableAsync(table).NoSync();
            }
        }

        public async Task DeleteTableAsync(string tableName)
        {
            // Each single quote in the name is doubled so that it stays inside the quoted name
            // instead of ending it.
            await _connection.ExecuteScalarAsync<string>("DROP Table '" + tableName?.Replace("'", "''") + "'");
        }

        public async Task ClearDatabaseAsync()
        {
            // TableMappings holds only the types this connection has mapped so far; a table that
            // fails to clear is skipped so the others are still emptied.
            foreach (var map in _connection.TableMappings)
            {
                try
                {
                    await _connection.DeleteAllAsync(map).NoSync();
                }
                catch (Exception)
                {
                }
            }

            // VACUUM rebuilds the file after the deletes so the freed pages are released.
            await _connection.ExecuteAsync("VACUUM").NoSync();
        }

        public async Task<IEnumerable<string>> Query(string query)
        {
            return await _connection.SingleQueryAsync<string>(query).NoSync();
        }

        public async Task<IEnumerable<T>> Query<T>(string query)
        {
            return await _connection.SingleQueryAsync<T>(query).NoSync();
        }

        /// <summary>
        /// QueryAsync fills T by matching result columns to property names, so T needs a
        /// parameterless constructor but need not be a mapped table.
        /// </summary>
        public async Task<IEnumerable<T>> QueryNonTable<T>(string query) where T : new()
        {
            return await _connection.QueryAsync<T>(query).NoSync();
        }

        public async Task CloseDatabaseAsync()
        {
            await _connection.CloseAsync().NoSync();
            // From here on every method that uses _connection fails until Init is called and
            // awaited again.
            _connection = null;
            Username = null;
        }

        /// <summary>
        /// returns true if a table exists in the database
        /// </summary>
        /// <param name="tableName">table name to check</param>
        /// <returns>bool</returns>
        public async Task<bool> CheckTableExistsAsync(string tableName)
        {
            string val_clause = "SELECT * FROM sqlite_master WHERE type = 'table' AND tbl_name = ?;";

            try
            {
                // ExecuteScalar returns the first column of the first matching row, or null when
                // sqlite_master has no such table, so non-null means the table exists; any error
                // also yields false.
                return await _connection.ExecuteScalarAsync<string>(val_clause, tableName).NoSync() != null;
            }
            catch (Exception)
            {
                return false;
            }

        }

        public async Task<object> Get(string id, string tableName)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(tableName))
            {
                return null;
            }

            // The name is looked up only among mappings this connection already knows; the
            // primary-key query returns at most one row, and null when the id is absent.
            var tableMapping = _connection.TableMappings.Where(mapping => mapping.TableName.Equals(tableName)).FirstOrDefault();
            var res = await _connection.QueryAsync(tableMapping, tableMapping.GetByPrimaryKeySql, id).NoSync();
            return res.FirstOrDefault();
        }

        public async Task<object> Get(string id, Type type)
        {
            var tableMapping = _connection.TableMappings.Where(mapping => mapping.MappedType.Equals(type)).FirstOrDefault();
            var res = await _connection.QueryAsync(tableMapping, tableMapping.GetByPrimaryKeySql, id).NoSync();
            return res.FirstOrDefault();
        }

        public async Task<T> Get<T>(string id) where T : ISavable, new()
        {
            // The lambda is translated into a SQL WHERE on Id; null is returned when no row
            // matches.
            var t = await _connection.Table<T>().Where(i => i.Id == id).FirstOrDefaultAsync();
            return t;
        }

        public async Task<IEnumerable<T>> GetBulk<T>(IEnumerable<string> ids) where T : ISavable, new()
        {
            var list = new List<T>();
            // Ids are queried in batches of 500 so each IN list stays within SQLite's limit on
            // bound parameters; for example 1200 ids become three queries of 500, 500 and 200,
            // whose results are concatenated.
            foreach (var tinyList in ids.Batch(500))
            {
                var converted = await _connection.Table<T>().Where(n => tinyList.Contains(n.Id)).ToListAsync().ConfigureAwait(false);
                list.AddRange(converted);
            }

            return list;
        }

        public async Task<IEnumerable<string>> GetAllIdsAsync(Type type)
        {
            // Goes through the static Instance rather than this, so Init must have been called;
            // the table name is taken as the type's simple name.
            var db = await Instance;
            return await db.Query("SELECT Id FROM " + type.Name).NoSync();
        }

        public async Task SaveBulkAsync(IEnumerable<ISavable> items)
        {
            // All inserts share one transaction, so one failing item, such as a duplicate primary
            // key, rolls back the whole batch and the exception reaches the caller.
            await _connection.RunInTransactionAsync(conn =>
            {
                foreach (var item in items)
                {
                    conn.Insert(item);
                }
            }).NoSync();
        }

        public async Task SaveOrUpdateBulkAsync(IEnumerable<ISavable> items)
        {
            // InsertOrReplace overwrites an existing row with the same primary key instead of
            // failing, all in one transaction.
            await _connection.RunInTransactionAsync(conn =>
            {
                foreach (var item in items)
                {
                    conn.InsertOrReplace(item);
                }
            }).NoSync();
        }

        public async Task<bool> SaveOrUpdateAsync(ISavable item)
        {
            // Reports true when SQLite says at least one row was written.
            return await _connection.InsertOrReplaceAsync(item).NoSync() > 0;
        }

        public async Task<bool> DeleteBulkAsync(IEnumerable<ISavable> items)
        {
            try
            {
                // On any error the whole transaction is rolled back, the message is logged and
                // false is returned.
                await _connection.RunInTransactionAsync(conn =>
                {
                    foreach (var item in items)
                    {

                        conn.Delete(item);
                    }
                }).NoSync();
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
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
            // Every id is tried against every Standard table; because DeleteManyAsync catches its
            // own errors, a failure in one table does not stop the others.
            var databasableTypes = GetDatabasableTypes();

            foreach (var item in databasableTypes)
            {
                await DeleteManyAsync(item, ids).NoSync();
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
                        // Each id is deleted by primary key from the table of the given type; all
                        // deletes for this type share one transaction, rolled back and logged on
                        // error.
                        conn.Delete(id, type);
                    }
                }).NoSync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public async Task RunInTransaction(IEnumerable<string> queries)
        {
            try
            {
                await _connection.RunInTransactionAsync(conn =>
                {
                    foreach (var query in queries)
                    {
                        // Queries run without parameters; if one fails the transaction rolls back
                        // every earlier query in the list and the error is only logged.
                        conn.Execute(query, new object[0]);
                    }
                }).NoSync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
