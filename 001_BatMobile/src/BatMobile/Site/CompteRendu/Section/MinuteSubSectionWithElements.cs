/*
 * Subsection that also holds a list of elements and a Structure map from string keys to string
 * lists. The copy constructor makes independent copies of both and clones each element with its Id
 * kept. Clone copies only the containers, so the element objects and Structure lists stay shared
 * with the source.
 */
using System.Collections.Generic;
using System.Linq;
using BatMobile.Site.CompteRendu.Elements;
using BatMobile.Site.CompteRendu.Views.TreeView.Clipboard;
using Newtonsoft.Json;

namespace BatMobile.Site.CompteRendu.Section
{
    [System.Serializable]
    public class MinuteSubSectionWithElements : MinuteSubSection, IMinuteElementsStructurable
    {
        public List<MinuteElementBase> Elements { get; set; }

        /// <summary>
        /// TypeNameHandling.None keeps the nested string lists free of type names. Elements has no
        /// such attribute, so under Auto its concrete element types are recorded.
        /// </summary>
        [JsonProperty("Structure", TypeNameHandling = TypeNameHandling.None)]
        public Dictionary<string, List<string>> Structure { get; set; }

        /// <summary>
        /// Both collections start empty, so callers need not check for null after construction.
        /// </summary>
        public MinuteSubSectionWithElements()
        {
            Elements = new List<MinuteElementBase>();
            Structure = new Dictionary<string, List<string>>();
        }

        public MinuteSubSectionWithElements(string id, string name = null) : base(id, name)
        {
            Elements = new List<MinuteElementBase>();
            Structure = new Dictionary<string, List<string>>();
        }

        /// <summary>
        /// Each Structure list is copied and each element is cloned with keepId true, so the copy
        /// has the same element Ids but can be edited without touching the source. Tags stays
        /// shared through the base constructor.
        /// </summary>
        public MinuteSubSectionWithElements(string id, MinuteSubSectionWithElements minuteSubSectionWithElements) : base(
            id, minuteSubSectionWithElements)
        {
            var structure = new Dictionary<string, List<string>>();
            foreach (var keyValue in minuteSubSectionWithElements.Structure)
            {
                structure[keyValue.Key] = keyValue.Value.ToList();
            }

            var elements = new List<MinuteElementBase>();
            foreach (var e in minuteSubSectionWithElements.Elements)
            {
                elements.Add(e.Clone());
            }

            Elements = elements;
            Structure = structure;
        }

        /// <summary>
        /// Shallow copy: the list and dictionary are new, but the MinuteElementBase objects and
        /// Structure value lists are the source's, so editing an element or a list changes both.
        /// Null Tags, Elements or Structure become empty collections.
        /// </summary>
        public override MinuteSubSection Clone()
        {
            return new MinuteSubSectionWithElements(Id, Name)
            {
                IsVisible = IsVisible,
                Tags =
                    Tags != null
                        ? new Dictionary<string, string>(Tags)
                        : new Dictionary<string, string>(),
                Elements =
                    Elements != null ? new List<MinuteElementBase>(Elements) : new List<MinuteElementBase>(),
                Structure =
                    Structure != null
                        ? new Dictionary<string, List<string>>(Structure)
                        : new Dictionary<string, List<string>>()
            };
        }
    }
}
