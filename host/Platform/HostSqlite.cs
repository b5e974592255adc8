// Stand-in for the SQLite that the app has on a phone: the app's SQL writes string literals in double quotes,
// which the SQLite build that sqlite-net brings refuses (no DQS); this machine's libsqlite3 keeps them.
using System.Runtime.CompilerServices;
using SQLite;

namespace BatMobile.Host.Platform
{
    public static class HostSqlite
    {
        public static void Use()
        {
            // sqlite-net picks its own native library when it first loads; the platform's is set after that.
            RuntimeHelpers.RunClassConstructor(typeof(SQLiteConnection).TypeHandle);
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
        }
    }
}
