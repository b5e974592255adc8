// Replaces Xamarin.CommunityToolkit's LifecycleEffect (package Xamarin.CommunityToolkit): tells when its element is loaded and unloaded by the platform.
using System;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public class LifecycleEffect : RoutingEffect
    {
        public LifecycleEffect() : base("XamarinCommunityToolkit.LifecycleEffect")
        {
        }

        public event EventHandler Loaded;
        public event EventHandler Unloaded;

        /// <summary>What the platform calls once the element is shown.</summary>
        public void RaiseLoadedEvent(Element element) => Loaded?.Invoke(element, EventArgs.Empty);

        /// <summary>What the platform calls once the element is taken off the screen.</summary>
        public void RaiseUnloadedEvent(Element element) => Unloaded?.Invoke(element, EventArgs.Empty);
    }
}
