/*
 * Binds the Java interface ILayoutView$IVPage, the page object passed to the listener's
 * OnPDFPageDisplayed and OnPDFPageRendered callbacks. It exposes a read-only page number and
 * methods that take floats and return an int, a float, or, for CreateInvertMatrix, a bound Matrix.
 * Each getter or method forwards to a handler on ILayoutViewVPageInvoker named in its Register
 * attribute.
 */
#pragma warning disable 1591

namespace SelmeRia.Droid.View
{

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.lormevik.view']/interface[@name='ILayoutView.IVPage']"
	[Android.Runtime.Register ("com/lormevik/view/ILayoutView$IVPage", "", "SelmeRia.Droid.View.ILayoutViewVPageInvoker")]
	public interface ILayoutViewVPage : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// The Register attribute sits on the getter, so the read-only PageNo property maps to the
		/// Java method GetPageNo with descriptor ()I.
		/// </summary>
		int PageNo {
			[global::Android.Runtime.Register ("GetPageNo", "()I", "GetGetPageNoHandler:SelmeRia.Droid.View.ILayoutViewVPageInvoker, SelmeRia")]
			get;
		}

		/// <summary>
		/// Two floats go in, and a com/lormevik/pdf/Matrix comes back wrapped as the bound Matrix
		/// type.
		/// </summary>
		[global::Android.Runtime.Register ("CreateInvertMatrix", "(FF)Lcom/lormevik/pdf/Matrix;", "GetCreateInvertMatrix_FFHandler:SelmeRia.Droid.View.ILayoutViewVPageInvoker, SelmeRia")]
		global::SelmeRia.Droid.Matrix CreateInvertMatrix (float p0, float p1);

		[global::Android.Runtime.Register ("GetVX", "(F)I", "GetGetVX_FHandler:SelmeRia.Droid.View.ILayoutViewVPageInvoker, SelmeRia")]
		int GetVX (float p0);

		[global::Android.Runtime.Register ("GetVY", "(F)I", "GetGetVY_FHandler:SelmeRia.Droid.View.ILayoutViewVPageInvoker, SelmeRia")]
		int GetVY (float p0);

		[global::Android.Runtime.Register ("ToDIBX", "(F)F", "GetToDIBX_FHandler:SelmeRia.Droid.View.ILayoutViewVPageInvoker, SelmeRia")]
		float ToDIBX (float p0);

		[global::Android.Runtime.Register ("ToDIBY", "(F)F", "GetToDIBY_FHandler:SelmeRia.Droid.View.ILayoutViewVPageInvoker, SelmeRia")]
		float ToDIBY (float p0);

		[global::Android.Runtime.Register ("ToPDFSize", "(F)F", "GetToPDFSize_FHandler:SelmeRia.Droid.View.ILayoutViewVPageInvoker, SelmeRia")]
		float ToPDFSize (float p0);

		/// <summary>
		/// ToPDFX and ToPDFY take two floats, (FF)F, whereas ToDIBX, ToDIBY and ToPDFSize take one,
		/// (F)F.
		/// </summary>
		[global::Android.Runtime.Register ("ToPDFX", "(FF)F", "GetToPDFX_FFHandler:SelmeRia.Droid.View.ILayoutViewVPageInvoker, SelmeRia")]
		float ToPDFX (float p0, float p1);

		[global::Android.Runtime.Register ("ToPDFY", "(FF)F", "GetToPDFY_FFHandler:SelmeRia.Droid.View.ILayoutViewVPageInvoker, SelmeRia")]
		float ToPDFY (float p0, float p1);

	}
}
#pragma warning restore 1591
