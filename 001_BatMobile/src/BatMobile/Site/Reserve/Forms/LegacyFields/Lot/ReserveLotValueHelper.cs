/*
 * Converts a reserve's lot-or-role assignment to and from a LotValue for the form engine, and
 * defines a serializable task reference. GetValue, ValueToString and SetValue each cast the form
 * values to ReserveModelBase, and the lot takes precedence over the role. The comparer sorts
 * values numerically by role name when either side has a role, and otherwise by lot name.
 * TacheValue stores only a task id and name, and resolves the task lazily from the id's prefix.
 */
using BatMobile.Site.Assignation;
using BatMobile.Site.Models;
using BatMobile.Site.Reserve.Base;
using BatMobile.Skeleton.Save;
using Newtonsoft.Json;
using SolbeRia.Forms.Core.Fields;
using SolbeRia.Forms.Core.Values;
using System.Collections.Generic;

namespace BatMobile.Site.Reserve.Forms.LegacyFields.Lot
{
    public class ReserveLotValueHelper : LegacyFieldValueHelper<LotValue>
    {
        public ReserveLotValueHelper(IField field) : base(field) { }
        public override LotValue GetValue(IFormValues formValues)
        {
            ReserveModelBase reserve = formValues as ReserveModelBase;
            // The lot wins when both a lot and a role are set; with neither, the field has no
            // value and null is returned.
            if (reserve.Lot != null)
            {
                return new LotValue(reserve.IdRoot, reserve.Lot, reserve.LotName);
            }
            else if (reserve.Role != null)
            {
                return new LotValue(reserve.IdRoot, reserve.Role, reserve.RoleName);
            }
            return null;
        }
        public override string ValueToString(IFormValues formValues)
        {
            ReserveModelBase reserve = formValues as ReserveModelBase;
            if (reserve.Lot != null)
            {
                return reserve.Lot.Nom;
            }
            else if (reserve.Role != null)
            {
                return reserve.Role.Nom;
            }
            return string.Empty;
        }
        /// <summary>
        /// If either value has a role, the role branch is used for the pair. Example: role names
        /// "2" and "10" parse to 2 and 10, so "2" sorts first, not after "10" as a string
        /// comparison would place it.
        /// </summary>
        public override IComparer<LotValue> GetValueComparer() => Comparer<LotValue>.Create((lotRole1, lotRole2) =>
        {
            if (lotRole1?.Role != null || lotRole2?.Role != null)
            {
                return Comparer<double>.Default.Compare(SolbeRia.XForms.SDK.Utils.Tools.StringToDouble(lotRole1?.RoleNom), SolbeRia.XForms.SDK.Utils.Tools.StringToDouble(lotRole2?.RoleNom));
            }
            else if (lotRole1?.Lot != null || lotRole2?.Lot != null)
            {
                return Comparer<double>.Default.Compare(SolbeRia.XForms.SDK.Utils.Tools.StringToDouble(lotRole1?.LotNom), SolbeRia.XForms.SDK.Utils.Tools.StringToDouble(lotRole2?.LotNom));
            }
            return 0;
        });

        public override void SetValue(IFormValues formValues, LotValue value)
        {
            ReserveModelBase reserve = formValues as ReserveModelBase;
            // All four fields are overwritten from value, so value must not be null.
            reserve.LotId = value.LotId;
            reserve.LotName = value.LotNom;
            reserve.RoleId = value.RoleId;
            reserve.RoleName = value.RoleNom;
        }
        public override string GetDefaultLabel() => Wording.Business.lotTitle;
    }

    [System.Serializable]
    public class TacheValue
    {
        /// <summary>
        /// Prefers the resolved task's label and falls back to the stored name.
        /// </summary>
        public string TacheNom { get { return Tache?.Label ?? _tacheName; } set { _tacheName = value; } }

        private string _tacheName;

        public string TacheId { get; set; }
        [JsonIgnore]
        [SQLite.Ignore]
        public ITacheChantier Tache
        {
            get
            {
                if (TacheId == null) return null;
                // Ids that begin with the lot serial type name resolve to lots; any other id
                // resolves to a role.
                if (TacheId.ToString().StartsWith(LotChantierModel.SerialTypeName))
                    return LazySerialization.Get<LotChantierModel>(TacheId);
                else
                    return LazySerialization.Get<RoleChantierModel>(TacheId);
            }
            protected set
            {
                if (value == null)
                {
                    TacheId = null;
                    TacheNom = string.Empty;
                    return;
                }
                TacheId = value.Id;
                TacheNom = value.Label;
            }
        }
        public TacheValue(ITacheChantier tache)
        {
            Tache = tache;
        }
    }
}
