using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;

namespace BatMobile.Database
{
    /// <summary>
    /// Connection calls that the database managers make by table type.
    /// </summary>
    public static class SQLiteConnectionExtensions
    {
        /// <summary>
        /// Runs a query and returns the values of its first column.
        /// </summary>
        public static async Task<IEnumerable<T>> SingleQueryAsync<T>(this SQLiteAsyncConnection connection, string query)
        {
            return await connection.QueryScalarsAsync<T>(query).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes the rows of T's table that match the where clause.
        /// </summary>
        public static async Task<int> DeleteWhereAsync<T>(this SQLiteAsyncConnection connection, string whereClause)
        {
            TableMapping map = await connection.GetMappingAsync(typeof(T)).ConfigureAwait(false);
            return await connection.ExecuteAsync($"DELETE FROM \"{map.TableName}\" WHERE {whereClause}").ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes every row of the table of the given type.
        /// </summary>
        public static async Task<int> DeleteAllAsync(this SQLiteAsyncConnection connection, Type type)
        {
            return await connection.DeleteAllAsync(await connection.GetMappingAsync(type).ConfigureAwait(false)).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes the row of the given primary key from the table of the given type.
        /// </summary>
        public static int Delete(this SQLiteConnection connection, object primaryKey, Type type)
        {
            return connection.Delete(primaryKey, connection.GetMapping(type));
        }
    }
}
