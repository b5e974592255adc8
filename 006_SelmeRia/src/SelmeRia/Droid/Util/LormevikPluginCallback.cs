/*
 * Binds the Java class LormevikPluginCallback and its nested listener interfaces to .NET, so
 * managed code can receive PDF reader and thumbnail callbacks and can call Java listeners. Each of
 * the two implementor classes creates a Java peer when it is constructed. When Java calls an
 * interface method on that peer, the matching EventHandler field is raised, with the sender
 * captured at construction as the event source. The invoker works the other way: it wraps an
 * existing Java object that implements PDFThumbListener, checks its type, keeps a global reference
 * to its class and makes JNI calls for OnPageClicked, while its static native callback routes Java
 * calls into managed implementations. The interfaces declare the Java methods by name and JNI
 * signature, and the trailing delegate types mirror the controller methods that return values.
 */
using System;


using Android.Runtime;
using Java.Interop;

namespace SelmeRia.Droid.Util
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback']"
	[global::Android.Runtime.Register ("com/lormevik/util/LormevikPluginCallback", DoNotGenerateAcw=true)]
	public partial class LormevikPluginCallback : global::Java.Lang.Object {
	


		/// <summary>
		/// Managed object behind a Java peer of the registered "mono/..." class. It implements
		/// IPDFReaderListener, so it can be handed to Java reader code, and it turns each of the
		/// ten listener callbacks into an EventHandler invocation. Subscribers assign the public
		/// handler fields, and a field left null makes the matching callback a no-op.
		/// </summary>
		[Register ("mono/com/lormevik/util/LormevikPluginCallback_PDFReaderListenerImplementor")]
		internal sealed class IPDFReaderListenerImplementor : global::Java.Lang.Object, IPDFReaderListener {

			/// <summary>
			/// Event source passed as the first argument to every handler. It is fixed at
			/// construction and may be null, in which case handlers receive a null sender.
			/// </summary>
			object sender;

			/// <summary>
			/// Raised by DidChangePage with the int from Java wrapped in DidChangePageEventArgs.
			/// These are plain delegate fields, not events, so any code holding the implementor can
			/// overwrite or clear them, not only add to them.
			/// </summary>
			public global::System.EventHandler<DidChangePageEventArgs> DidChangePageHandler;

			/// <summary>
			/// The parameterless callbacks (did close, did show, will close, will show) use a plain
			/// EventHandler and receive a new EventArgs instance on every call.
			/// </summary>
			public global::System.EventHandler DidCloseReaderHandler;

			/// <summary>
			/// Receives both the string and the bool passed to didSearchTerm, packed together into
			/// one DidSearchTermEventArgs.
			/// </summary>
			public global::System.EventHandler<DidSearchTermEventArgs> DidSearchTermHandler;

			public global::System.EventHandler DidShowReaderHandler;

			/// <summary>
			/// Receives the Page.Annotation from onAnnotTapped inside AnnotTappedEventArgs, exactly
			/// as it arrived.
			/// </summary>
			public global::System.EventHandler<AnnotTappedEventArgs> OnAnnotTappedHandler;

			public global::System.EventHandler<BlankTappedEventArgs> OnBlankTappedHandler;

			/// <summary>
			/// Double tap and long press share the (int, float, float) shape, and all three values
			/// are forwarded in order.
			/// </summary>
			public global::System.EventHandler<DoubleTappedEventArgs> OnDoubleTappedHandler;

			public global::System.EventHandler<LongPressedEventArgs> OnLongPressedHandler;

			public global::System.EventHandler WillCloseReaderHandler;

			public global::System.EventHandler WillShowReaderHandler;

			/// <summary>
			/// Creation takes two steps. StartCreateInstance obtains a Java instance of the
			/// registered class for the no-argument "()V" constructor, and the base constructor
			/// adopts that local reference; TransferLocalRef means this wrapper now owns it.
			/// </summary>
			public IPDFReaderListenerImplementor (object sender) :
				base (
					global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/lormevik/util/LormevikPluginCallback_PDFReaderListenerImplementor", "()V"),
					JniHandleOwnership.TransferLocalRef)
			{
				// Must run after base(...) has stored the handle, because it reads Handle. Both
				// calls use "()V", so the Java class needs a no-argument constructor.
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle,
				                                                            "()V");
				// Every handler field is still null here, so nothing can be raised before sender
				// is assigned.
				this.sender = sender;
			}

			/// <summary>
			/// Forwards the int unchanged; for example, didChangePage(3) raises
			/// DidChangePageHandler(sender, args carrying 3).
			/// </summary>
			public void DidChangePage (int p0)
			{
				// The field is copied into a local first, so a handler cleared by another thread
				// between the null check and the call cannot cause a NullReferenceException. The
				// delegate that is invoked is the one that was checked.
				EventHandler<DidChangePageEventArgs> handler = this.DidChangePageHandler;
				// With no subscriber the call returns at once, without allocating event args.
				if (handler != null)
					handler (this.sender, new LormevikPluginCallback.DidChangePageEventArgs (p0));
			}

			public void DidCloseReader ()
			{
				// Java's didCloseReader returns without effect when this field is null.
				EventHandler handler = this.DidCloseReaderHandler;
				if (handler != null)
					handler (this.sender, new EventArgs ());
			}

			/// <summary>
			/// The term and the bool travel in one args object, so a handler sees both values from
			/// a single callback.
			/// </summary>
			public void DidSearchTerm (string p0, bool p1)
			{
				EventHandler<DidSearchTermEventArgs> handler = this.DidSearchTermHandler;
				if (handler != null)
					handler (this.sender, new LormevikPluginCallback.DidSearchTermEventArgs (p0, p1));
			}

			public void DidShowReader ()
			{
				EventHandler handler = this.DidShowReaderHandler;
				if (handler != null)
					handler (this.sender, new EventArgs ());
			}

			/// <summary>
			/// There is no null check: whatever p0 holds, including null, is wrapped and delivered.
			/// </summary>
			public void OnAnnotTapped (Page.Annotation p0)
			{
				EventHandler<AnnotTappedEventArgs> handler = this.OnAnnotTappedHandler;
				if (handler != null)
					handler (this.sender, new LormevikPluginCallback.AnnotTappedEventArgs (p0));
			}

			/// <summary>
			/// Only the single int is forwarded; no coordinates accompany a blank tap here.
			/// </summary>
			public void OnBlankTapped (int p0)
			{
				EventHandler<BlankTappedEventArgs> handler = this.OnBlankTappedHandler;
				if (handler != null)
					handler (this.sender, new LormevikPluginCallback.BlankTappedEventArgs (p0));
			}

			/// <summary>
			/// Argument order is kept: OnDoubleTapped(2, 10.5f, 40f) raises the handler with args
			/// built from (2, 10.5, 40).
			/// </summary>
			public void OnDoubleTapped (int p0, float p1, float p2)
			{
				EventHandler<DoubleTappedEventArgs> handler = this.OnDoubleTappedHandler;
				if (handler != null)
					handler (this.sender, new LormevikPluginCallback.DoubleTappedEventArgs (p0, p1, p2));
			}

			/// <summary>
			/// Has the same shape as the double tap but is routed only to OnLongPressedHandler, so
			/// a long press never raises the double-tap handler.
			/// </summary>
			public void OnLongPressed (int p0, float p1, float p2)
			{
				EventHandler<LongPressedEventArgs> handler = this.OnLongPressedHandler;
				if (handler != null)
					handler (this.sender, new LormevikPluginCallback.LongPressedEventArgs (p0, p1, p2));
			}

			/// <summary>
			/// WillCloseReader and DidCloseReader have separate fields, so subscribing to one does
			/// not deliver the other.
			/// </summary>
			public void WillCloseReader ()
			{
				EventHandler handler = this.WillCloseReaderHandler;
				if (handler != null)
					handler (this.sender, new EventArgs ());
			}

			public void WillShowReader ()
			{
				EventHandler handler = this.WillShowReaderHandler;
				if (handler != null)
					handler (this.sender, new EventArgs ());
			}

			/// <summary>
			/// Returns true only when all ten handler fields are null; a single non-null field
			/// makes it false. It reads value without a null check, so passing null throws
			/// NullReferenceException.
			/// </summary>
			internal static bool __IsEmpty (IPDFReaderListenerImplementor value)
			{
				// Must name every handler field. A field added to the class but left out here
				// would let __IsEmpty report true while that handler is still set.
				return value.DidChangePageHandler == null && value.DidCloseReaderHandler == null && value.DidSearchTermHandler == null && value.DidShowReaderHandler == null && value.OnAnnotTappedHandler == null && value.OnBlankTappedHandler == null && value.OnDoubleTappedHandler == null && value.OnLongPressedHandler == null && value.WillCloseReaderHandler == null && value.WillShowReaderHandler == null;
			}
		}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFThumbListener']"
	[Register ("com/lormevik/util/LormevikPluginCallback$PDFThumbListener", DoNotGenerateAcw=true)]
	internal class IPDFThumbListenerInvoker : global::Java.Lang.Object, IPDFThumbListener {
		/// <summary>
		/// Invoker side: wraps an existing Java object implementing PDFThumbListener so managed
		/// code can call it. _members ties the Java interface name to this type, and because it is
		/// static the interface class lookup is shared by every instance.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/LormevikPluginCallback$PDFThumbListener", typeof (IPDFThumbListenerInvoker));

		/// <summary>
		/// JNI handle of the PDFThumbListener interface class itself, which Validate uses for the
		/// instance check. It differs from class_ref, the concrete class of one wrapped object.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Gives Java.Interop the shared peer member table. The attributes only hide the property
		/// from the debugger and from editor completion; they do not restrict callers.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Returns the per-instance class_ref, so threshold lookups resolve against the wrapped
		/// object's actual class rather than the interface. It is IntPtr.Zero after Dispose.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// ManagedPeerType comes from _members, which was built with
		/// typeof(IPDFThumbListenerInvoker).
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the runtime class of the wrapped object. It is set in the
		/// constructor, released in Dispose, and used by OnPageClicked for its method lookup.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed object for a JNI handle; transfer states whether the caller's
		/// reference ownership passes to the result.
		/// </summary>
		public static IPDFThumbListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IPDFThumbListener> (handle, transfer);
		}

		/// <summary>
		/// Runs as the argument to the base constructor, before the base class adopts the handle,
		/// so a wrongly typed object is rejected before any wrapper holds it. On success the handle
		/// is returned unchanged.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			// The check is against the interface class, so any Java object implementing
			// PDFThumbListener passes, not only the Lormevik implementation.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.lormevik.util.LormevikPluginCallback.PDFThumbListener"));
			return handle;
		}

		/// <summary>
		/// Releases the class global reference before base.Dispose handles the instance. Setting
		/// class_ref to zero afterwards makes a second Dispose skip the delete instead of freeing
		/// the same reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			// Reached whether disposing is true or false, so the class reference is released on
			// the finalizer path as well.
			base.Dispose (disposing);
		}

		/// <summary>
		/// The handle is validated before the base constructor stores it and applies transfer.
		/// </summary>
		public IPDFThumbListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference, valid only until the current native frame
			// returns. It is promoted to a global reference so later calls can use it, and the
			// local one is deleted at once so local references do not pile up.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Cached delegate around n_OnPageClicked_I. Keeping it in a static field stops it from
		/// being garbage collected while native code may still call it.
		/// </summary>
		static Delegate cb_onPageClicked_I;
		#pragma warning disable 0169
		/// <summary>
		/// Connector named in the Register attribute on IPDFThumbListener.OnPageClicked; it is
		/// found by that name rather than called directly from this code. The delegate is built on
		/// first request and reused afterwards.
		/// </summary>
		static Delegate GetOnPageClicked_IHandler ()
		{
			// JNINativeWrapper.CreateDelegate wraps the static method with the runtime's exception
			// handling for calls that arrive from Java.
			if (cb_onPageClicked_I == null)
				cb_onPageClicked_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_OnPageClicked_I);
			return cb_onPageClicked_I;
		}

		/// <summary>
		/// Native entry used when Java calls onPageClicked on a managed implementation.
		/// native__this is resolved to its managed object and the int is forwarded, so
		/// onPageClicked(7) ends in __this.OnPageClicked(7).
		/// </summary>
		static void n_OnPageClicked_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			// Uses DoNotTransfer because the JNI reference belongs to the Java caller's frame, and
			// the wrapper must not delete it.
			global::SelmeRia.Droid.Util.LormevikPluginCallback.IPDFThumbListener __this = global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.LormevikPluginCallback.IPDFThumbListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnPageClicked (p0);
		}
		#pragma warning restore 0169

		/// <summary>
		/// Per-instance method ID cache, zero until the first OnPageClicked. It is kept per
		/// instance because it is resolved from this object's own class_ref.
		/// </summary>
		IntPtr id_onPageClicked_I;
		/// <summary>
		/// Managed-to-Java direction: calls onPageClicked on the wrapped Java object, using
		/// signature "(I)V".
		/// </summary>
		public unsafe void OnPageClicked (int p0)
		{
			// The lookup happens once per instance; later calls reuse the cached ID.
			if (id_onPageClicked_I == IntPtr.Zero)
				id_onPageClicked_I = JNIEnv.GetMethodID (class_ref, "onPageClicked", "(I)V");
			// One JValue slot on the stack holds the single int argument. The stackalloc is why
			// the method is unsafe, and the buffer needs no freeing.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// Calls through this object's Handle. There is no return value, matching the V in
			// "(I)V".
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onPageClicked_I, __args);
		}

	}

		/// <summary>
		/// Event args for PDFThumbListener.onPageClicked; they hold the int as received.
		/// </summary>
		public class PDFThumbEventArgs : global::System.EventArgs {

			int p0;

			public PDFThumbEventArgs (int p0)
			{
				this.p0 = p0;
			}

			/// <summary>
			/// Has no setter, so one handler cannot change the value seen by later handlers in the
			/// same invocation.
			/// </summary>
			public int P0 {
				get { return p0; }
			}
		}

		/// <summary>
		/// Thumbnail counterpart of the reader implementor, with one Java callback and one handler
		/// field.
		/// </summary>
		[Register ("mono/com/lormevik/util/LormevikPluginCallback_PDFThumbListenerImplementor")]
		internal sealed class IPDFThumbListenerImplementor : global::Java.Lang.Object, IPDFThumbListener {

			object sender;

			/// <summary>
			/// The only handler, raised by OnPageClicked with PDFThumbEventArgs. It is a plain
			/// field, so assigning with = replaces earlier subscribers, while += combines them.
			/// </summary>
			public global::System.EventHandler<PDFThumbEventArgs> Handler;

			/// <summary>
			/// Same two-step creation as the reader implementor, using this class's registered Java
			/// name.
			/// </summary>
			public IPDFThumbListenerImplementor (object sender) :
				base (
					global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/lormevik/util/LormevikPluginCallback_PDFThumbListenerImplementor", "()V"),
					JniHandleOwnership.TransferLocalRef)
			{
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle,
				                                                            "()V");
				this.sender = sender;
			}

			/// <summary>
			/// Java calling onPageClicked(0) on this peer raises Handler(sender, args with P0 ==
			/// 0). Nothing happens if Handler is null.
			/// </summary>
			public void OnPageClicked (int p0)
			{
				EventHandler<PDFThumbEventArgs> handler = this.Handler;
				if (handler != null)
					handler (this.sender, new LormevikPluginCallback.PDFThumbEventArgs (p0));
			}

			/// <summary>
			/// Returns true exactly when Handler is null; throws if value itself is null.
			/// </summary>
			internal static bool __IsEmpty (IPDFThumbListenerImplementor value)
			{
				return value.Handler == null;
			}
		}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFReaderListener']"
	[Register ("com/lormevik/util/LormevikPluginCallback$PDFReaderListener", "", "SelmeRia.Droid.Util.LormevikPluginCallback/IPDFReaderListenerInvoker")]
	public interface IPDFReaderListener : Android.Runtime.IJavaObject, IJavaPeerable {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFReaderListener']/method[@name='didChangePage' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("didChangePage", "(I)V", "GetDidChangePage_IHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFReaderListenerInvoker, SelmeRia")]
		void DidChangePage (int p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFReaderListener']/method[@name='didCloseReader' and count(parameter)=0]"
		[Register ("didCloseReader", "()V", "GetDidCloseReaderHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFReaderListenerInvoker, SelmeRia")]
		void DidCloseReader ();
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFReaderListener']/method[@name='didSearchTerm' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='boolean']]"
		[Register ("didSearchTerm", "(Ljava/lang/String;Z)V", "GetDidSearchTerm_Ljava_lang_String_ZHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFReaderListenerInvoker, SelmeRia")]
		void DidSearchTerm (string p0, bool p1);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFReaderListener']/method[@name='didShowReader' and count(parameter)=0]"
		[Register ("didShowReader", "()V", "GetDidShowReaderHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFReaderListenerInvoker, SelmeRia")]
		void DidShowReader ();
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFReaderListener']/method[@name='onAnnotTapped' and count(parameter)=1 and parameter[1][@type='com.lormevik.pdf.Page.Annotation']]"
		[Register ("onAnnotTapped", "(Lcom/lormevik/pdf/Page$Annotation;)V", "GetOnAnnotTapped_Lcom_selmeria_Page_Annotation_Handler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFReaderListenerInvoker, SelmeRia")]
		void OnAnnotTapped (Page.Annotation p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFReaderListener']/method[@name='onBlankTapped' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onBlankTapped", "(I)V", "GetOnBlankTapped_IHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFReaderListenerInvoker, SelmeRia")]
		void OnBlankTapped (int p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFReaderListener']/method[@name='onDoubleTapped' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='float'] and parameter[3][@type='float']]"
		[Register ("onDoubleTapped", "(IFF)V", "GetOnDoubleTapped_IFFHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFReaderListenerInvoker, SelmeRia")]
		void OnDoubleTapped (int p0, float p1, float p2);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFReaderListener']/method[@name='onLongPressed' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='float'] and parameter[3][@type='float']]"
		[Register ("onLongPressed", "(IFF)V", "GetOnLongPressed_IFFHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFReaderListenerInvoker, SelmeRia")]
		void OnLongPressed (int p0, float p1, float p2);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFReaderListener']/method[@name='willCloseReader' and count(parameter)=0]"
		[Register ("willCloseReader", "()V", "GetWillCloseReaderHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFReaderListenerInvoker, SelmeRia")]
		void WillCloseReader ();
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFReaderListener']/method[@name='willShowReader' and count(parameter)=0]"
		[Register ("willShowReader", "()V", "GetWillShowReaderHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFReaderListenerInvoker, SelmeRia")]
		void WillShowReader ();
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFThumbListener']"
	[Register ("com/lormevik/util/LormevikPluginCallback$PDFThumbListener", "", "SelmeRia.Droid.Util.LormevikPluginCallback/IPDFThumbListenerInvoker")]
	public interface IPDFThumbListener : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFThumbListener']/method[@name='onPageClicked' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onPageClicked", "(I)V", "GetOnPageClicked_IHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFThumbListenerInvoker, SelmeRia")]
		void OnPageClicked (int p0);
	}
	
		// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']"
	[Register ("com/lormevik/util/LormevikPluginCallback$PDFControllerListener", "", "SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker")]
	public interface IPDFControllerListener : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='renderAnnotToFile' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='int'] and parameter[5][@type='int']]"
		[Register ("renderAnnotToFile", "(IILjava/lang/String;II)Ljava/lang/String;", "GetRenderAnnotToFile_IILjava_lang_String_IIHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		string RenderAnnotToFile (int p0, int p1, string p2, int p3, int p4);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='flatAnnotAtPage' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("flatAnnotAtPage", "(I)Z", "GetFlatAnnotAtPage_IHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		bool FlatAnnotAtPage (int p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='flatAnnots' and count(parameter)=0]"
		[Register ("flatAnnots", "()Z", "GetFlatAnnotsHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		bool FlatAnnots ();
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onAddAnnotAttachment' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onAddAnnotAttachment", "(Ljava/lang/String;)Z", "GetOnAddAnnotAttachment_Ljava_lang_String_Handler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		bool OnAddAnnotAttachment (string p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onAddMarkupAnnotation' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[Register ("onAddMarkupAnnotation", "(IIII)V", "GetOnAddMarkupAnnotation_IIIIHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		void OnAddMarkupAnnotation (int p0, int p1, int p2, int p3);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onAddTextAnnotation' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='float'] and parameter[3][@type='float'] and parameter[4][@type='java.lang.String'] and parameter[5][@type='java.lang.String']]"
		[Register ("onAddTextAnnotation", "(IFFLjava/lang/String;Ljava/lang/String;)V", "GetOnAddTextAnnotation_IFFLjava_lang_String_Ljava_lang_String_Handler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		void OnAddTextAnnotation (int p0, float p1, float p2, string p3, string p4);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onEncryptDocAs' and count(parameter)=6 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='int'] and parameter[5][@type='int'] and parameter[6][@type='byte[]']]"
		[Register ("onEncryptDocAs", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;II[B)Z", "GetOnEncryptDocAs_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IIarrayBHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		bool OnEncryptDocAs (string p0, string p1, string p2, int p3, int p4, byte[] p5);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onGetCharIndex' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='float'] and parameter[3][@type='float']]"
		[Register ("onGetCharIndex", "(IFF)I", "GetOnGetCharIndex_IFFHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		int OnGetCharIndex (int p0, float p1, float p2);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onGetJsonFormFields' and count(parameter)=0]"
		[Register ("onGetJsonFormFields", "()Ljava/lang/String;", "GetOnGetJsonFormFieldsHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		string OnGetJsonFormFields ();
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onGetJsonFormFieldsAtPage' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onGetJsonFormFieldsAtPage", "(I)Ljava/lang/String;", "GetOnGetJsonFormFieldsAtPage_IHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		string OnGetJsonFormFieldsAtPage (int p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onGetMarkupAnnotationDetails' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onGetMarkupAnnotationDetails", "(I)Ljava/lang/String;", "GetOnGetMarkupAnnotationDetails_IHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		string OnGetMarkupAnnotationDetails (int p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onGetPDFCoordinates' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='int']]"
		[Register ("onGetPDFCoordinates", "(II)Ljava/lang/String;", "GetOnGetPDFCoordinates_IIHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		string OnGetPDFCoordinates (int p0, int p1);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onGetPDFRect' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='int'] and parameter[4][@type='int']]"
		[Register ("onGetPDFRect", "(IIII)Ljava/lang/String;", "GetOnGetPDFRect_IIIIHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		string OnGetPDFRect (int p0, int p1, int p2, int p3);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onGetPageCount' and count(parameter)=0]"
		[Register ("onGetPageCount", "()I", "GetOnGetPageCountHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		int OnGetPageCount ();
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onGetPageText' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onGetPageText", "(I)Ljava/lang/String;", "GetOnGetPageText_IHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		string OnGetPageText (int p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onGetScreenCoordinates' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='float'] and parameter[3][@type='float']]"
		[Register ("onGetScreenCoordinates", "(IFF)Ljava/lang/String;", "GetOnGetScreenCoordinates_IFFHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		string OnGetScreenCoordinates (int p0, float p1, float p2);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onGetScreenRect' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='float'] and parameter[3][@type='float'] and parameter[4][@type='float'] and parameter[5][@type='float']]"
		[Register ("onGetScreenRect", "(IFFFF)Ljava/lang/String;", "GetOnGetScreenRect_IFFFFHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		string OnGetScreenRect (int p0, float p1, float p2, float p3, float p4);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onGetTextAnnotationDetails' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onGetTextAnnotationDetails", "(I)Ljava/lang/String;", "GetOnGetTextAnnotationDetails_IHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		string OnGetTextAnnotationDetails (int p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onSetFormFieldsWithJSON' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("onSetFormFieldsWithJSON", "(Ljava/lang/String;)Ljava/lang/String;", "GetOnSetFormFieldsWithJSON_Ljava_lang_String_Handler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		string OnSetFormFieldsWithJSON (string p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onSetIconsBGColor' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onSetIconsBGColor", "(I)V", "GetOnSetIconsBGColor_IHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		void OnSetIconsBGColor (int p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onSetImmersive' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("onSetImmersive", "(Z)V", "GetOnSetImmersive_ZHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		void OnSetImmersive (bool p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='onSetToolbarBGColor' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("onSetToolbarBGColor", "(I)V", "GetOnSetToolbarBGColor_IHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		void OnSetToolbarBGColor (int p0);
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFControllerListener']/method[@name='saveDocumentToPath' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("saveDocumentToPath", "(Ljava/lang/String;Ljava/lang/String;)Z", "GetSaveDocumentToPath_Ljava_lang_String_Ljava_lang_String_Handler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFControllerListenerInvoker, SelmeRia")]
		bool SaveDocumentToPath (string p0, string p1);
	}
	
	// Metadata.xml XPath class reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback$PDFActivityListener']"
	[Register ("com/lormevik/util/LormevikPluginCallback$PDFActivityListener", "", "SelmeRia.Droid.Util.LormevikPluginCallback/IPDFActivityListenerInvoker")]
	public interface IPDFActivityListener : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {
		// Metadata.xml XPath method reference: path="/api/package[@name='com.lormevik.util']/class[@name='LormevikPluginCallback.PDFActivityListener']/method[@name='closeReader' and count(parameter)=0]"
		[Register ("closeReader", "()V", "GetCloseReaderHandler:SelmeRia.Droid.Util.LormevikPluginCallback/IPDFActivityListenerInvoker, SelmeRia")]
		void CloseReader ();
	}
	/// <summary>
	/// These delegate types have the same parameters and return type as IPDFControllerListener
	/// methods. There is one for each of the 13 methods returning string or int, and none for those
	/// returning bool or void. If several targets are combined into one of these delegates,
	/// invoking it returns only the last target's result.
	/// </summary>
	public delegate string PDFControllerOnGetJsonFormFieldsHandler ();
	/// <summary>
	/// Matches OnGetCharIndex: an int and two floats in, an int out.
	/// </summary>
	public delegate int PDFControllerOnGetCharIndexHandler (int p0, float p1, float p2);
	public delegate string PDFControllerOnGetJsonFormFieldsAtPageHandler (int p0);
	public delegate string PDFControllerOnGetMarkupAnnotationDetailsHandler (int p0);
	public delegate string PDFControllerOnGetPDFCoordinatesHandler (int p0, int p1);
	/// <summary>
	/// Matches OnGetPDFRect, with four ints in the interface's order, unlike the float-based
	/// OnGetScreenRect below.
	/// </summary>
	public delegate string PDFControllerOnGetPDFRectHandler (int p0, int p1, int p2, int p3);
	/// <summary>
	/// The only parameterless delegate returning int; it matches OnGetPageCount.
	/// </summary>
	public delegate int PDFControllerOnGetPageCountHandler ();
	public delegate string PDFControllerOnGetPageTextHandler (int p0);
	public delegate string PDFControllerOnGetScreenCoordinatesHandler (int p0, float p1, float p2);
	/// <summary>
	/// Matches OnGetScreenRect: one int followed by four floats, in the same order as its JNI
	/// signature "(IFFFF)".
	/// </summary>
	public delegate string PDFControllerOnGetScreenRectHandler (int p0, float p1, float p2, float p3, float p4);
	public delegate string PDFControllerOnGetTextAnnotationDetailsHandler (int p0);
	/// <summary>
	/// Matches OnSetFormFieldsWithJSON, which takes a string and also returns a string.
	/// </summary>
	public delegate string PDFControllerOnSetFormFieldsWithJSONHandler (string p0);
	/// <summary>
	/// Matches RenderAnnotToFile, whose string parameter sits third, between two pairs of ints, as
	/// in its JNI signature "(IILjava/lang/String;II)Ljava/lang/String;".
	/// </summary>
	public delegate string PDFControllerRenderAnnotToFileHandler (int p0, int p1, string p2, int p3, int p4);
	}
}
