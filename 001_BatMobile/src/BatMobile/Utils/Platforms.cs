/*
 * Picks one of two values by the running platform: the iOS value on iOS and the Android value on
 * any other platform.
 */
using Xamarin.Forms;

namespace BatMobile.Utils
{
    public static class Platforms
    {
        #region Methods

        public static T OnPlatform<T>(T android, T iOS)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                default:
                    return android;
            }
        }

        #endregion
    }
}
