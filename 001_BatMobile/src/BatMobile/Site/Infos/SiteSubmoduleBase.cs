/*
 * Abstract base for site submodules stored as documents. Name and IdRoot map to the same key in
 * JSON and in their SQLite column, and each subclass supplies its ApplicationModule through
 * GetModule.
 */
using BatMobile.Modules;
using BatMobile.Skeleton.Model;
using BatMobile.Site.Models;
using Newtonsoft.Json;
using SQLite;
using System;

namespace BatMobile.Site.Infos
{
    [Serializable]
    public abstract class SiteSubmoduleBase : DocumentBase, IModule
    {
        public abstract ApplicationModule GetModule();

        [JsonProperty("Name")]
        [Column("Name")]
        public virtual string Name { get; set; }

        [JsonProperty("IdRoot")]
        [Column("IdRoot")]
        public string IdRoot { get; set; }
        
        // Need for serialization
        public SiteSubmoduleBase() { }

        public SiteSubmoduleBase(string idRoot, string id) 
            : base(id)
        {
            IdRoot = idRoot;
        }

        /// <summary>
        /// Returns the stored Name unless a subclass overrides this method or the virtual Name
        /// property.
        /// </summary>
        public virtual string GetName()
        {
            return Name;
        }
    }
}
