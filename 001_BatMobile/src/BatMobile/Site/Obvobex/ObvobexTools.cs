/*
 * Merges field values from several records into one summary value, and intersects lists of items
 * as multisets. Each CopyIfEquals overload is called once per record, with the running result as
 * target and the record's value as source. The first value is taken as is. Later equal values keep
 * it, and a mismatch yields that overload's fallback. Overloads with a ref flag use it to tell the
 * first call apart, because their types either cannot be null or treat null as a real value. Each
 * merged field needs its own flag, starting false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BatMobile.Referentiel.Contact;
using BatMobile.SDK.Utils;
using BatMobile.Site.Obvobex.Vente;
using BatMobile.Site.Decoupage.Model.Infos;

namespace BatMobile.Site.Obvobex
{
    public static class ObvobexTools
    {
        /// <summary>
        /// A null target means no record has been merged yet, so the source is taken, a null one
        /// as the empty string, which a later record's value must then equal. Once values
        /// disagree, the empty string sticks, since it differs from any later value.
        /// </summary>
        public static string CopyIfEquals(string target, string source)
        {
            if (target == null)
            {
                return source ?? string.Empty;
            }
            
            if (target.Equals(source))
            {
                return target;
            }
            
            return string.Empty;
        }
        
        /// <summary>
        /// A null source leaves the target null, so the next non-null value is taken as if it were
        /// the first. After a mismatch, false sticks: false equals neither true nor null, so every
        /// later call returns false.
        /// </summary>
        public static bool? CopyIfEquals(bool? target, bool? source)
        {
            if (target == null)
            {
                return source;
            }
            
            if (target.Equals(source))
            {
                return target;
            }
            
            return false;
        }
        
        /// <summary>
        /// Here null is a real date value, so the flag, not a null target, marks the first call.
        /// After a mismatch, null sticks, because null equals only a null source, which also
        /// returns null.
        /// </summary>
        public static DateTime? CopyIfEquals(DateTime? target, DateTime? source, ref bool hasBeenInitialized)
        {
            if (!hasBeenInitialized)
            {
                hasBeenInitialized = true;
                return source;
            }
            
            if (target.Equals(source))
            {
                return target;
            }
            
            return null;
        }
        
        public static bool CopyIfEquals(bool target, bool source, ref bool hasBeenInitialized)
        {
            if (!hasBeenInitialized)
            {
                hasBeenInitialized = true;
                return source;
            }
            
            if (target.Equals(source))
            {
                return target;
            }
            
            return false;
        }
        
        /// <summary>
        /// A mismatch returns Mr, and Mr then sticks. The result cannot show whether every record
        /// held Mr or the records disagreed. The same holds for the fixed fallback in each enum
        /// overload below.
        /// </summary>
        public static ContactCivilite CopyIfEquals(ContactCivilite target, ContactCivilite source, ref bool hasBeenInitialized)
        {
            if (!hasBeenInitialized)
            {
                hasBeenInitialized = true;
                return source;
            }
            
            if (target.Equals(source))
            {
                return target;
            }
            
            return ContactCivilite.Mr;
        }
        
        public static Entity CopyIfEquals(Entity target, Entity source, ref bool hasBeenInitialized)
        {
            if (!hasBeenInitialized)
            {
                hasBeenInitialized = true;
                return source;
            }
            
            if (target.Equals(source))
            {
                return target;
            }
            
            return Entity.SCCV;
        }
        
        public static BienEnum CopyIfEquals(BienEnum target, BienEnum source, ref bool hasBeenInitialized)
        {
            if (!hasBeenInitialized)
            {
                hasBeenInitialized = true;
                return source;
            }
            
            if (target.Equals(source))
            {
                return target;
            }
            
            return BienEnum.APARTEMENT;
        }
        
        public static ModePaiement CopyIfEquals(ModePaiement target, ModePaiement source, ref bool hasBeenInitialized)
        {
            if (!hasBeenInitialized)
            {
                hasBeenInitialized = true;
                return source;
            }
            
            if (target.Equals(source))
            {
                return target;
            }
            
            return ModePaiement.CHEQUE;
        }
        
        public static DateModes CopyIfEquals(DateModes target, DateModes source, ref bool hasBeenInitialized)
        {
            if (!hasBeenInitialized)
            {
                hasBeenInitialized = true;
                return source;
            }
            
            if (target.Equals(source))
            {
                return target;
            }
            
            return DateModes.Unknown;
        }
        
        public static TypeResidence CopyIfEquals(TypeResidence target, TypeResidence source, ref bool hasBeenInitialized)
        {
            if (!hasBeenInitialized)
            {
                hasBeenInitialized = true;
                return source;
            }
            
            if (target.Equals(source))
            {
                return target;
            }
            
            return TypeResidence.ResidencePrincipale;
        }

        /// <summary>
        /// Builds the multiset intersection of the lists, with equality decided by comparer. For
        /// example, [a,a,b] and [a,c] give [a], because a occurs min(2,1)=1 times and b and c are
        /// not in both lists. The lists are enumerated more than once. An empty sequence of lists,
        /// or any empty list, gives an empty result.
        /// </summary>
        public static List<T> KeepSharedItems<T>(this IEnumerable<List<T>> lists, IEqualityComparer<T> comparer) where T : ICloneable<T>
        {
            var result = new List<T>();
            var occurrences = new List<Dictionary<T, int>>();

            // Counts each distinct item per list, grouping with comparer, so each dictionary maps
            // one representative key to its count.
            foreach (var list in lists)
            {
                var dico = new Dictionary<T, int>();
                occurrences.Add(dico);
                var groups = list.GroupBy(s => s, comparer);
                foreach (var grouping in groups)
                {
                    dico.Add(grouping.Key, grouping.Count());
                }
            }

            // Every kept element occurs in the first list, so the result follows the order of
            // first appearance in that list.
            foreach (var element in lists.SelectMany(list => list))
            {
                // Skips an element whose copies were already added, so that each element's count
                // is added only once.
                if (result.Contains(element, comparer))
                {
                    continue;
                }
                if (!occurrences.All(dico => dico.Keys.Contains(element, comparer)))
                {
                    continue;
                }
                var occurrencesToKeep = int.MaxValue;
                foreach (var dico in occurrences)
                {
                    // Finds the key by comparer rather than by the dictionary's own lookup, since
                    // the stored representative may differ from element while comparing equal.
                    // Starting from int.MaxValue, the loop leaves the smallest count across the
                    // lists.
                    occurrencesToKeep = Math.Min(occurrencesToKeep, dico[dico.Keys.FirstOrDefault(value => comparer.Equals(value, element))]);
                }
                for (var i = 0; i < occurrencesToKeep; i++)
                {
                    // Adds clones, so the result shares no instances with the input lists.
                    result.Add(element.Clone());
                }
            }
            return result;
        }
    }
}
