// Stand-in for Mono.Android's Java.Lang.Object, Android.Content.Context, ContextWrapper and
// Android.App.Application (Xamarin.Android is not served here): no device behind them.
using System;

namespace Java.Lang
{
    /// <summary>
    /// Base of every Java object; disposing it releases what it holds.
    /// </summary>
    public class Object : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}

namespace Android.Content
{
    /// <summary>
    /// The app's context.
    /// </summary>
    public class Context : Java.Lang.Object
    {
    }

    /// <summary>
    /// A context that hands everything on to the context it wraps.
    /// </summary>
    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base)
        {
            BaseContext = @base;
        }

        public Context BaseContext { get; }
    }
}

namespace Android.App
{
    public class Application : Android.Content.ContextWrapper
    {
        Application() : base(null)
        {
        }

        /// <summary>
        /// The context of the running app.
        /// </summary>
        public static Android.Content.Context Context { get; } = new Application();
    }
}
