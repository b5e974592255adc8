/*
 * Answers "previous/next reserve" questions for stepping through the reserves being edited, in the
 * order of the view-model list given at construction. Every query first turns a model into its
 * position with GetIndex, then checks that position against the list. The Get methods call the
 * matching Has method first, and return null when there is no neighbour. The list is held by
 * reference, so changes made to it elsewhere show up in later queries.
 */
using BatMobile.Site.Reserve.Base;
using BatMobile.Site.Reserve.Item;
using BatMobile.Skeleton.Save;
using BatMobile.SDK.Utils;
using SolbeRia.XForms.SDK.Utils;
using System.Collections.Generic;
using System.Linq;
using System;

namespace BatMobile.Site.Reserve.Edition
{
    public class ReserveEditionSequenceManager
    {
        public List<ReserveItemViewModel> Reserves { get; }

        public ReserveEditionSequenceManager(List<ReserveItemViewModel> reserves)
        {
            Reserves = reserves;
        }

        /// <summary>
        /// IndexOf finds the first matching model, so a duplicated model always resolves to its
        /// first position; a model that is absent gives -1.
        /// </summary>
        private int GetIndex(ReserveModelBase reserve)
        {
            return Reserves.Select(r => r.Model).ToList().IndexOf(reserve);
        }

        public bool HasPreviousReserve(ReserveModelBase reserve)
        {
            int indexReserve = GetIndex(reserve);

            return Tools.IndexInRange(Reserves, indexReserve) && indexReserve > 0;
        }

        public bool HasNextReserve(ReserveModelBase reserve)
        {
            int indexReserve = GetIndex(reserve);

            // With three reserves, index 2 fails 2 < 2, so the last reserve has no next one.
            return Tools.IndexInRange(Reserves, indexReserve) && indexReserve < Reserves.Count - 1;
        }

        public ReserveModelBase GetNextReserve(ReserveModelBase reserve)
        {
            if (HasNextReserve(reserve))
            {
                // The index is looked up a second time here rather than reused from
                // HasNextReserve.
                int nextIndex = GetIndex(reserve) + 1;
                return Reserves.ElementAt(nextIndex).Model;
            }
            return null;
        }

        public ReserveModelBase GetPreviousReserve(ReserveModelBase reserve)
        {
            if (HasPreviousReserve(reserve))
            {
                int previousIndex = GetIndex(reserve) - 1;
                return Reserves.ElementAt(previousIndex).Model;
            }
            return null;
        }
    }
}
