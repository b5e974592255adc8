/*
 * Binds the Java callback interface ILayoutView$PDFLayoutListener, which a caller hands to
 * ILayoutView.PDFOpen. Through it the view reports taps, presses, moves, zooms, scrolls, page
 * events, search results, selections, and requests to open links, media and attachments. Each
 * member's Register attribute pairs the Java name and descriptor with a handler on
 * ILayoutViewPDFLayoutListenerInvoker. Page events pass an ILayoutViewVPage, the interface
 * declared alongside for one page.
 */
#pragma warning disable 1591

namespace SelmeRia.Droid.View
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.lormevik.view']/interface[@name='ILayoutView.PDFLayoutListener']"
	[Android.Runtime.Register ("com/lormevik/view/ILayoutView$PDFLayoutListener", "", "SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker")]
	public interface ILayoutViewPDFLayoutListener : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// These callbacks are declared on a Java interface, so the Java side calls into them.
		/// Implementers must also satisfy IJavaObject and IJavaPeerable.
		/// "(ILcom/lormevik/pdf/Page$Annotation;)V" passes an int, then the nested Java class
		/// Page$Annotation, bound as Page.Annotation.
		/// </summary>
		[global::Android.Runtime.Register ("OnPDFAnnotTapped", "(ILcom/lormevik/pdf/Page$Annotation;)V", "GetOnPDFAnnotTapped_ILcom_selmeria_Page_Annotation_Handler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFAnnotTapped (int p0, global::SelmeRia.Droid.Page.Annotation p1);

		[global::Android.Runtime.Register ("OnPDFBlankTapped", "()V", "GetOnPDFBlankTappedHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFBlankTapped ();

		/// <summary>
		/// This is the only callback in the interface that returns a value: (FF)Z takes two floats
		/// and gives a bool back to the Java caller.
		/// </summary>
		[global::Android.Runtime.Register ("OnPDFDoubleTapped", "(FF)Z", "GetOnPDFDoubleTapped_FFHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		bool OnPDFDoubleTapped (float p0, float p1);

		/// <summary>
		/// (FF)V passes two floats, p0 then p1, with no result; OnPDFSingleTapped has the same
		/// shape.
		/// </summary>
		[global::Android.Runtime.Register ("OnPDFLongPressed", "(FF)V", "GetOnPDFLongPressed_FFHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFLongPressed (float p0, float p1);

		[global::Android.Runtime.Register ("OnPDFMoveStart", "()V", "GetOnPDFMoveStartHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFMoveStart ();

		[global::Android.Runtime.Register ("OnPDFMoveStop", "()V", "GetOnPDFMoveStopHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFMoveStop ();

		/// <summary>
		/// (II)V passes two ints, p0 then p1, and expects no result.
		/// </summary>
		[global::Android.Runtime.Register ("OnPDFMoveTried", "(II)V", "GetOnPDFMoveTried_IIHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFMoveTried (int p0, int p1);

		/// <summary>
		/// OnPDFOpen3D, OnPDFOpenAttachment, OnPDFOpenJS, OnPDFOpenMovie, OnPDFOpenURI and
		/// OnPDFSelectEnd share the descriptor (Ljava/lang/String;)V. Each takes one Java string,
		/// received as a C# string, and returns nothing.
		/// </summary>
		[global::Android.Runtime.Register ("OnPDFOpen3D", "(Ljava/lang/String;)V", "GetOnPDFOpen3D_Ljava_lang_String_Handler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFOpen3D (string p0);

		[global::Android.Runtime.Register ("OnPDFOpenAttachment", "(Ljava/lang/String;)V", "GetOnPDFOpenAttachment_Ljava_lang_String_Handler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFOpenAttachment (string p0);

		[global::Android.Runtime.Register ("OnPDFOpenJS", "(Ljava/lang/String;)V", "GetOnPDFOpenJS_Ljava_lang_String_Handler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFOpenJS (string p0);

		[global::Android.Runtime.Register ("OnPDFOpenMovie", "(Ljava/lang/String;)V", "GetOnPDFOpenMovie_Ljava_lang_String_Handler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFOpenMovie (string p0);

		[global::Android.Runtime.Register ("OnPDFOpenSound", "([ILjava/lang/String;)V", "GetOnPDFOpenSound_arrayILjava_lang_String_Handler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFOpenSound (int[] p0, string p1);

		[global::Android.Runtime.Register ("OnPDFOpenURI", "(Ljava/lang/String;)V", "GetOnPDFOpenURI_Ljava_lang_String_Handler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFOpenURI (string p0);

		[global::Android.Runtime.Register ("OnPDFPageChanged", "(I)V", "GetOnPDFPageChanged_IHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFPageChanged (int p0);

		[global::Android.Runtime.Register ("OnPDFPageDisplayed", "(Landroid/graphics/Canvas;Lcom/lormevik/view/ILayoutView$IVPage;)V", "GetOnPDFPageDisplayed_Landroid_graphics_Canvas_Lcom_lormevik_view_ILayoutView_IVPage_Handler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFPageDisplayed (global::Android.Graphics.Canvas p0, global::SelmeRia.Droid.View.ILayoutViewVPage p1);

		/// <summary>
		/// OnPDFPageChanged and OnPDFPageModified both take a single int, with descriptor (I)V.
		/// </summary>
		[global::Android.Runtime.Register ("OnPDFPageModified", "(I)V", "GetOnPDFPageModified_IHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFPageModified (int p0);

		/// <summary>
		/// Only the page is passed here, with no Canvas, "(Lcom/lormevik/view/ILayoutView$IVPage;)V".
		/// </summary>
		[global::Android.Runtime.Register ("OnPDFPageRendered", "(Lcom/lormevik/view/ILayoutView$IVPage;)V", "GetOnPDFPageRendered_Lcom_lormevik_view_ILayoutView_IVPage_Handler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFPageRendered (global::SelmeRia.Droid.View.ILayoutViewVPage p0);

		[global::Android.Runtime.Register ("OnPDFScroll", "()V", "GetOnPDFScrollHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFScroll ();

		/// <summary>
		/// (Z)V passes a single Java boolean as bool and expects nothing back.
		/// </summary>
		[global::Android.Runtime.Register ("OnPDFSearchFinished", "(Z)V", "GetOnPDFSearchFinished_ZHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFSearchFinished (bool p0);

		[global::Android.Runtime.Register ("OnPDFSelectEnd", "(Ljava/lang/String;)V", "GetOnPDFSelectEnd_Ljava_lang_String_Handler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFSelectEnd (string p0);

		[global::Android.Runtime.Register ("OnPDFSingleTapped", "(FF)V", "GetOnPDFSingleTapped_FFHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFSingleTapped (float p0, float p1);

		/// <summary>
		/// OnPDFZoomChanged, OnPDFZoomEnd and OnPDFZoomStart take no arguments and return nothing,
		/// descriptor ()V. OnPDFScroll, OnPDFMoveStart, OnPDFMoveStop and OnTouchRelease have the
		/// same shape.
		/// </summary>
		[global::Android.Runtime.Register ("OnPDFZoomChanged", "()V", "GetOnPDFZoomChangedHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFZoomChanged ();

		[global::Android.Runtime.Register ("OnPDFZoomEnd", "()V", "GetOnPDFZoomEndHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFZoomEnd ();

		[global::Android.Runtime.Register ("OnPDFZoomStart", "()V", "GetOnPDFZoomStartHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnPDFZoomStart ();

		[global::Android.Runtime.Register ("OnTouchRelease", "()V", "GetOnTouchReleaseHandler:SelmeRia.Droid.View.ILayoutViewPDFLayoutListenerInvoker, SelmeRia")]
		void OnTouchRelease ();

	}
}
#pragma warning restore 1591
