/*
 * Lets the Android runtime map Java class names in four Java packages to the managed types that
 * wrap them, and declares the managed peer of the Java BuildConfig class. RegisterPackages hands
 * the runtime a list of package prefixes and a matching list of lookup delegates, paired by
 * position. When the runtime asks one of those delegates about a Java class, it builds its
 * package's mapping table once, then resolves the name through the shared Lookup helper.
 * BuildConfig binds to its Java class through a static peer-member table that its handle
 * properties and its constructor all read.
 */
#pragma warning disable 1591

namespace System.Runtime.Versioning {
	/// <summary>
	/// Because the attribute class is conditional on the symbol NEVER, any use of it is left out of
	/// the compiled program unless that symbol is defined, so it only marks source.
	/// </summary>
	[global::System.Diagnostics.ConditionalAttribute ("NEVER")]
	[global::System.AttributeUsageAttribute ((global::System.AttributeTargets) 2047, AllowMultiple = true, Inherited = false)]
	internal sealed class SupportedOSPlatformAttribute : global::System.Attribute {
		/// <summary>
		/// The platform name is accepted and discarded, since the attribute carries no state.
		/// </summary>
		public SupportedOSPlatformAttribute (string platformName)
		{
		}
	}
}

namespace Java.Interop {
	/// <summary>
	/// Every table and lookup here is static, so one copy serves the whole process.
	/// </summary>
	internal class __TypeRegistrations {
		/// <summary>
		/// The two arrays must stay the same length and in the same order, because each prefix is
		/// answered by the delegate at its index; the first prefix is served by
		/// lookup_com_selmeria_package.
		/// </summary>
		public static void RegisterPackages ()
		{
			global::Java.Interop.TypeManager.RegisterPackages (
					new string[]{"com/lormevik/pdf","com/lormevik/reader","com/lormevik/util","com/lormevik/view"},
					new global::System.Converter<string, global::System.Type>[]{lookup_com_selmeria_package,lookup_com_lormevik_reader_package,lookup_com_lormevik_util_package,lookup_com_lormevik_view_package}
			);
		}

		/// <summary>
		/// Each array stays null until its package's first lookup and is then kept for later calls.
		/// </summary>
		static string[] package_com_selmeria_mappings;
		static string[] package_com_lormevik_reader_mappings;
		static string[] package_com_lormevik_util_mappings;
		static string[] package_com_lormevik_view_mappings;

		/// <summary>
		/// Each mapping string has the form javaName:managedName, with the Java name written in
		/// slash form, for example "com/lormevik/pdf/Page$Finder" mapped to a nested managed type.
		/// </summary>
		static global::System.Type Lookup (global::System.String[] mappings, string javaType)
		{
			// Looks up the Java name in the table and gets back the managed type name for it, or
			// null if the table has no entry.
			var mapping = global::Java.Interop.TypeManager.LookupTypeMapping (mappings, javaType);
			
			// An unknown Java class gives null here rather than an exception, so the caller can
			// treat the type as unmapped.
			if (mapping == null) {
				return null;
			}
			
			// Type.GetType returns null, without throwing, when the managed name cannot be
			// resolved, so a missing assembly type also ends as null.
			return global::System.Type.GetType (mapping);
		}

		/// <summary>
		/// Despite its name, this delegate holds the entries for the first registered prefix, the
		/// pdf package, including inner Java classes written with $.
		/// </summary>
		static global::System.Type lookup_com_selmeria_package (string klass)
		{
			// The table is built on the first call only, so a class that is never looked up costs
			// nothing.
			if (package_com_selmeria_mappings == null) {
				package_com_selmeria_mappings =  new string[] {
					"com/lormevik/pdf/BMDatabase:SelmeRia.Droid.BMDatabase",
					"com/lormevik/pdf/BMP:SelmeRia.Droid.BMP",
					"com/lormevik/pdf/DIB:SelmeRia.Droid.DIB",
					"com/lormevik/pdf/Document:SelmeRia.Droid.Document",
					"com/lormevik/pdf/Document$DocFont:SelmeRia.Droid.Document/DocFont",
					"com/lormevik/pdf/Document$DocForm:SelmeRia.Droid.Document/DocForm",
					"com/lormevik/pdf/Document$DocGState:SelmeRia.Droid.Document/DocGState",
					"com/lormevik/pdf/Document$DocImage:SelmeRia.Droid.Document/DocImage",
					"com/lormevik/pdf/Document$ImportContext:SelmeRia.Droid.Document/ImportContext",
					"com/lormevik/pdf/Document$Outline:SelmeRia.Droid.Document/Outline",
					"com/lormevik/pdf/Global:SelmeRia.Droid.Global",
					"com/lormevik/pdf/HWriting:SelmeRia.Droid.HWriting",
					"com/lormevik/pdf/Ink:SelmeRia.Droid.Ink",
					"com/lormevik/pdf/Matrix:SelmeRia.Droid.Matrix",
					"com/lormevik/pdf/Page:SelmeRia.Droid.Page",
					"com/lormevik/pdf/Page$Annotation:SelmeRia.Droid.Page/Annotation",
					"com/lormevik/pdf/Page$Finder:SelmeRia.Droid.Page/Finder",
					"com/lormevik/pdf/PageContent:SelmeRia.Droid.PageContent",
					"com/lormevik/pdf/Path:SelmeRia.Droid.Path",
					"com/lormevik/pdf/ResFont:SelmeRia.Droid.ResFont",
					"com/lormevik/pdf/ResForm:SelmeRia.Droid.ResForm",
					"com/lormevik/pdf/ResGState:SelmeRia.Droid.ResGState",
					"com/lormevik/pdf/ResImage:SelmeRia.Droid.ResImage",
					"com/lormevik/pdf/Sign:SelmeRia.Droid.Sign",
					"com/lormevik/pdf/SuperDoc:SelmeRia.Droid.SuperDoc",
					"com/lormevik/pdf/SuperDoc$DocInfo:SelmeRia.Droid.SuperDoc/DocInfo",
					"com/lormevik/pdf/SuperDoc$PageInfo:SelmeRia.Droid.SuperDoc/PageInfo",
					"com/lormevik/pdf/SuperPage:SelmeRia.Droid.SuperPage",
					"com/lormevik/pdf/VNBlock:SelmeRia.Droid.VNBlock",
					"com/lormevik/pdf/VNCache:SelmeRia.Droid.VNCache",
					"com/lormevik/pdf/VNPage:SelmeRia.Droid.VNPage",
				};
			}
			// klass is a Java class name in slash form from the runtime; any name missing from
			// this table resolves to null.
			return Lookup (package_com_selmeria_mappings, klass);
		}

		/// <summary>
		/// Serves the second registered prefix and maps reader classes to types in the managed
		/// Reader namespace.
		/// </summary>
		static global::System.Type lookup_com_lormevik_reader_package (string klass)
		{
			if (package_com_lormevik_reader_mappings == null) {
				package_com_lormevik_reader_mappings =  new string[] {
					"com/lormevik/reader/GLCanvas:SelmeRia.Droid.Reader.GLCanvas",
					"com/lormevik/reader/GLView:SelmeRia.Droid.Reader.GLView",
					"com/lormevik/reader/PDFBotBar:SelmeRia.Droid.Reader.PDFBotBar",
					"com/lormevik/reader/PDFGLLayoutView:SelmeRia.Droid.Reader.PDFGLLayoutView",
					"com/lormevik/reader/PDFGLViewAct:SelmeRia.Droid.Reader.PDFGLViewAct",
					"com/lormevik/reader/PDFLayoutOPStack:SelmeRia.Droid.Reader.PDFLayoutOPStack",
					"com/lormevik/reader/PDFLayoutSmartScroller:SelmeRia.Droid.Reader.PDFLayoutSmartScroller",
					"com/lormevik/reader/PDFLayoutView:SelmeRia.Droid.Reader.PDFLayoutView",
					"com/lormevik/reader/PDFMenu:SelmeRia.Droid.Reader.PDFMenu",
					"com/lormevik/reader/PDFNavAct:SelmeRia.Droid.Reader.PDFNavAct",
					"com/lormevik/reader/PDFPagesAct:SelmeRia.Droid.Reader.PDFPagesAct",
					"com/lormevik/reader/PDFTopBar:SelmeRia.Droid.Reader.PDFTopBar",
					"com/lormevik/reader/PDFViewAct:SelmeRia.Droid.Reader.PDFViewAct",
					"com/lormevik/reader/PDFViewController:SelmeRia.Droid.Reader.PDFViewController",
				};
			}
			return Lookup (package_com_lormevik_reader_mappings, klass);
		}

		/// <summary>
		/// Serves the third registered prefix; Java inner classes such as BookmarkHandler$Bookmark
		/// map to nested managed types.
		/// </summary>
		static global::System.Type lookup_com_lormevik_util_package (string klass)
		{
			if (package_com_lormevik_util_mappings == null) {
				package_com_lormevik_util_mappings =  new string[] {
					"com/lormevik/util/BookmarkHandler:SelmeRia.Droid.Util.BookmarkHandler",
					"com/lormevik/util/BookmarkHandler$Bookmark:SelmeRia.Droid.Util.BookmarkHandler/Bookmark",
					"com/lormevik/util/BookmarkHandler$BookmarkAdapter:SelmeRia.Droid.Util.BookmarkHandler/BookmarkAdapter",
					"com/lormevik/util/BookmarkHandler$BookmarkStatus:SelmeRia.Droid.Util.BookmarkHandler/BookmarkStatus",
					"com/lormevik/util/ComboList:SelmeRia.Droid.Util.ComboList",
					"com/lormevik/util/ComboListAdt:SelmeRia.Droid.Util.ComboListAdt",
					"com/lormevik/util/CommonUtil:SelmeRia.Droid.Util.CommonUtil",
					"com/lormevik/util/FileBrowserAdt:SelmeRia.Droid.Util.FileBrowserAdt",
					"com/lormevik/util/FileBrowserAdt$FileGridItem:SelmeRia.Droid.Util.FileBrowserAdt/FileGridItem",
					"com/lormevik/util/FileBrowserAdt$SnatchItem:SelmeRia.Droid.Util.FileBrowserAdt/SnatchItem",
					"com/lormevik/util/FileBrowserView:SelmeRia.Droid.Util.FileBrowserView",
					"com/lormevik/util/LormevikPluginCallback:SelmeRia.Droid.Util.LormevikPluginCallback",
					"com/lormevik/util/OutlineList:SelmeRia.Droid.Util.OutlineList",
					"com/lormevik/util/OutlineListAdt:SelmeRia.Droid.Util.OutlineListAdt",
					"com/lormevik/util/OutlineListAdt$outline_ui_item:SelmeRia.Droid.Util.OutlineListAdt/Outline_ui_item",
					"com/lormevik/util/PDFAESStream:SelmeRia.Droid.Util.PDFAESStream",
					"com/lormevik/util/PDFAssetStream:SelmeRia.Droid.Util.PDFAssetStream",
					"com/lormevik/util/PDFFileStream:SelmeRia.Droid.Util.PDFFileStream",
					"com/lormevik/util/PDFGridAdt:SelmeRia.Droid.Util.PDFGridAdt",
					"com/lormevik/util/PDFGridAdt$SnatchItem:SelmeRia.Droid.Util.PDFGridAdt/SnatchItem",
					"com/lormevik/util/PDFGridItem:SelmeRia.Droid.Util.PDFGridItem",
					"com/lormevik/util/PDFGridThread:SelmeRia.Droid.Util.PDFGridThread",
					"com/lormevik/util/PDFGridView:SelmeRia.Droid.Util.PDFGridView",
					"com/lormevik/util/PDFHttpStream:SelmeRia.Droid.Util.PDFHttpStream",
					"com/lormevik/util/PDFHttpStream$HttpDownloadThread:SelmeRia.Droid.Util.PDFHttpStream/HttpDownloadThread",
					"com/lormevik/util/PDFHttpStream$HttpThread:SelmeRia.Droid.Util.PDFHttpStream/HttpThread",
					"com/lormevik/util/PDFMemStream:SelmeRia.Droid.Util.PDFMemStream",
					"com/lormevik/util/PDFPageGridAdt:SelmeRia.Droid.Util.PDFPageGridAdt",
					"com/lormevik/util/PDFPageGridView:SelmeRia.Droid.Util.PDFPageGridView",
					"com/lormevik/util/PDFThumbGrid:SelmeRia.Droid.Util.PDFThumbGrid",
					"com/lormevik/util/PDFThumbView:SelmeRia.Droid.Util.PDFThumbView",
					"com/lormevik/util/PopupEditAct:SelmeRia.Droid.Util.PopupEditAct",
					"com/lormevik/util/SelmeRiaManager:SelmeRia.Droid.Util.SelmeRiaManager",
				};
			}
			return Lookup (package_com_lormevik_util_mappings, klass);
		}

		/// <summary>
		/// Serves the fourth registered prefix, the view package, with the same build-once and
		/// look-up pattern.
		/// </summary>
		static global::System.Type lookup_com_lormevik_view_package (string klass)
		{
			if (package_com_lormevik_view_mappings == null) {
				package_com_lormevik_view_mappings =  new string[] {
					"com/lormevik/view/GLBlock:SelmeRia.Droid.View.GLBlock",
					"com/lormevik/view/GLLayout:SelmeRia.Droid.View.GLLayout",
					"com/lormevik/view/GLLayout$PDFPos:SelmeRia.Droid.View.GLLayout/PDFPos",
					"com/lormevik/view/GLLayoutCurl:SelmeRia.Droid.View.GLLayoutCurl",
					"com/lormevik/view/GLLayoutDual:SelmeRia.Droid.View.GLLayoutDual",
					"com/lormevik/view/GLLayoutDual2:SelmeRia.Droid.View.GLLayoutDual2",
					"com/lormevik/view/GLLayoutHorz:SelmeRia.Droid.View.GLLayoutHorz",
					"com/lormevik/view/GLLayoutReflow:SelmeRia.Droid.View.GLLayoutReflow",
					"com/lormevik/view/GLLayoutVert:SelmeRia.Droid.View.GLLayoutVert",
					"com/lormevik/view/GLPage:SelmeRia.Droid.View.GLPage",
					"com/lormevik/view/GLReflowBlock:SelmeRia.Droid.View.GLReflowBlock",
					"com/lormevik/view/GLReflowCanvas:SelmeRia.Droid.View.GLReflowCanvas",
					"com/lormevik/view/GLThread:SelmeRia.Droid.View.GLThread",
					"com/lormevik/view/PDFCenteredLayout:SelmeRia.Droid.View.PDFCenteredLayout",
					"com/lormevik/view/PDFLayout:SelmeRia.Droid.View.PDFLayout",
					"com/lormevik/view/PDFLayout$PDFPos:SelmeRia.Droid.View.PDFLayout/PDFPos",
					"com/lormevik/view/PDFLayoutDual:SelmeRia.Droid.View.PDFLayoutDual",
					"com/lormevik/view/PDFLayoutDual$PDFCell:SelmeRia.Droid.View.PDFLayoutDual/PDFCell",
					"com/lormevik/view/PDFLayoutHorz:SelmeRia.Droid.View.PDFLayoutHorz",
					"com/lormevik/view/PDFLayoutVert:SelmeRia.Droid.View.PDFLayoutVert",
					"com/lormevik/view/PDFPageView:SelmeRia.Droid.View.PDFPageView",
					"com/lormevik/view/PDFVCache:SelmeRia.Droid.View.PDFVCache",
					"com/lormevik/view/PDFVFinder:SelmeRia.Droid.View.PDFVFinder",
					"com/lormevik/view/PDFVPage:SelmeRia.Droid.View.PDFVPage",
					"com/lormevik/view/PDFVSel:SelmeRia.Droid.View.PDFVSel",
					"com/lormevik/view/PDFVThread:SelmeRia.Droid.View.PDFVThread",
					"com/lormevik/view/PDFView:SelmeRia.Droid.View.PDFView",
					"com/lormevik/view/PDFView$PDFPos:SelmeRia.Droid.View.PDFView/PDFPos",
					"com/lormevik/view/PDFViewCurl:SelmeRia.Droid.View.PDFViewCurl",
					"com/lormevik/view/PDFViewDual:SelmeRia.Droid.View.PDFViewDual",
					"com/lormevik/view/PDFViewDual$PDFCell:SelmeRia.Droid.View.PDFViewDual/PDFCell",
					"com/lormevik/view/PDFViewHorz:SelmeRia.Droid.View.PDFViewHorz",
					"com/lormevik/view/PDFViewReflow:SelmeRia.Droid.View.PDFViewReflow",
					"com/lormevik/view/PDFViewThumb:SelmeRia.Droid.View.PDFViewThumb",
					"com/lormevik/view/PDFViewVert:SelmeRia.Droid.View.PDFViewVert",
					"com/lormevik/view/VFinder:SelmeRia.Droid.View.VFinder",
					"com/lormevik/view/VPage:SelmeRia.Droid.View.VPage",
					"com/lormevik/view/VSel:SelmeRia.Droid.View.VSel",
					"com/lormevik/view/VThread:SelmeRia.Droid.View.VThread",
				};
			}
			return Lookup (package_com_lormevik_view_mappings, klass);
		}
	}
}


namespace Com.Lormevik.Viewlib {
	/// <summary>
	/// DoNotGenerateAcw keeps the build from creating a Java wrapper class for this type, because
	/// the Java class already exists and this type only binds to it.
	/// </summary>
	[global::Android.Runtime.Register ("com/lormevik/viewlib/BuildConfig", DoNotGenerateAcw=true)]
	public sealed class BuildConfig : global::Java.Lang.Object {
		/// <summary>
		/// Gives the JNI class handle taken from the shared peer-member table, so callers can reach
		/// the Java class without an instance.
		/// </summary>
		internal static new nint class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Links the Java class name to this managed type; the class-handle properties, the
		/// threshold values and the constructor all go through this one table.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/lormevik/viewlib/BuildConfig", typeof (BuildConfig));

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Returning the static table makes every instance share one set of cached JNI members.
			get { return _members; }
		}

		/// <summary>
		/// The base Java.Lang.Object compares this class handle and the managed type below to tell
		/// whether a call reaches this class or a subclass.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override nint ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Reports the managed type tied to the peer table, which is BuildConfig itself.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer decides whether the wrapper takes
		/// ownership of the reference it is given.
		/// </summary>
		internal BuildConfig (nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.lormevik.viewlib']/class[@name='BuildConfig']/constructor[@name='BuildConfig' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe BuildConfig () : base (
				global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A handle can already be set when the base call produced one, and then no second Java
			// object is created.
			if (Handle != global::System.IntPtr.Zero)
				return;

			// Begins creating the Java object through its no-argument constructor signature "()V",
			// passing the runtime type so a subclass is created as itself.
			var h = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
			// The wrapper takes over the new local reference, and this must happen before
			// FinishCreateInstance, which needs a live handle.
			SetHandle (h.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			// Completes construction by running the Java constructor on the object whose handle
			// was just set.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// The following are fields from: com.lormevik.viewlib.BuildConfig

		[global::Android.Runtime.Register ("BUILD_TYPE")]
		public const string BuildType = (string) "release";
		/// <summary>
		/// As a const, false is copied into every assembly that reads it, so a change here takes
		/// effect only after those callers are rebuilt.
		/// </summary>
		[global::Android.Runtime.Register ("DEBUG")]
		public const bool Debug = (bool) false;
		/// <summary>
		/// Holds the Java library's package name as a string constant, which callers can use
		/// without a JNI call.
		/// </summary>
		[global::Android.Runtime.Register ("LIBRARY_PACKAGE_NAME")]
		public const string LibraryPackageName = (string) "com.lormevik.viewlib";
	}
}
