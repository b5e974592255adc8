using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolbeRia.XForms.SDK.Loc
{
    /// <summary>
    /// Gives the text named Text of the wording class Dict ("Wordings.General") in Assembly; the
    /// key itself when there is none.
    /// </summary>
    [ContentProperty(nameof(Text))]
    public class LocExtension : IMarkupExtension
    {
        public string Assembly { get; set; }
        public string Dict { get; set; }
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var assemblyName = new AssemblyName(Assembly);
            var value = System.Reflection.Assembly.Load(assemblyName).GetType(assemblyName.Name + "." + Dict)?.GetRuntimeProperty(Text)?.GetValue(null);
            return value ?? Text;
        }
    }
}
