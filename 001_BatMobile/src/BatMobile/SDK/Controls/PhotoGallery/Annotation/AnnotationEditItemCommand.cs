using SolbeRia.Annotations.Tools;

namespace BatMobile.SDK.Controls.PhotoGallery.Annotation { }
