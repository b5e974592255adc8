/*
 * Loads objects by id, looking in SerializationCache first and on a miss reading the database, or,
 * for the overload taking a path, a JSON file through ObsoleteGenericSaver. Database loads run
 * Initialize with the shared serializer before the object is put into the cache under its id. The
 * GetOrCreate methods fall back to building a new instance through a constructor that takes the
 * id, cache it and return it without saving it. Errors are written to the console and turned into
 * null, except that LoadAsync can rethrow so GetOrCreate does not create over a failed load. The
 * synchronous methods run the async ones on the thread pool and block on the result.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Threading.Tasks;
using BatMobile.Database;
using BatMobile.SDK.Serialization;
using BatMobile.Skeleton.Model;
using BatMobile.Utils;

namespace BatMobile.Skeleton.Save
{
    public static class LazySerialization
    {
        #region Properties, Indexers

        /// <summary>
        /// Read once when the class is first used, so ApplicationServices.SerializerProvider must
        /// be ready by then.
        /// </summary>
        private static ISerializer Serializer = ApplicationServices.SerializerProvider.GetSerializer();

        #endregion


        #region Methods

        /// <summary>
        /// getPath is only called on a cache miss; the object read from the file is cached as is,
        /// without an Initialize call.
        /// </summary>
        public static async Task<T> GetAsync<T>(string id, Func<string> getPath)
           where T : class
        {
            if(string.IsNullOrEmpty(id))
            {
                return null;
            }
            // A cached object of another type becomes null through the as cast and then goes
            // through the load path below.
            var result = SerializationCache.Instance.GetObject(id) as T;
            try
            {
                if(result == null)
                {
                    var serializer = new ObsoleteGenericSaver(getPath());
                    var (instancedObject, serializedItem) = await serializer.DeserializeAsync<T>(id).NoSync();
                    result = instancedObject;
                    if(result == null)
                    {
                        return null;
                    }
                    SerializationCache.Instance.AddObject(id, result);
                }
                return result;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return null;
        }

        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)] // GetAsync<T>(id, null) means the default database
        public static async Task<T> GetAsync<T>(string id, DatabaseManagerBase databaseManager = null) where T : class
               , ISavable, new()
        {
            // Calls LoadAsync with throwOnError false, so any load failure yields null.
            return await LoadAsync<T>(id, databaseManager, false).NoSync();
        }

        /// <summary>
        /// Shared by GetAsync and the GetOrCreate methods; a null databaseManager means the user
        /// space database.
        /// </summary>
        private static async Task<T> LoadAsync<T>(string id, DatabaseManagerBase databaseManager, bool throwOnError)
               where T : class, ISavable, new()
        {
            if(string.IsNullOrEmpty(id))
            {
                return null;
            }
            var result = SerializationCache.Instance.GetObject(id) as T;
            try
            {
                if(result == null)
                {
                    databaseManager = databaseManager ?? UserSpaceDatabaseManager.Instance;
                    result = await databaseManager.Get<T>(id).NoSync();
                    if(result == null)
                    {
                        return null;
                    }
                    // Initialize runs before AddObject, so if it throws nothing is cached and the
                    // next call tries the database again.
                    await result.Initialize(Serializer).NoSync();
                    SerializationCache.Instance.AddObject(id, result);
                }
                return result;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
                if(throwOnError)
                {
                    throw;
                }
            }
            return null;
        }

        /// <summary>
        /// Same cache-then-database flow for a type known only at run time, always against the user
        /// space database.
        /// </summary>
        public static async Task<ISavable> GetAsync(string id, Type type)
        {
            if(string.IsNullOrEmpty(id))
            {
                return null;
            }
            var result = SerializationCache.Instance.GetObject(id) as ISavable;
            try
            {
                if(result == null)
                {
                    result = await UserSpaceDatabaseManager.Instance.Get(id, type).NoSync() as ISavable;
                    if(result == null)
                    {
                        return null;
                    }
                    await result.Initialize(Serializer).NoSync();
                    SerializationCache.Instance.AddObject(id, result);
                }
                return result;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return null;
        }

        /// <summary>
        /// Not wrapped in try/catch, so database errors reach the caller.
        /// </summary>
        public static async Task<IEnumerable<T>> GetBulkAsync<T>(IEnumerable<string> ids)
               where T : class, ISavable, new()
        {
            var res = new List<T>();
            // Starts with every id and drops those found in the cache, so only misses go to the
            // single GetBulk call.
            var remainingIds = new List<string>(ids);

            foreach(string id in ids)
            {
                var item = SerializationCache.Instance.GetObject(id) as T;
                if(item != null)
                {
                    res.Add(item);
                    remainingIds.Remove(id);
                }
            }

            if(remainingIds.Count > 0)
            {
                IEnumerable<T> items = await UserSpaceDatabaseManager.Instance.GetBulk<T>(remainingIds).NoSync();

                // The result lists cached items first, then loaded ones in the order GetBulk
                // returns them, not the order of ids; ids found nowhere are simply absent.
                foreach(var item in items)
                {
                    await item.Initialize(Serializer).NoSync();
                    SerializationCache.Instance.AddObject(item.Id, item);
                    res.Add(item);
                }
            }

            return res;
        }
        
        public static T Get<T>(string id) where T : class
               , ISavable, new()
        {
            // Blocks the calling thread until the async load finishes on the thread pool.
            var task = Task.Run(() => GetAsync<T>(id));
            return task.Result;
        }

        public static object Get(string id, Type type)
        {
            var task = Task.Run(() => GetAsync(id, type));
            return task.Result;
        }

        public static async Task<T> GetOrCreateAsync<T>(string id) where T : class
           , ISavable, new()
        {
            if(string.IsNullOrEmpty(id))
            {
                return null;
            }
            T result;
            try
            {
                // throwOnError true: a load that fails is caught below and returns null instead of
                // being taken for a missing document and replaced by a new one.
                result = await LoadAsync<T>(id, null, true).NoSync();
                if(result == null)
                {
                    object[] parameters = new object[] { id };
                    // Needs a public constructor taking just the id string; the new() constraint
                    // only guarantees a parameterless one. The new object is cached but not saved
                    // or initialized.
                    result = Activator.CreateInstance(typeof(T), parameters) as T;
                    SerializationCache.Instance.AddObject(id, result);
                }
                return result;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return null;
        }

        public static async Task<T> GetOrCreateAsync<T>(string idRoot, string id) where T : class
           , ISavable, new()
        {
            if(string.IsNullOrEmpty(id))
            {
                return null;
            }
            T result;
            try
            {
                result = await LoadAsync<T>(id, null, true).NoSync();
                if(result == null)
                {
                    // Constructor arguments are (idRoot, id), while the cache key is id alone.
                    object[] parameters = new object[] { idRoot, id };
                    result = Activator.CreateInstance(typeof(T), parameters) as T;
                    SerializationCache.Instance.AddObject(id, result);
                }
                return result;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return null;
        }

        public static async Task<T> GetOrCreateAsync<T>(string id, params object[] args)
           where T : class
           , ISavable, new()
        {
            if(string.IsNullOrEmpty(id))
            {
                return null;
            }
            T result;
            try
            {
                result = await LoadAsync<T>(id, null, true).NoSync();
                if(result == null)
                {
                    // The id always comes first: GetOrCreateAsync<T>("a", 1, true) looks for a
                    // constructor taking ("a", 1, true).
                    var parameters = new List<object>();
                    parameters.Add(id);
                    parameters.AddRange(args);
                    result = Activator.CreateInstance(typeof(T), parameters.ToArray()) as T;
                    SerializationCache.Instance.AddObject(id, result);
                }
                return result;
            }
            catch(Exception e)
            {
                Console.WriteLine(e.Message);
            }
            return null;
        }
        
        public static T GetOrCreate<T>(string id) where T : class
           , ISavable, new()
        {
            // Runs on the thread pool and blocks until the object is loaded or created.
            Task<T> task = Task.Run(() => GetOrCreateAsync<T>(id));
            return task.Result;
        }

        public static T GetOrCreate<T>(string idRoot, string id) where T : class
            , ISavable, new()
        {
            Task<T> task = Task.Run(() => GetOrCreateAsync<T>(idRoot, id));
            return task.Result;
        }

        #endregion

    }
}
