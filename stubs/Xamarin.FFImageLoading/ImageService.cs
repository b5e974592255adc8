// Stand-in for the Xamarin.FFImageLoading package (FFImageLoading, FFImageLoading.Cache). The
// CachedImage stand-in loads through Xamarin.Forms' own Image and keeps no cache of its own, so there
// is nothing to set up or to invalidate here.
using System.Threading.Tasks;
using FFImageLoading.Cache;

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public void Initialize()
        {
        }

        public Task InvalidateCacheAsync(CacheType cacheType) => Task.CompletedTask;
    }
}

namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        All
    }
}
