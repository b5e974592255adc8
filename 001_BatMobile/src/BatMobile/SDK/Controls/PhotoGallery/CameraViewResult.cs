/*
 * Holds an image source together with a rotation value as one result.
 */
using Xamarin.Forms;

namespace BatMobile.SDK.Controls.PhotoGallery {
	public class CameraViewResult {
		/// <summary>
		/// Each read builds a new instance with a null source and zero rotation.
		/// </summary>
		public static CameraViewResult Empty { get => new CameraViewResult(null, 0); }

		public ImageSource Source { get; set; }

		public double Rotation { get; set; }

		public CameraViewResult(ImageSource source, double rotation) {
			Source = source;
			Rotation = rotation;
		}
	}
}
