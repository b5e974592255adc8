using SolbeRia.Annotations.Tools;

namespace SyvoLor.SDK.Controls.PhotoGallery.Annotation { }
