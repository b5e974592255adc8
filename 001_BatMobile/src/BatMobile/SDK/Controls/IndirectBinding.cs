/*
 * Wraps a binding path so XAML can pass it around as a value; GetNewBinding creates a fresh
 * Binding on that path at each call.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BatMobile.SDK.Controls {
    public class IndirectBinding {
        public string Path { get; }
        public IndirectBinding(string path) {
            this.Path = path ?? throw new ArgumentNullException(nameof(path));
        }
        public Binding GetNewBinding()
        {
            return new Binding(Path);
        }
    }

    /// <summary>
    /// Path is the content property, so the path can be written positionally; an unset Path makes
    /// ProvideValue throw ArgumentNullException.
    /// </summary>
    [ContentProperty(nameof(IndirectBindingExtension.Path))]
    public class IndirectBindingExtension : IMarkupExtension<IndirectBinding> {
        public string Path { get; set; }
        public IndirectBinding ProvideValue(IServiceProvider serviceProvider) {
            return new IndirectBinding(Path);
        }
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) {
            return ProvideValue(serviceProvider);
        }
    }
}
