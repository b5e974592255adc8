// Replaces Xamarin.Essentials' MainThread (package Xamarin.Essentials, whose served build throws here): hands the action to Xamarin.Forms' main-thread loop.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask) => Device.InvokeOnMainThreadAsync(funcTask);
    }
}
