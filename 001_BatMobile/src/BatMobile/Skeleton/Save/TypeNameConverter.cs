/*
 * Holds a two-way mapping between runtime class names and serialized type names, built once from
 * the pairs given. Each direction has its own dictionary and lock, and lookups of unknown names
 * return null instead of throwing.
 */
using System;
using System.Collections.Generic;
using BatMobile.SDK.Serialization;

namespace BatMobile.Skeleton.Save
{
    public class TypeNameConverter : ITypeNameConverter
    {
        public TypeNameConverter(List<KeyValuePair<string, string>> runtimeTypeNameToSerialTypeName)
        {
            _runtimeToSerial = new Dictionary<string, string>();
            _serialToRuntime = new Dictionary<string, string>();

            foreach (var association in runtimeTypeNameToSerialTypeName)
            {
                // The check runs in both directions to keep the mapping one-to-one. For example,
                // given (A, x) then (B, x), the second pair throws because x is already a
                // serialized name.
                if (_runtimeToSerial.ContainsKey(association.Key)
                    || _serialToRuntime.ContainsKey(association.Value))
                {
                    throw new ArgumentException("Un doublon est présent dans les associations nom de classe/nom de type sérialisé.");
                }

                _runtimeToSerial[association.Key] = association.Value;
                _serialToRuntime[association.Value] = association.Key;
            }
        }

        public string GetSerializedTypeName(string runtimeTypeName)
        {
            // TryGetValue leaves result null when the name is missing, while a null
            // runtimeTypeName makes Dictionary throw ArgumentNullException.
            lock (_lockerRuntime)
            {
                string result = null;
                _runtimeToSerial.TryGetValue(runtimeTypeName, out result);
                return result;
            }
        }

        public string GetRuntimeTypeName(string serializedTypeName)
        {
            lock (_lockerSerial)
            {
                string result = null;
                _serialToRuntime.TryGetValue(serializedTypeName, out result);
                return result;
            }
        }

        private object _lockerRuntime = new object();
        private Dictionary<string, string> _runtimeToSerial;
        private object _lockerSerial = new object();
        private Dictionary<string, string> _serialToRuntime;
    }
}
