#pragma warning disable 1591

namespace SelmeRia.Droid.View
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.lormevik.view']/interface[@name='ILayoutView']"
	[Android.Runtime.Register ("com/lormevik/view/ILayoutView", "", "SelmeRia.Droid.View.ILayoutViewInvoker")]
	public interface ILayoutView : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// Each Register attribute holds the Java method name, its JNI descriptor, and a connector
		/// naming the handler on ILayoutViewInvoker in the SelmeRia assembly. All three must match
		/// the Java side exactly, or the call cannot be bound. BundleRestorePos and BundleSavePos
		/// share the descriptor "(Landroid/os/Bundle;)V": one android.os.Bundle in, nothing out.
		/// </summary>
		[global::Android.Runtime.Register ("BundleRestorePos", "(Landroid/os/Bundle;)V", "GetBundleRestorePos_Landroid_os_Bundle_Handler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void BundleRestorePos (global::Android.OS.Bundle p0);

		[global::Android.Runtime.Register ("BundleSavePos", "(Landroid/os/Bundle;)V", "GetBundleSavePos_Landroid_os_Bundle_Handler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void BundleSavePos (global::Android.OS.Bundle p0);

		[global::Android.Runtime.Register ("GetScreenX", "(FI)I", "GetGetScreenX_FIHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		int GetScreenX (float p0, int p1);

		[global::Android.Runtime.Register ("GetScreenY", "(FI)I", "GetGetScreenY_FIHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		int GetScreenY (float p0, int p1);

		/// <summary>
		/// (FFFFI)V maps to four floats, p0 to p3, followed by an int p4, with no result.
		/// </summary>
		[global::Android.Runtime.Register ("PDFAddAnnotRect", "(FFFFI)V", "GetPDFAddAnnotRect_FFFFIHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFAddAnnotRect (float p0, float p1, float p2, float p3, int p4);

		/// <summary>
		/// A Z return, as in ()Z, is a Java boolean and surfaces here as bool; PDFSave has the same
		/// shape.
		/// </summary>
		[global::Android.Runtime.Register ("PDFCanSave", "()Z", "GetPDFCanSaveHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		bool PDFCanSave ();

		[global::Android.Runtime.Register ("PDFCancelAnnot", "()V", "GetPDFCancelAnnotHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFCancelAnnot ();

		[global::Android.Runtime.Register ("PDFClose", "()V", "GetPDFCloseHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFClose ();

		[global::Android.Runtime.Register ("PDFEditAnnot", "()V", "GetPDFEditAnnotHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFEditAnnot ();

		[global::Android.Runtime.Register ("PDFEndAnnot", "()V", "GetPDFEndAnnotHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFEndAnnot ();

		/// <summary>
		/// PDFFindStart, PDFFind and PDFFindEnd are separate calls, and each descriptor fixes its
		/// own arguments. The start takes a string and two booleans, PDFFind takes one int, and the
		/// end takes none.
		/// </summary>
		[global::Android.Runtime.Register ("PDFFind", "(I)V", "GetPDFFind_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFFind (int p0);

		[global::Android.Runtime.Register ("PDFFindEnd", "()V", "GetPDFFindEndHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFFindEnd ();

		/// <summary>
		/// Ljava/lang/String; marks p0 as a Java string, so the C# string is passed as a
		/// java.lang.String, and the two Z letters give p1 and p2 as bool.
		/// </summary>
		[global::Android.Runtime.Register ("PDFFindStart", "(Ljava/lang/String;ZZ)V", "GetPDFFindStart_Ljava_lang_String_ZZHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFFindStart (string p0, bool p1, bool p2);

		[global::Android.Runtime.Register ("PDFGetCurrPage", "()I", "GetPDFGetCurrPageHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		int PDFGetCurrPage ();

		/// <summary>
		/// The object return is wrapped as the bound Document type, as the descriptor names
		/// com/lormevik/pdf/Document.
		/// </summary>
		[global::Android.Runtime.Register ("PDFGetDoc", "()Lcom/lormevik/pdf/Document;", "GetPDFGetDocHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		global::SelmeRia.Droid.Document PDFGetDoc ();

		/// <summary>
		/// PDFGotoPage and PDFScrolltoPage share the descriptor (I)V: one int each and no result.
		/// </summary>
		[global::Android.Runtime.Register ("PDFGotoPage", "(I)V", "GetPDFGotoPage_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFGotoPage (int p0);

		/// <summary>
		/// The descriptor names a Document and the nested Java interface
		/// ILayoutView$PDFLayoutListener, which is bound in C# as ILayoutViewPDFLayoutListener. The
		/// $ marks the nesting on the Java side, while the C# name joins the two parts.
		/// </summary>
		[global::Android.Runtime.Register ("PDFOpen", "(Lcom/lormevik/pdf/Document;Lcom/lormevik/view/ILayoutView$PDFLayoutListener;)V", "GetPDFOpen_Lcom_selmeria_Document_Lcom_lormevik_view_ILayoutView_PDFLayoutListener_Handler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFOpen (global::SelmeRia.Droid.Document p0, global::SelmeRia.Droid.View.ILayoutViewPDFLayoutListener p1);

		[global::Android.Runtime.Register ("PDFPerformAnnot", "()V", "GetPDFPerformAnnotHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFPerformAnnot ();

		[global::Android.Runtime.Register ("PDFRedo", "()V", "GetPDFRedoHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFRedo ();

		[global::Android.Runtime.Register ("PDFRemoveAnnot", "()V", "GetPDFRemoveAnnotHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFRemoveAnnot ();

		[global::Android.Runtime.Register ("PDFSave", "()Z", "GetPDFSaveHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		bool PDFSave ();

		[global::Android.Runtime.Register ("PDFScrolltoPage", "(I)V", "GetPDFScrolltoPage_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFScrolltoPage (int p0);

		/// <summary>
		/// (Ljava/lang/String;)Z takes one string and returns a bool.
		/// </summary>
		[global::Android.Runtime.Register ("PDFSetAttachment", "(Ljava/lang/String;)Z", "GetPDFSetAttachment_Ljava_lang_String_Handler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		bool PDFSetAttachment (string p0);

		/// <summary>
		/// From here on, the PDFSet members each take one int with descriptor (I)V, with two
		/// exceptions. PDFSetSelect takes nothing, and PDFSetSelMarkup also returns a bool.
		/// </summary>
		[global::Android.Runtime.Register ("PDFSetEditbox", "(I)V", "GetPDFSetEditbox_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFSetEditbox (int p0);

		[global::Android.Runtime.Register ("PDFSetEllipse", "(I)V", "GetPDFSetEllipse_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFSetEllipse (int p0);

		[global::Android.Runtime.Register ("PDFSetInk", "(I)V", "GetPDFSetInk_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFSetInk (int p0);

		[global::Android.Runtime.Register ("PDFSetLine", "(I)V", "GetPDFSetLine_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFSetLine (int p0);

		[global::Android.Runtime.Register ("PDFSetNote", "(I)V", "GetPDFSetNote_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFSetNote (int p0);

		[global::Android.Runtime.Register ("PDFSetPolygon", "(I)V", "GetPDFSetPolygon_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFSetPolygon (int p0);

		[global::Android.Runtime.Register ("PDFSetPolyline", "(I)V", "GetPDFSetPolyline_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFSetPolyline (int p0);

		[global::Android.Runtime.Register ("PDFSetRect", "(I)V", "GetPDFSetRect_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFSetRect (int p0);

		/// <summary>
		/// Unlike the other PDFSet methods that take an int, this descriptor, (I)Z, returns a bool.
		/// </summary>
		[global::Android.Runtime.Register ("PDFSetSelMarkup", "(I)Z", "GetPDFSetSelMarkup_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		bool PDFSetSelMarkup (int p0);

		[global::Android.Runtime.Register ("PDFSetSelect", "()V", "GetPDFSetSelectHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFSetSelect ();

		[global::Android.Runtime.Register ("PDFSetStamp", "(I)V", "GetPDFSetStamp_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFSetStamp (int p0);

		[global::Android.Runtime.Register ("PDFSetView", "(I)V", "GetPDFSetView_IHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFSetView (int p0);

		[global::Android.Runtime.Register ("PDFUndo", "()V", "GetPDFUndoHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFUndo ();

		[global::Android.Runtime.Register ("PDFUpdateCurrPage", "()V", "GetPDFUpdateCurrPageHandler:SelmeRia.Droid.View.ILayoutViewInvoker, SelmeRia")]
		void PDFUpdateCurrPage ();

	}
}
#pragma warning restore 1591
