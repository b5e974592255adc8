/*
 * Named subsection with a visibility flag and a string tag map; MinuteSubSectionWithElements
 * extends it with elements.
 */
using System.Collections.Generic;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using Newtonsoft.Json;

namespace BatMobile.Site.CompteRendu.Section
{
    [System.Serializable]
    public class MinuteSubSection
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsVisible { get; set; }
        
        /// <summary>
        /// TypeNameHandling.None keeps type names out of the tags even when the serializer uses
        /// Auto, as MinuteMultiSection.BeforeSaving does.
        /// </summary>
        [JsonProperty("Tags", TypeNameHandling = TypeNameHandling.None)]
        public Dictionary<string, string> Tags { get; set; }

        /// <summary>
        /// Leaves Tags null; Clone turns a null Tags into an empty dictionary.
        /// </summary>
        public MinuteSubSection()
        {
        }

        public MinuteSubSection(string id, string name = null)
        {
            Id = id;
            Name = name;
            IsVisible = true;
            Tags = new Dictionary<string, string>();
        }

        /// <summary>
        /// Tags is the source's own dictionary instance, so a change through either subsection
        /// shows in both.
        /// </summary>
        public MinuteSubSection(string id, MinuteSubSection subSection)
        {
            Id = id;
            Name = subSection.Name;
            IsVisible = subSection.IsVisible;
            Tags = subSection.Tags;
        }

        /// <summary>
        /// Unlike the copy constructor, this gives the clone its own Tags dictionary.
        /// </summary>
        public virtual MinuteSubSection Clone()
        {
            return new MinuteSubSection(Id, Name)
            {
                IsVisible = IsVisible,
                Tags =
                    Tags != null
                        ? new Dictionary<string, string>(Tags)
                        : new Dictionary<string, string>()
            };
        }
    }
}
