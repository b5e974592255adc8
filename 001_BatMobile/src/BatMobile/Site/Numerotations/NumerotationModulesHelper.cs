/*
 * Keeps in-memory per-plan counters keyed by plan id and then by numbering key. It follows the
 * same lookup, increment and decrement rules as the per-plan methods of Numerotation, but has no
 * global counter and no persistence. The copy constructor copies both dictionary levels, so the
 * clone and the source can change independently.
 */
namespace BatMobile.Site.Numerotations
{
    using System.Collections.Generic;

    public class NumerotationModulesHelper
    {
        #region Statics 

        /// <summary>
        /// These are module name keys; the first two match the constants of the same name on
        /// Numerotation.
        /// </summary>
        public static readonly string obvobex = "obvobex";
        public static readonly string opr = "opr";
        public static readonly string audit = "audit"; 

        #endregion 

        #region Properties 

        public Dictionary<string, Dictionary<string, int>> Counters { get; set; } 

        #endregion Properties 

        #region Constructors 

        public NumerotationModulesHelper()
        {
            Counters = new Dictionary<string, Dictionary<string, int>>();
        }

        public NumerotationModulesHelper(NumerotationModulesHelper toClone)
        {
            Counters = new Dictionary<string, Dictionary<string, int>>();
            // toClone.Counters and each inner dictionary must be non-null, because both loops
            // enumerate them directly.
            foreach (KeyValuePair<string, Dictionary<string, int>> pair in toClone.Counters)
            {
                Dictionary<string, int> countClone = new Dictionary<string, int>();
                foreach (KeyValuePair<string, int> numbers in pair.Value)
                {
                    countClone.Add(numbers.Key, numbers.Value);
                }
                Counters.Add(pair.Key, countClone);
            }
        }
        #endregion Constructors 

        /// <summary>
        /// Reads also create missing plan entries, so GetCurrentNumber can make Counters grow.
        /// </summary>
        private Dictionary<string, int> GetPlanInfo(string planId)
        {
            if (Counters.ContainsKey(planId))
                return Counters[planId];
            else
            {
                Counters.Add(planId, new Dictionary<string, int>());
                return Counters[planId];
            }
        }

        public int GetCurrentNumber(string key, string planId)
        {
            int number;
            Dictionary<string, int> planInfos = GetPlanInfo(planId);
            if (planInfos.TryGetValue(key, out number))
                return number;
            // A key that has never been incremented reads as 1.
            return 1;
        }

        public int IncrementCurrentNumber(string key, string planId, int increment = 1)
        {
            Dictionary<string, int> planInfos = GetPlanInfo(planId);
            if (Counters[planId].ContainsKey(key))
                return Counters[planId][key] += increment;
            else
            {
                Counters[planId].Add(key, increment);
                return increment;
            }
        }

        public int DecrementCurrentNumber(string key, string planId, int decrement = 1)
        {
            Dictionary<string, int> planInfos = GetPlanInfo(planId);
            // Nothing is stored when the key is absent or already at zero or below, and the result
            // is then 0.
            if (Counters[planId].ContainsKey(key) && Counters[planId][key] > 0)
                return Counters[planId][key] -= decrement;
            else
                return 0;
        }
    }
}
