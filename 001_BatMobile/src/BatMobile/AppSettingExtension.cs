/*
 * Reads settings from a JSON file embedded in the assembly and serves them by AppSetting,
 * optionally per platform, to code and XAML. The constructor parses the resource once into a
 * JObject, and the lazily created Settings instance keeps it for every later lookup. The indexer
 * walks that object along a colon-separated key path. A value carrying the wording prefix is
 * replaced by a static string property read through reflection. AppSettingsExtension lets XAML
 * pull a value through the same indexer.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile
{
    public static class AppSettingExtensions
    {
        /// <summary>
        /// Returns the enum member's name, which is the top-level JSON key; an undefined value
        /// gives null.
        /// </summary>
        public static string ToKey(this AppSetting setting)
        {
            return Enum.GetName(typeof(AppSetting), setting);
        }
    }

    public class AppSettingsManager
    {
        private const string WordingPrefix = "wording:";
        private const string Namespace = "BatMobile";
        private const string FileName = "appsettings.sitesupervision.json";

        private Newtonsoft.Json.Linq.JObject _settings;
        

        /// <summary>
        /// Returns an empty string on any failure, including a missing key, unparsed settings or a
        /// wording reference without a property part.
        /// </summary>
        public string this[AppSetting setting, string platform = ""]
        {
            get
            {
                try
                {
                    // For example, a setting named Foo with platform "Android" gives
                    // "Foo:android", so the lookup reads _settings["Foo"]["android"].
                    var keys = (setting.ToKey() + GetPlatformSettingSuffix(platform)).Split(':');

                    var setts = _settings[keys[0]];
                    for (int i = 1; i < keys.Length; i++)
                    {
                        setts = setts[keys[i]];
                    }

                    var value = setts.ToString();

                    if (value.StartsWith(WordingPrefix))
                    {
                        // For example, "wording:Wording.Audit:audit" reads the static property
                        // audit of BatMobile.Wording.Audit; a missing type or property yields null
                        // rather than an empty string.
                        var culturekeys = value.Substring(WordingPrefix.Length).Split(':');
                        var fallbackWording = new AssemblyName(Namespace);
                        if (fallbackWording != null)
                        {
                            var assembly = Assembly.Load(fallbackWording);
                            var type = assembly?.GetType($"{fallbackWording.Name}.{culturekeys[0]}");
                            var prop = type?.GetRuntimeProperty(culturekeys[1]);
                            value = prop?.GetValue(null) as string;
                        }
                    }

                    
                    return value;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        protected string GetPlatformSettingSuffix(string platform)
        {
            switch (platform)
            {
                case "Android":
                    return ":android";
                case "iOS":
                    return ":ios";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// A missing or invalid resource is swallowed here, leaving _settings null so every indexer
        /// lookup falls into its catch.
        /// </summary>
        protected AppSettingsManager()
        {
            try
            {
                var assembly = typeof(AppSettingsManager).GetTypeInfo().Assembly;
                System.IO.Stream stream = assembly.GetManifestResourceStream($"{Namespace}.{FileName}");
                using (var reader = new System.IO.StreamReader(stream))
                {
                    var text = reader.ReadToEnd();
                    _settings = Newtonsoft.Json.Linq.JObject.Parse(text);
                }
            }
            catch
            {
                // not allowing this error to exit the constructor
            }
        }

        private static AppSettingsManager _instance;

        public static AppSettingsManager Settings
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppSettingsManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Always returns the third argument; the other three are ignored.
        /// </summary>
        public static T GetEnvironmentSpecificValue<T>(T beta, T rc, T sitesupervision, T belnerel)
        {
            return sitesupervision;
        }
    }
    [ContentProperty(nameof(Setting))]
    public class AppSettingsExtension : BindableObject, IMarkupExtension<string>
    {
        public AppSetting Setting { get; set; }
        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return AppSettingsManager.Settings[Setting];
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
