using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Newtonsoft.Json;

namespace BatMobile.Site.Plan
{
    /// <summary>
    /// The JSON key names are fixed by JsonProperty, so renaming these properties keeps the
    /// serialized format.
    /// </summary>
    [Serializable]
    public class LocalizedArea
    {
        /// <summary>
        /// HashSet drops duplicate points and keeps no order.
        /// </summary>
        [JsonProperty("Points")]
        public System.Collections.Generic.HashSet<Point> Points { get; set; }

        [JsonProperty("Localisation")]
        public string Localisation { get; set; }
    }
}
