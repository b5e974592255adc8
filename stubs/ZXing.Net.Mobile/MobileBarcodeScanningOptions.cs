// Stand-in for the ZXing.Net.Mobile package (ZXing.Mobile): the scanning options the scanner view is
// given. ZXing.Net itself is served and used as it is.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class CameraResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public class MobileBarcodeScanningOptions
    {
        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}
