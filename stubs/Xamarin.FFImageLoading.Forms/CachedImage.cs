// Stand-in for the Xamarin.FFImageLoading.Forms package: a Xamarin.Forms Image (Source, Aspect,
// IsLoading) with the cache and downsampling properties the pages set. It keeps no cache and does not
// downsample.
using System;
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty CacheDurationProperty = BindableProperty.Create(nameof(CacheDuration), typeof(TimeSpan?), typeof(CachedImage));

        public static readonly BindableProperty CacheTypeProperty = BindableProperty.Create(nameof(CacheType), typeof(CacheType?), typeof(CachedImage));

        public static readonly BindableProperty DownsampleUseDipUnitsProperty = BindableProperty.Create(nameof(DownsampleUseDipUnits), typeof(bool), typeof(CachedImage), false);

        public static readonly BindableProperty DownsampleWidthProperty = BindableProperty.Create(nameof(DownsampleWidth), typeof(double), typeof(CachedImage), 0d);

        public TimeSpan? CacheDuration
        {
            get => (TimeSpan?)GetValue(CacheDurationProperty);
            set => SetValue(CacheDurationProperty, value);
        }

        public CacheType? CacheType
        {
            get => (CacheType?)GetValue(CacheTypeProperty);
            set => SetValue(CacheTypeProperty, value);
        }

        public bool DownsampleUseDipUnits
        {
            get => (bool)GetValue(DownsampleUseDipUnitsProperty);
            set => SetValue(DownsampleUseDipUnitsProperty, value);
        }

        public double DownsampleWidth
        {
            get => (double)GetValue(DownsampleWidthProperty);
            set => SetValue(DownsampleWidthProperty, value);
        }
    }
}
