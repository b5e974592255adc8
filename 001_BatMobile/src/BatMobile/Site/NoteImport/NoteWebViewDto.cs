/*
 * Defines the JSON shapes of a note picked in the web view and its wrapper, which carries the
 * user, version, tokens and action. After deserialization, NoteDto flattens its content items into
 * plain text with list markers and collects image URIs. The custom converter accepts an "insert"
 * value that is either a string or an object. The server settings class reads the notes API host
 * from the app settings.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SolbeRia.XForms.SDK.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace BatMobile.Site.NoteImport
{
    public class NoteServerSettings : BatMobile.Skeleton.Synchronization.ServerSettings
    {
        public override string DefaultHostApi
        {
            get => AppSettingsManager.Settings[AppSetting.NotesServicesDefaultHostApi, ""];
        }
    }
    /// <summary>
    /// Parsed by NotePickerPopupViewModel.SetResult. Json.NET fills the private setters because
    /// they carry JsonProperty.
    /// </summary>
    public class NoteWebViewDto
    {
        [JsonProperty("note")]
        public NoteDto Note { get; private set; }

        [JsonProperty("user")]
        public string User { get; private set; }

        [JsonProperty("version")]
        public string Version { get; private set; }

        [JsonProperty("accessToken")]
        public string AccessToken { get; private set; }

        [JsonProperty("refreshToken")]
        public string RefreshToken { get; private set; }

        [JsonProperty("action")]
        public string Action { get; private set; }
    }

    public class NoteDto
    {
        private const char _lineEnd = '\n';

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("creationDate")]
        public string CreationDate { get; set; }

        [JsonProperty("modificationDate")]
        public string ModificationDate { get; set; }

        [JsonProperty("content")]
        public List<NoteContentItemDto> ContentItems { get; set; }

        /// <summary>
        /// Not read from JSON. Built only in OnDeserialized.
        /// </summary>
        [JsonIgnore]
        public List<Uri> ImagesURIs { get; private set;  }

        [JsonIgnore]
        public string StringContent { get; private set; }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            ImagesURIs = new List<Uri>();
            StringContent = Title;

            BatMobile.Site.NoteImport.NoteListType lastType = BatMobile.Site.NoteImport.NoteListType.None;
            var listElementIndex = 0;
            // A line feed separates the title from the body only when some item has text.
            // ContentItems and each item's Content must be present here.
            if (!String.IsNullOrEmpty(StringContent) && ContentItems.Any(item => !String.IsNullOrEmpty(item.Content.StringContent)))
            {
                StringContent += '\n';
            }

            foreach (var item in ContentItems)

                if (!String.IsNullOrEmpty(item.Content.StringContent))
                {

                    if (item.Attributes != null && BatMobile.Site.NoteImport.NoteListType.None != item.Attributes.ListType)
                    {
                        // A list attribute marks the line already written, so the marker goes at
                        // the start of the last line. For example, title "T", item "a", then an
                        // ordered item "\n": the start index is 2 and the result is "T\n" +
                        // marker(1) + " a\n".
                        var lastIndexOfLinefeed = StringContent.LastIndexOf(_lineEnd);
                        lastIndexOfLinefeed = lastIndexOfLinefeed >= 0 ? lastIndexOfLinefeed + 1 : 0;
                        // Detects an empty line just before the current line. For example, "x\n\n"
                        // gives a start index of 3, and "x\n" ends with a line feed.
                        var isNewParagraph = lastIndexOfLinefeed > 1 && StringContent.Substring(0, lastIndexOfLinefeed-1).EndsWith(_lineEnd.ToString());

                        // Numbering restarts when the list kind changes or after an empty line.
                        // Only ordered lists advance the counter, so other kinds are given index
                        // 0.
                        if (item.Attributes.ListType != lastType || isNewParagraph)
                        {
                            listElementIndex = 0;
                        }

                        if (item.Attributes.ListType == BatMobile.Site.NoteImport.NoteListType.Ordered)
                        {
                            listElementIndex++;
                        }

                        lastType = item.Attributes.ListType;

                        StringContent = StringContent.Insert(lastIndexOfLinefeed, lastType.GetSymbol(listElementIndex) + " ");
                    }

                    // Items without a list attribute leave lastType as it was, so a list can
                    // continue across them.
                    StringContent += item.Content.StringContent;
                }

                else if (!String.IsNullOrEmpty(item.Content.Image))
                {
                    // The Uri constructor throws on a relative or malformed string, which stops
                    // the whole deserialization.
                    ImagesURIs.Add(new Uri(item.Content.Image));
                }

            // Strips line feeds at both ends, then any remaining surrounding whitespace.
            StringContent = StringContent.Trim(_lineEnd).Trim();
        }
    }

    public class NoteContentItemDto
    {
        [JsonProperty("insert")]
        [JsonConverter(typeof(NoteItemContentConverter))]
        public NoteItemContent Content { get; private set; }

        [JsonProperty("attributes")]
        public NoteContentItemAttributesDto Attributes { get; private set; }
    }

    public class NoteItemContent
    {
        public string StringContent { get; set; }

        [JsonProperty("image")]
        public string Image { get; set; }
    }

    public class NoteItemContentConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(NoteItemContent);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Object tokens, such as one holding "image", map to the fields. Any other token
            // becomes text through ToString.
            var jToken = Newtonsoft.Json.Linq.JToken.Load(reader);
            if (jToken.Type == Newtonsoft.Json.Linq.JTokenType.Object)
            {
                return jToken.ToObject<NoteItemContent>();
            }

            return new NoteItemContent { StringContent = jToken.ToString() };
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes with the default serializer, so text comes out as an object with a
            // StringContent property rather than as a plain string.
            serializer.Serialize(writer, value);
        }
    }

    public class NoteContentItemAttributesDto
    {
        [JsonProperty("list")]
        [JsonConverter(typeof(StringEnumConverter))]
        public BatMobile.Site.NoteImport.NoteListType ListType { get; private set; }

        [JsonProperty("bold")]
        public bool Bold { get; private set; }

        [JsonProperty("underline")]
        public bool Underline { get; private set; }

        [JsonProperty("italic")]
        public bool Italic { get; private set; }

        [JsonProperty("strike")]
        public bool Strike { get; private set; }
    }
}
