/*
 * Provides a XAML markup extension that turns a localization key into a one-way binding whose
 * source and converter are the same shared TranslationConverter. The binding path names FakeProp,
 * so when Invalidate raises PropertyChanged for it, every such binding runs Convert again. Convert
 * unpacks the key, assembly name, class name and optional format from the converter parameter. It
 * then reads a static property named by the key on the type '<assembly name>.<dict>' and formats
 * the result, falling back to the key itself.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Loc
{
    /// <summary>
    /// Text is the content property, so the key can be written as the extension's positional value
    /// in XAML.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class LocExtension : IMarkupExtension<BindingBase>
    {
        public string Assembly { get; set; }
        public string Dict { get; set; }
        public string Text { get; set; }
        public string StringFormat { get; set; }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return (this as IMarkupExtension<BindingBase>).ProvideValue(serviceProvider);
        }

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            // Convert reads the tuple by position (Item1 key, Item2 assembly, Item3 class, Item4
            // format), so this order must match it; the bound value itself is ignored.
            return new Binding(
                                      path: nameof(TranslationConverter.FakeProp),
                                      mode: BindingMode.OneWay,
                                      converter: TranslationConverter.Instance,
                                      converterParameter: Tuple.Create(Text, Assembly, Dict, StringFormat),
                                      source: TranslationConverter.Instance
                                  );
        }
    }

    public class TranslationConverter : IValueConverter, INotifyPropertyChanged
    {
        private static object _instanceLock = new object();
        /// <summary>
        /// Double-checked locking on a volatile field keeps one shared instance, so a single
        /// Invalidate call refreshes every binding created by LocExtension.
        /// </summary>
        static volatile TranslationConverter _instance;

        public static TranslationConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLock)
                    {
                        if (_instance == null)
                            _instance = new TranslationConverter();
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Convert never reads this; it only gives the bindings a path whose change notification
        /// can be raised.
        /// </summary>
        public object FakeProp { get; set; }

        internal void Invalidate()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FakeProp)));
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: Text "Title", Assembly "App", Dict "Labels", StringFormat "{0}:" reads
            // static property Title of App.Labels, so a value "Name" is shown as "Name:".
            var realparams = parameter as Tuple<string, string, string, string>;
            var text = realparams.Item1;
            var assemblyName = realparams.Item2;
            var dict = realparams.Item3;
            var format = realparams.Item4;
            object val = null;
            var assemblyNameP = new System.Reflection.AssemblyName(assemblyName);
            if (assemblyNameP != null)
            {
                var asm = System.Reflection.Assembly.Load(assemblyNameP);
                val = asm?.GetType(assemblyNameP.Name + "." + dict)?.GetRuntimeProperty(text)?.GetValue(null, null);
            }
            if (val != null)
            {
                return format != null ? string.Format(format, val) : val;
            }
            // Reached when the type or property is not found or its value is null, so the raw key
            // is displayed.
            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
