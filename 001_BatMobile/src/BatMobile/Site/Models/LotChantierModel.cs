/*
 * Models a lot of a site, identified by a number and a name under a root id, which can point to a
 * reserve-type group by id. Label joins number and name for display, and IsSimilar compares two
 * lots on those fields while ignoring case. LotComparer wraps that comparison so it can serve as
 * an IEqualityComparer in hashed collections.
 */
using System;
using BatMobile.Database;
using BatMobile.Skeleton.Model;
using BatMobile.Skeleton.Save;
using BatMobile.Skeleton.Utils;
using BatMobile.Site.Assignation;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BatMobile.Site.Models
{
    [Serializable]
    [DatabaseTable( DatabaseTableType.Standard )]
    [SiteTable]
    public class LotChantierModel : DocumentBase, ITacheChantier
    {
        #region Properties

        /// <summary>
        /// Returned by GetSerialTypeName, so other code can refer to the type name without an
        /// instance.
        /// </summary>
        public static readonly string SerialTypeName = "LotChantier";

        [JsonProperty( "IdRoot" )]
        [Column( "IdRoot" )]
        public string IdRoot { get; set; }

        [JsonProperty( "ReserveTypeGroupId" )]
        [Column( "ReserveTypeGroupId" )]
        public string ReserveTypeGroupId { get; set; }

        [JsonProperty( "Num" )]
        public string Num { get; set; }

        [JsonProperty( "Nom" )]
        public string Nom { get; set; }

        [JsonIgnore]
        [Ignore]
        public string Label
        {
            get
            {
                // Joins with a space only when both parts are present: Num "3" and Nom "Plumbing"
                // give "3 Plumbing", Num "" and Nom "Plumbing" give "Plumbing", and both empty
                // give the empty string.
                if( string.IsNullOrEmpty( Nom ) && string.IsNullOrEmpty( Num ) )
                {
                    return string.Empty;
                }

                var ret = Num;
                ret += string.IsNullOrEmpty( Nom ) || string.IsNullOrEmpty( Num ) ? "" : " ";
                return ret + Nom;
            }
        }

        [JsonIgnore]
        [Ignore]
        public ReserveTypeGroupModel ReserveTypeGroup
        {
            get
            {
                // Resolved from the stored id on every read; only ReserveTypeGroupId is persisted.
                return LazySerialization.Get<ReserveTypeGroupModel>(ReserveTypeGroupId);
            }
            set
            {
                // Setting null clears the stored id.
                if( value != null )
                {
                    ReserveTypeGroupId = value.Id;
                }
                else
                {
                    ReserveTypeGroupId = null;
                }
            }
        }

        #endregion

        #region Constructor

        public LotChantierModel() : base() { }

        public LotChantierModel(string idRoot, string id)
            : base( id )
        {
            IdRoot = idRoot;
            Num = string.Empty;
            Nom = string.Empty;
        }

        #endregion

        #region SerializationHandler

        [OnDeserialized]
        private void OnDeserialized(StreamingContext c)
        {
            Num = Num ?? string.Empty;
            Nom = Nom ?? string.Empty;
        }

        public override string GetSerialTypeName()
        {
            return SerialTypeName;
        }

        #endregion

        /// <summary>
        /// Returns false for a null lot; otherwise both Num and Nom must match under a
        /// current-culture, case-ignoring comparison, so "a1" matches "A1".
        /// </summary>
        public virtual bool IsSimilar(LotChantierModel lot)
        {
            return lot != null
                  && GenericTools.Equals( Num, lot.Num, StringComparison.CurrentCultureIgnoreCase )
                  && GenericTools.Equals( Nom, lot.Nom, StringComparison.CurrentCultureIgnoreCase );
        }
    }

    public class LotComparer : IEqualityComparer<LotChantierModel>
    {
        public bool Equals(LotChantierModel x, LotChantierModel y)
        {
            return x.IsSimilar( y );
        }

        /// <summary>
        /// Hashes each field with the same current-culture, case-ignoring rule and treats null as
        /// empty, so lots that IsSimilar matches on case alone hash alike; with XOR, swapping Num
        /// and Nom gives the same hash.
        /// </summary>
        public int GetHashCode(LotChantierModel obj)
        {
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode( obj?.Num ?? string.Empty )
                 ^ StringComparer.CurrentCultureIgnoreCase.GetHashCode( obj?.Nom ?? string.Empty );
        }
    }
}
