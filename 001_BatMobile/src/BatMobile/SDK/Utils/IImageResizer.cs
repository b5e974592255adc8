/*
 * Contract for resizing an image stream asynchronously to a pixel-count limit, optionally forcing
 * JPEG compression.
 */
using System.IO;
using System.Threading.Tasks;

namespace BatMobile.SDK.Utils
{
	public interface IImageResizer
	{
		Task<Stream> ResizeImageAsync(Stream stream, float maxPixelNb, bool forceJpegCompression = false);
	}
}
