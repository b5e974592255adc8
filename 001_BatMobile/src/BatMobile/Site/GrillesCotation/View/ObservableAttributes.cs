using System;

namespace BatMobile.Site.GrillesCotation.View
{
    /// <summary>
    /// Marks a bindable property that the observable tracking skips.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ByPassObservableAttribute : Attribute
    {
    }

    /// <summary>
    /// Marks a type that the observable tracking ignores.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ObservableIgnoreAttribute : Attribute
    {
    }
}
