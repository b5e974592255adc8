using System;
using System.Reflection;

namespace SolbeRia.XForms.SDK.Utils
{
    /// <summary>
    /// Holds an event handler without keeping its target alive: subscribe and unsubscribe
    /// <see cref="Handler"/>, which calls the handler while its target lives.
    /// </summary>
    public class WeakEventHandler<TEventArgs>
    {
        private readonly WeakReference _target;
        private readonly MethodInfo _method;

        public WeakEventHandler(EventHandler<TEventArgs> handler)
        {
            _method = handler.GetMethodInfo();
            _target = handler.Target == null ? null : new WeakReference(handler.Target);
        }

        public void Handler(object sender, TEventArgs e)
        {
            var target = _target?.Target;
            if (_target == null || target != null)
                _method.Invoke(target, new object[] { sender, e });
        }
    }
}
