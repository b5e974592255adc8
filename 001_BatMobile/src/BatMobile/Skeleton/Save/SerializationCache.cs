using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace BatMobile.Skeleton.Save
{

    /// <summary>
    /// Cache destiné à la gestion du cache utilisé pour la sérialisation.
    ///             C'est une cache global commun à tous les utilisateurs.
    /// </summary>
    public class SerializationCache : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// The constructor is protected, so outside subclasses the only instance is the one
        /// returned by Instance.
        /// </summary>
        protected SerializationCache()
        {
            _cache = new ConcurrentDictionary<string, object>();
        }

        /// <summary>
        /// volatile lets a thread that reads the field outside the lock see a fully built instance.
        /// </summary>
        private static volatile SerializationCache _instance;
        private static readonly object _instanceLock = new object();

        /// <summary>
        /// Retourne l'instance du singleton.
        /// </summary>
        /// <value>The instance.</value>
        public static SerializationCache Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        // Checked again inside the lock, because another thread may have created
                        // the instance while this one waited.
                        if (_instance == null)
                            _instance = new SerializationCache();
                    }
                }

                return _instance;
            }
        }

        #region Public methods

        /// <summary>
        /// Récupération d'un objet via sa clé dans le cache.
        /// </summary>
        /// <returns>L'objet.</returns>
        /// <param name="key">Clé associée.</param>
        public object GetObject(string key)
        {
            // A null key or a key that is absent both give null rather than an exception.
            if (key != null)
            {
                object ret;
                _cache.TryGetValue(key, out ret);
                return ret;
            }

            return null;
        }

        /// <summary>
        /// Ajoute un objet dan le cache.
        /// </summary>
        /// <param name="key">Clé associée.</param>
        /// <param name="obj">Objet à sauvegarder.</param>
        public void AddObject(string key, object obj)
        {
            // A null key or null object is silently ignored. An existing entry under the same key
            // is overwritten.
            if (key != null && obj != null)
            {
                _cache.AddOrUpdate(key, obj, (_, __) => obj);
            }
        }

        /// <summary>
        /// Remplace un objet dan le cache.
        /// </summary>
        public void ReplaceObject(string key, object obj)
        {
            // A null key or null object is ignored, as in AddObject.
            if (key != null && obj != null)
            {
                object tmp;
                _cache.TryRemove(key, out tmp);
                _cache.TryAdd(key, obj);
            }
        }

        /// <summary>
        /// Supprimer un objet dans le cache (uniquement la référence détenue par le cache).
        /// </summary>
        /// <param name="key">Clé associée.</param>
        public bool RemoveObject(string key)
        {
            // key must not be null, since ConcurrentDictionary throws on a null key.
            return _cache.TryRemove(key, out _);
        }

        /// <summary>
        /// Vide entièrement du cache de sérialisation.
        /// </summary>
        public void Flush()
        {
            _cache.Clear();
        }

        /// <summary>
        /// Supprime les objets ayant pour clé les valeurs contenues dans le tableau spécifié en paramètre.
        /// </summary>
        /// <param name="keys">Clés des objets à supprimer.</param>
        public void RemoveObjects(IEnumerable<string> keys)
        {
            // ConcurrentDictionary.Keys returns a snapshot, so entries can be removed inside the
            // loop.
            foreach (var key in _cache.Keys.Where(key => keys.Contains(key)))
            {
                _cache.TryRemove(key, out _);
            }
        }

        /// <summary>
        /// Supprime les objets de type <typeparamref name="T"
        /// />
        /// </summary>
        public void Flush<T>()
        {
            // Also removes values of types derived from T or implementing T.
            foreach (var key in _cache.Keys.Where(key => _cache[key] is T).ToList())
            {
                _cache.TryRemove(key, out _);
            }
        }

        #endregion

        /// <summary>
        /// Enumeration takes no lock and may or may not reflect changes made while it runs.
        /// </summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            foreach (KeyValuePair<string, object> entry in _cache)
                yield return entry;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected ConcurrentDictionary<string, object> _cache;
    }
}
