/*
 * Maps the names found in $type metadata to a fixed set of types supplied at construction, and
 * writes the short CLR name when serializing. Each type is registered under its CLR name and,
 * where one exists, a serial name. Concrete DocumentBase subclasses take that name from
 * GetSerialTypeName on a fresh instance; other types take it from SerialTypeNameAttribute. The
 * CLR-name and serial-name pairs also build the TypeNameConverter returned by
 * GetTypeNameConverter. Reads of the dictionary are guarded by one lock object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Serialization;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;

namespace BatMobile.SDK.Serialization
{
    public class KnownTypesBinder : ISerializationBinder
    {
        protected IDictionary<string, Type> _knownTypesDict;
        protected ITypeNameConverter _typeNameConverter;

        public IEnumerable<Type> KnownTypes
        {
            get
            {
                lock (_knownTypesLocker)
                {
                    // Distinct is needed because one type can sit under two keys; the list is
                    // built inside the lock.
                    return _knownTypesDict?.Values?.Distinct().ToList();
                }
            }
        }

        /// <summary>
        /// Matches by interface name only, so an interface called IIllustrated in any namespace
        /// counts.
        /// </summary>
        public IEnumerable<Type> IllustratedKnownTypes => KnownTypes.OfType<TypeInfo>().Where(type => type.ImplementedInterfaces.Any(impInterface => impInterface.Name.Equals("IIllustrated")));

        protected object _knownTypesLocker = new object();

        public KnownTypesBinder(IEnumerable<Type> knownTypes)
        {
            _knownTypesDict = new Dictionary<string, Type>();
            List<KeyValuePair<string, string>> _converterDict = new List<KeyValuePair<string, string>>();
            foreach (var type in knownTypes)
            {
                // A later type with the same key overwrites an earlier one, so duplicate names
                // keep the last type given.
                _knownTypesDict[type.Name] = type;
                TypeInfo typeInfo = type.GetTypeInfo();
                // Abstract types keep only their CLR-name entry, since they cannot be instantiated
                // to ask for a serial name.
                if (typeInfo.IsAbstract) continue;
                if (typeInfo.IsSubclassOf(typeof(DocumentBase)))
                {
                    // Requires a public parameterless constructor; Activator.CreateInstance throws
                    // otherwise and the whole binder fails to build.
                    if (Activator.CreateInstance(type) is DocumentBase item && !string.IsNullOrEmpty(item.GetSerialTypeName()))
                    {
                        _knownTypesDict[item.GetSerialTypeName()] = type;
                        _converterDict.Add(new KeyValuePair<string, string>(item.GetType().Name, item.GetSerialTypeName()));
                    }
                }
                else
                {
                    if (type.GetCustomAttribute<SerialTypeNameAttribute>(false) is SerialTypeNameAttribute serial)
                    {
                        _knownTypesDict[serial.SerialTypeName] = type;
                        _converterDict.Add(new KeyValuePair<string, string>(type.Name, serial.SerialTypeName));
                    }
                }
            }

            _typeNameConverter = new TypeNameConverter(_converterDict);
        }

        public Type BindToType(string assemblyName, string typeName)
        {
            lock (_knownTypesLocker)
            {
                if (_knownTypesDict.TryGetValue(typeName, out Type knownType))
                {
                    return knownType;
                }

                // JsonSerializer's error handler looks for this exception type to skip values of
                // unknown types.
                throw new JsonSerializationBinderException($"Type '{typeName}' is unknown");
            }
        }

        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            // With no assembly and the CLR name, $type always holds a short name that BindToType
            // resolves, because every type is registered under its CLR name.
            typeName = serializedType.Name;
        }

        public bool IsKnown(string typeName)
        {
            lock (_knownTypesLocker)
            {
                return !string.IsNullOrEmpty(typeName) && _knownTypesDict.ContainsKey(typeName);
            }
        }

        public virtual ITypeNameConverter GetTypeNameConverter()
        {
            return _typeNameConverter;
        }
    }
}
