/*
 * Makes a Java bookmark utility usable from C# by forwarding each call over JNI. Static methods
 * take PDF paths, page numbers and labels, turn strings into Java local references, call the Java
 * method by name and signature, and convert results back into managed strings, lists, booleans or
 * wrapper objects. Nested types wrap the Java bookmark record, its status enum, its list adapter
 * and its click-listener interface, and each one holds a static member table keyed by its Java
 * class name. Callbacks run the other way: Java calls a static n_ method, which finds the managed
 * peer and invokes its managed member.
 */
using System;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Java.Interop;
using System.Collections.Generic;

namespace SelmeRia.Droid.Util
{
    /// <summary>
    /// Managed peer for the Java bookmark class; every member below resolves against that Java
    /// class through _members, so the actual behaviour of each call lives on the Java side.
    /// </summary>
    [global::Android.Runtime.Register ("com/lormevik/util/BookmarkHandler", DoNotGenerateAcw=true)]
    public class BookmarkHandler : global::Java.Lang.Object {
        
        /// <summary>
        /// Member table binding the Java class name to this managed type; the id strings used
        /// below, such as "getDbPath.()Ljava/lang/String;", join a Java member name to its JNI
        /// signature, and a mismatch only shows up at runtime when the lookup is made.
        /// </summary>
        static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/BookmarkHandler", typeof (BookmarkHandler));

        /// <summary>
        /// JNI handle of the Java class taken from the member table; the new modifier hides the
        /// base class member of the same name.
        /// </summary>
        internal static new nint class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }
        
        /// <summary>
        /// Returning this type's table makes the inherited Java.Lang.Object machinery resolve
        /// members against this Java class instead of java.lang.Object.
        /// </summary>
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Together with ThresholdType, reports the Java class handle and managed type this peer
        /// binds, for use by the base Java.Lang.Object.
        /// </summary>
        protected override nint ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Used to wrap a Java object that already exists instead of creating one; transfer states
        /// whether this wrapper takes over the given reference.
        /// </summary>
        protected BookmarkHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        [global::Android.Runtime.Register (".ctor", "()V", "")]
        public unsafe BookmarkHandler () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // The base call starts with no handle; if one is already attached by the time the body
            // runs, a second Java object must not be created, so the constructor stops here.
            if (Handle != IntPtr.Zero)
                return;
            
            try {
                // Passing GetType() rather than the declared type lets a managed subclass create
                // an instance of its own registered Java class; the call yields a local reference
                // to an allocated but not yet constructed object.
                var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
                // TransferLocalRef gives the wrapper ownership of that local reference, so it must
                // not be deleted here.
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                // Runs the Java no-argument constructor on the allocated object; skipping this
                // step would leave the Java object uninitialised.
                _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
            } finally {
            }
        }
        
        /// <summary>
        /// Static string held by the Java class; both accessors go straight to Java, so no value is
        /// kept in managed code between calls.
        /// </summary>
        public static unsafe string DbPath {
            [global::Android.Runtime.Register ("getDbPath", "()Ljava/lang/String;", "")]
            get {
                const string __id = "getDbPath.()Ljava/lang/String;";
                
                try {
                    var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
                    // Copies the returned Java string into a managed string and, through
                    // TransferLocalRef, releases the local reference the call produced.
                    return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }
            [global::Android.Runtime.Register ("setDbPath", "(Ljava/lang/String;)V", "")]
            set {
                const string __id = "setDbPath.(Ljava/lang/String;)V";
                // The Java string created here is a local reference owned by this method; the
                // finally block deletes it whether or not the Java call throws, so repeated
                // assignments do not pile up local references.
                IntPtr native_value = JNIEnv.NewString (value);
                try {
                    var __args = stackalloc JniArgumentValue [1];
                    __args [0] = new JniArgumentValue (native_value);
                    _members.StaticMethods.InvokeVoidMethod (__id, __args);
                } finally {
                    global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }
        
        /// <summary>
        /// Adds a Bookmark object to the given PDF's bookmarks and returns the Java status value
        /// the call produced, wrapped as BookmarkStatus.
        /// </summary>
        [global::Android.Runtime.Register ("addToBookmarks", "(Ljava/lang/String;Lcom/lormevik/util/BookmarkHandler$Bookmark;)Lcom/lormevik/util/BookmarkHandler$BookmarkStatus;", "")]
        public static unsafe global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus AddToBookmarks (string pdfPath, global::SelmeRia.Droid.Util.BookmarkHandler.Bookmark bookmark)
        {
            const string __id = "addToBookmarks.(Ljava/lang/String;Lcom/lormevik/util/BookmarkHandler$Bookmark;)Lcom/lormevik/util/BookmarkHandler$BookmarkStatus;";
            IntPtr native_pdfPath = JNIEnv.NewString (pdfPath);
            try {
                var __args = stackalloc JniArgumentValue [2];
                __args [0] = new JniArgumentValue (native_pdfPath);
                // A null bookmark is sent to Java as a null reference rather than rejected here,
                // so its handling is up to the Java method.
                __args [1] = new JniArgumentValue (bookmark == null ? IntPtr.Zero : ((global::Java.Lang.Object) bookmark).Handle);
                var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                return global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_pdfPath);
                // Keeps the managed wrapper reachable until the Java call returns; without it the
                // wrapper could be collected mid-call and its handle released while Java still
                // uses it.
                GC.KeepAlive (bookmark);
            }
        }
        
        /// <summary>
        /// Overload taking a page number and label instead of a Bookmark object; the result is the
        /// same kind of status value as the other overload.
        /// </summary>
        [global::Android.Runtime.Register ("addToBookmarks", "(Ljava/lang/String;ILjava/lang/String;)Lcom/lormevik/util/BookmarkHandler$BookmarkStatus;", "")]
        public static unsafe global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus AddToBookmarks (string pdfPath, int page, string label)
        {
            const string __id = "addToBookmarks.(Ljava/lang/String;ILjava/lang/String;)Lcom/lormevik/util/BookmarkHandler$BookmarkStatus;";
            IntPtr native_pdfPath = JNIEnv.NewString (pdfPath);
            // A second local reference; the finally block deletes both strings in every outcome,
            // including when the Java method throws.
            IntPtr native_label = JNIEnv.NewString (label);
            try {
                var __args = stackalloc JniArgumentValue [3];
                __args [0] = new JniArgumentValue (native_pdfPath);
                // The int crosses JNI as a Java int with no conversion, so any value, negatives
                // included, reaches Java unchanged.
                __args [1] = new JniArgumentValue (page);
                __args [2] = new JniArgumentValue (native_label);
                var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                return global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_pdfPath);
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_label);
            }
        }
        
        /// <summary>
        /// Returns the bookmarks Java holds for one PDF path.
        /// </summary>
        [global::Android.Runtime.Register ("getBookmarks", "(Ljava/lang/String;)Ljava/util/List;", "")]
        public static unsafe global::System.Collections.Generic.IList<global::SelmeRia.Droid.Util.BookmarkHandler.Bookmark> GetBookmarks (string pdfPath)
        {
            const string __id = "getBookmarks.(Ljava/lang/String;)Ljava/util/List;";
            IntPtr native_pdfPath = JNIEnv.NewString (pdfPath);
            try {
                var __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_pdfPath);
                var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                // Wraps the returned java.util.List as an IList of Bookmark and takes ownership of
                // its local reference.
                return global::Android.Runtime.JavaList<global::SelmeRia.Droid.Util.BookmarkHandler.Bookmark>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_pdfPath);
            }
        }
        
        /// <summary>
        /// Takes the same PDF path as GetBookmarks but returns one string from Java; the local
        /// reference to that string is released after conversion.
        /// </summary>
        [global::Android.Runtime.Register ("getBookmarksAsJson", "(Ljava/lang/String;)Ljava/lang/String;", "")]
        public static unsafe string GetBookmarksAsJson (string pdfPath)
        {
            const string __id = "getBookmarksAsJson.(Ljava/lang/String;)Ljava/lang/String;";
            IntPtr native_pdfPath = JNIEnv.NewString (pdfPath);
            try {
                var __args = stackalloc JniArgumentValue [1];
                __args [0] = new JniArgumentValue (native_pdfPath);
                var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
                return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_pdfPath);
            }
        }
        
        /// <summary>
        /// Removes a bookmark given as an object; the argument order is bookmark first and path
        /// second, the reverse of AddToBookmarks.
        /// </summary>
        [global::Android.Runtime.Register ("removeBookmark", "(Lcom/lormevik/util/BookmarkHandler$Bookmark;Ljava/lang/String;)Z", "")]
        public static unsafe bool RemoveBookmark (global::SelmeRia.Droid.Util.BookmarkHandler.Bookmark bookmark, string pdfPath)
        {
            const string __id = "removeBookmark.(Lcom/lormevik/util/BookmarkHandler$Bookmark;Ljava/lang/String;)Z";
            IntPtr native_pdfPath = JNIEnv.NewString (pdfPath);
            try {
                var __args = stackalloc JniArgumentValue [2];
                __args [0] = new JniArgumentValue (bookmark == null ? IntPtr.Zero : ((global::Java.Lang.Object) bookmark).Handle);
                __args [1] = new JniArgumentValue (native_pdfPath);
                // A Java boolean comes back as a plain value, so there is no reference to release
                // for the result.
                var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);
                return __rm;
            } finally {
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_pdfPath);
                GC.KeepAlive (bookmark);
            }
        }
        
        /// <summary>
        /// Removes by page number instead of by object; the returned flag is whatever the Java
        /// method reports.
        /// </summary>
        [global::Android.Runtime.Register ("removeBookmark", "(ILjava/lang/String;)Z", "")]
        public static unsafe bool RemoveBookmark (int page, string pdfPath)
        {
            const string __id = "removeBookmark.(ILjava/lang/String;)Z";
            IntPtr native_pdfPath = JNIEnv.NewString (pdfPath);
            try {
                var __args = stackalloc JniArgumentValue [2];
                __args [0] = new JniArgumentValue (page);
                __args [1] = new JniArgumentValue (native_pdfPath);
                var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);
                return __rm;
            } finally {
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_pdfPath);
            }
        }
        
        /// <summary>
        /// Passes an Android context, a PDF path and a listener to Java; Java may call the
        /// listener's OnBookmarkClickedListener, which reaches a managed implementation through
        /// n_OnBookmarkClickedListener_I below.
        /// </summary>
        [global::Android.Runtime.Register ("showBookmarks", "(Landroid/content/Context;Ljava/lang/String;Lcom/lormevik/util/BookmarkHandler$BookmarkListener;)V", "")]
        public static unsafe void ShowBookmarks (global::Android.Content.Context mContext, string pdfPath, global::SelmeRia.Droid.Util.BookmarkHandler.IBookmarkListener bookmarkListener)
        {
            const string __id = "showBookmarks.(Landroid/content/Context;Ljava/lang/String;Lcom/lormevik/util/BookmarkHandler$BookmarkListener;)V";
            IntPtr native_pdfPath = JNIEnv.NewString (pdfPath);
            try {
                var __args = stackalloc JniArgumentValue [3];
                __args [0] = new JniArgumentValue (mContext == null ? IntPtr.Zero : ((global::Java.Lang.Object) mContext).Handle);
                __args [1] = new JniArgumentValue (native_pdfPath);
                // A null listener is sent as a Java null reference.
                __args [2] = new JniArgumentValue (bookmarkListener == null ? IntPtr.Zero : ((global::Java.Lang.Object) bookmarkListener).Handle);
                _members.StaticMethods.InvokeVoidMethod (__id, __args);
            } finally {
                global::Android.Runtime.JNIEnv.DeleteLocalRef (native_pdfPath);
                // The context and listener wrappers stay alive until Java returns; the path string
                // is the only reference this method created, so it is the only one deleted.
                GC.KeepAlive (mContext);
                GC.KeepAlive (bookmarkListener);
            }
        }



        /// <summary>
        /// Managed peer for the Java adapter nested in the bookmark class. Each overridable member
        /// comes in two halves: a public override that calls the Java implementation, and a static
        /// n_ method reached through a cached delegate when Java calls into a managed override.
        /// </summary>
        [global::Android.Runtime.Register ("com/lormevik/util/BookmarkHandler$BookmarkAdapter", DoNotGenerateAcw=true)]
        public class BookmarkAdapter : global::Android.Widget.BaseAdapter {
        	
        	internal new static nint class_ref {
        		get {
        			return _members.JniPeerType.PeerReference.Handle;
        		}
        	}
        	
        	static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/BookmarkHandler$BookmarkAdapter", typeof (BookmarkAdapter));

        	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
        		get { return _members; }
        	}

        	protected override nint ThresholdClass {
        		get { return _members.JniPeerType.PeerReference.Handle; }
        	}

        	protected override global::System.Type ThresholdType {
        		get { return _members.ManagedPeerType; }
        	}

        	protected BookmarkAdapter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        	/// <summary>
        	/// Delegate cache for getCount, built on first request and reused; holding it in a
        	/// static field keeps the delegate reachable for as long as Java may call it.
        	/// </summary>
        	static Delegate cb_getCount;
        #pragma warning disable 0169
        	/// <summary>
        	/// The runtime finds this method by the name given in the Register attribute on Count
        	/// and uses the returned delegate as the native implementation of getCount.
        	/// </summary>
        	static Delegate GetGetCountHandler ()
        	{
        		if (cb_getCount == null)
        			cb_getCount = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetCount);
        		return cb_getCount;
        	}
        	
        	/// <summary>
        	/// Entry point from Java: looks up the managed peer of the Java this without taking
        	/// ownership, because Java still owns that reference, then returns the managed Count so
        	/// an override can supply the value.
        	/// </summary>
        	static int n_GetCount (IntPtr jnienv, IntPtr native__this)
        	{
        		global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkAdapter __this = global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkAdapter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        		return __this.Count;
        	}
        #pragma warning restore 0169
        	
        	/// <summary>
        	/// Reads the item count from the Java adapter; the Java int is returned as is.
        	/// </summary>
        	public override unsafe int Count {
        		[global::Android.Runtime.Register ("getCount", "()I", "GetGetCountHandler")]
        		get {
        			const string __id = "getCount.()I";
        			
        			try {
        				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
        				return __rm;
        			} finally {
        			}
        		}
        	}

        	/// <summary>
        	/// Same lazy delegate cache as for getCount, here for getItem.
        	/// </summary>
        	static Delegate cb_getItem_I;
        #pragma warning disable 0169
        	static Delegate GetGetItem_IHandler ()
        	{
        		if (cb_getItem_I == null)
        			cb_getItem_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetItem_I);
        		return cb_getItem_I;
        	}
        	
        	/// <summary>
        	/// Converts the managed item into a new local JNI reference for Java to receive as the
        	/// return value.
        	/// </summary>
        	static IntPtr n_GetItem_I (IntPtr jnienv, IntPtr native__this, int i)
        	{
        		global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkAdapter __this = global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkAdapter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        		return JNIEnv.ToLocalJniHandle (__this.GetItem (i));
        	}
        #pragma warning restore 0169
        	
        	/// <summary>
        	/// Fetches item i from the Java adapter as an untyped Java object; callers must cast it
        	/// to a concrete wrapper type themselves.
        	/// </summary>
        	[global::Android.Runtime.Register ("getItem", "(I)Ljava/lang/Object;", "GetGetItem_IHandler")]
        	public override unsafe global::Java.Lang.Object GetItem (int i)
        	{
        		const string __id = "getItem.(I)Ljava/lang/Object;";
        		
        		try {
        			var __args = stackalloc JniArgumentValue [1];
        			__args [0] = new JniArgumentValue (i);
        			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
        			// TransferLocalRef lets the returned wrapper take over the local reference
        			// produced by the call.
        			return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        		} finally {
        		}
        	}

        	static Delegate cb_getItemId_I;
        #pragma warning disable 0169
        	static Delegate GetGetItemId_IHandler ()
        	{
        		if (cb_getItemId_I == null)
        			cb_getItemId_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, long>) n_GetItemId_I);
        		return cb_getItemId_I;
        	}
        	
        	/// <summary>
        	/// Entry point from Java for getItemId; the managed long is returned to Java unchanged.
        	/// </summary>
        	static long n_GetItemId_I (IntPtr jnienv, IntPtr native__this, int i)
        	{
        		global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkAdapter __this = global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkAdapter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        		return __this.GetItemId (i);
        	}
        #pragma warning restore 0169
        	
        	/// <summary>
        	/// Reads the 64-bit id Java assigns to item i.
        	/// </summary>
        	[global::Android.Runtime.Register ("getItemId", "(I)J", "GetGetItemId_IHandler")]
        	public override unsafe long GetItemId (int i)
        	{
        		const string __id = "getItemId.(I)J";
        		
        		try {
        			var __args = stackalloc JniArgumentValue [1];
        			__args [0] = new JniArgumentValue (i);
        			var __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, __args);
        			return __rm;
        		} finally {
        		}
        	}

        	static Delegate cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_;
        #pragma warning disable 0169
        	static Delegate GetGetView_ILandroid_view_View_Landroid_view_ViewGroup_Handler ()
        	{
        		if (cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_ == null)
        			cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr, IntPtr, IntPtr>) n_GetView_ILandroid_view_View_Landroid_view_ViewGroup_);
        		return cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_;
        	}
        	
        	/// <summary>
        	/// Wraps each Java argument without taking ownership; Android passes a null convertView
        	/// when there is no view to recycle, and that arrives here as null.
        	/// </summary>
        	static IntPtr n_GetView_ILandroid_view_View_Landroid_view_ViewGroup_ (IntPtr jnienv, IntPtr native__this, int position, IntPtr native_convertView, IntPtr native_viewGroup)
        	{
        		global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkAdapter __this = global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkAdapter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        		global::Android.Views.View convertView = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_convertView, JniHandleOwnership.DoNotTransfer);
        		global::Android.Views.ViewGroup viewGroup = global::Java.Lang.Object.GetObject<global::Android.Views.ViewGroup> (native_viewGroup, JniHandleOwnership.DoNotTransfer);
        		// The managed view is handed back to Java as a new local reference.
        		return JNIEnv.ToLocalJniHandle (__this.GetView (position, convertView, viewGroup));
        	}
        #pragma warning restore 0169
        	
        	/// <summary>
        	/// Asks the Java adapter for the row view at position; null convertView or viewGroup
        	/// values are sent as Java null references.
        	/// </summary>
        	[global::Android.Runtime.Register ("getView", "(ILandroid/view/View;Landroid/view/ViewGroup;)Landroid/view/View;", "GetGetView_ILandroid_view_View_Landroid_view_ViewGroup_Handler")]
        	public override unsafe global::Android.Views.View GetView (int position, global::Android.Views.View convertView, global::Android.Views.ViewGroup viewGroup)
        	{
        		const string __id = "getView.(ILandroid/view/View;Landroid/view/ViewGroup;)Landroid/view/View;";
        		
        		try {
        			var __args = stackalloc JniArgumentValue [3];
        			__args [0] = new JniArgumentValue (position);
        			__args [1] = new JniArgumentValue (convertView == null ? IntPtr.Zero : ((global::Java.Lang.Object) convertView).Handle);
        			__args [2] = new JniArgumentValue (viewGroup == null ? IntPtr.Zero : ((global::Java.Lang.Object) viewGroup).Handle);
        			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
        			return global::Java.Lang.Object.GetObject<global::Android.Views.View> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        		} finally {
        			// Both view wrappers stay reachable until the Java call has returned, so their
        			// handles remain valid throughout.
        			GC.KeepAlive (convertView);
        			GC.KeepAlive (viewGroup);
        		}
        	}
        	
        }



        /// <summary>
        /// Wrapper for the Java bookmark record; its label and page live in Java fields that are
        /// read and written over JNI on every access, not cached in managed code.
        /// </summary>
        [global::Android.Runtime.Register ("com/lormevik/util/BookmarkHandler$Bookmark", DoNotGenerateAcw=true)]
        public class Bookmark : global::Java.Lang.Object {
        	
        	[global::Android.Runtime.Register ("bmLabel")]
        	public unsafe string BmLabel {
        		get {
        			const string __id = "bmLabel.Ljava/lang/String;";
        			
        			// The field id pairs the Java field name with its type signature; the returned
        			// local reference is converted to a managed string and then released.
        			var __v = _members.InstanceFields.GetObjectValue (__id, this);
        			return global::Android.Runtime.JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
        		}
        		set {
        			const string __id = "bmLabel.Ljava/lang/String;";
        			
        			// Creates a Java string for the new label; the finally block deletes it after
        			// the field has been set, which is safe because the field then holds its own
        			// reference.
        			IntPtr native_value = JNIEnv.NewString (value);
        			try {
        				var __v = new JniObjectReference (native_value);
        				_members.InstanceFields.SetValue (__id, this, __v);
        			} finally {
        				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
        			}
        		}
        	}
        	
        	/// <summary>
        	/// Plain Java int field; reads and writes cross JNI each time, with no reference to
        	/// manage.
        	/// </summary>
        	[global::Android.Runtime.Register ("page")]
        	public int Page {
        		get {
        			const string __id = "page.I";
        			
        			var __v = _members.InstanceFields.GetInt32Value (__id, this);
        			return __v;
        		}
        		set {
        			const string __id = "page.I";
        			
        			var __v = value;
        			_members.InstanceFields.SetValue (__id, this, __v);
        		}
        	}
        	
        	internal new static nint class_ref {
        		get {
        			return _members.JniPeerType.PeerReference.Handle;
        		}
        	}
        	
        	static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/BookmarkHandler$Bookmark", typeof (Bookmark));

        	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
        		get { return _members; }
        	}

        	protected override nint ThresholdClass {
        		get { return _members.JniPeerType.PeerReference.Handle; }
        	}

        	protected override global::System.Type ThresholdType {
        		get { return _members.ManagedPeerType; }
        	}

        	protected Bookmark (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        	/// <summary>
        	/// Creates a Java bookmark through its (int, String) constructor; for example, new
        	/// Bookmark(3, "Intro") sends 3 as a Java int and "Intro" as a new Java string that is
        	/// deleted once construction finishes.
        	/// </summary>
        	[global::Android.Runtime.Register (".ctor", "(ILjava/lang/String;)V", "")]
        	public unsafe Bookmark (int pageno, string label) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        	{
        		// As in the outer class, an already attached handle means the Java object exists
        		// and must not be created again.
        		if (Handle != IntPtr.Zero)
        			return;
        		
        		IntPtr native_label = JNIEnv.NewString (label);
        		try {
        			var __args = stackalloc JniArgumentValue [2];
        			__args [0] = new JniArgumentValue (pageno);
        			__args [1] = new JniArgumentValue (native_label);
        			// Allocates the Java object for the runtime type, then the next two steps take
        			// ownership of it and run the constructor with the same arguments.
        			var __r = _members.InstanceMethods.StartCreateInstance ("(ILjava/lang/String;)V", GetType (), __args);
        			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
        			_members.InstanceMethods.FinishCreateInstance ("(ILjava/lang/String;)V", this, __args);
        		} finally {
        			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_label);
        		}
        	}
        	
        }



        /// <summary>
        /// Wrapper for a Java enum of bookmark results; each constant property reads the Java
        /// static field again on every access.
        /// </summary>
        [global::Android.Runtime.Register ("com/lormevik/util/BookmarkHandler$BookmarkStatus", DoNotGenerateAcw=true)]
        public sealed class BookmarkStatus : global::Java.Lang.Enum {
        	
        	/// <summary>
        	/// Reads the Java constant from its static field; the returned wrapper takes ownership
        	/// of the local reference.
        	/// </summary>
        	[global::Android.Runtime.Register ("ALREADY_ADDED")]
        	public static global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus AlreadyAdded {
        		get {
        			const string __id = "ALREADY_ADDED.Lcom/lormevik/util/BookmarkHandler$BookmarkStatus;";
        			var __v = _members.StaticFields.GetObjectValue (__id);
        			return global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
        		}
        	}
        	
        	[global::Android.Runtime.Register ("ERROR_UNKNOWN")]
        	public static global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus ErrorUnknown {
        		get {
        			const string __id = "ERROR_UNKNOWN.Lcom/lormevik/util/BookmarkHandler$BookmarkStatus;";
        			var __v = _members.StaticFields.GetObjectValue (__id);
        			return global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
        		}
        	}
        	
        	[global::Android.Runtime.Register ("SUCCESS")]
        	public static global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus Success {
        		get {
        			const string __id = "SUCCESS.Lcom/lormevik/util/BookmarkHandler$BookmarkStatus;";
        			var __v = _members.StaticFields.GetObjectValue (__id);
        			return global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus> (__v.Handle, JniHandleOwnership.TransferLocalRef);
        		}
        	}
        	
        	internal static new nint class_ref {
        		get {
        			return _members.JniPeerType.PeerReference.Handle;
        		}
        	}
        	
        	static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/BookmarkHandler$BookmarkStatus", typeof (BookmarkStatus));

        	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
        		get { return _members; }
        	}

        	protected override nint ThresholdClass {
        		get { return _members.JniPeerType.PeerReference.Handle; }
        	}

        	protected override global::System.Type ThresholdType {
        		get { return _members.ManagedPeerType; }
        	}

        	/// <summary>
        	/// Internal, so code outside this assembly cannot construct status values; instances
        	/// come from wrapping existing Java constants.
        	/// </summary>
        	internal BookmarkStatus (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

        	/// <summary>
        	/// Java enum lookup by name: the name must match a constant exactly, such as "SUCCESS",
        	/// or Java throws IllegalArgumentException.
        	/// </summary>
        	[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/lormevik/util/BookmarkHandler$BookmarkStatus;", "")]
        	public static unsafe global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus ValueOf (string name)
        	{
        		const string __id = "valueOf.(Ljava/lang/String;)Lcom/lormevik/util/BookmarkHandler$BookmarkStatus;";
        		IntPtr native_name = JNIEnv.NewString (name);
        		try {
        			var __args = stackalloc JniArgumentValue [1];
        			__args [0] = new JniArgumentValue (native_name);
        			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
        			return global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
        		} finally {
        			global::Android.Runtime.JNIEnv.DeleteLocalRef (native_name);
        		}
        	}
        	
        	/// <summary>
        	/// Returns the Java constants in declaration order, converted into a managed
        	/// BookmarkStatus array.
        	/// </summary>
        	[global::Android.Runtime.Register ("values", "()[Lcom/lormevik/util/BookmarkHandler$BookmarkStatus;", "")]
        	public static unsafe global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus[] Values ()
        	{
        		const string __id = "values.()[Lcom/lormevik/util/BookmarkHandler$BookmarkStatus;";
        		try {
        			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
        			return (global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::SelmeRia.Droid.Util.BookmarkHandler.BookmarkStatus));
        		} finally {
        		}
        	}
        	
        }

        /// <summary>
        /// Listener interface; the Register attribute names IBookmarkListenerInvoker as the type
        /// used to present a Java object that implements this interface to C#.
        /// </summary>
        [global::Android.Runtime.Register ("com/lormevik/util/BookmarkHandler$BookmarkListener", "", "SelmeRia.Droid.Util.BookmarkHandler/IBookmarkListenerInvoker")]
        public interface IBookmarkListener : IJavaObject, IJavaPeerable {
        	
        	/// <summary>
        	/// The handler string names the method that supplies the native callback together with
        	/// the type and assembly that declare it.
        	/// </summary>
        	[global::Android.Runtime.Register ("onBookmarkClickedListener", "(I)V", "GetOnBookmarkClickedListener_IHandler:SelmeRia.Droid.Util.BookmarkHandler/IBookmarkListenerInvoker, SelmeRia")]
        	void OnBookmarkClickedListener (int p0);
        	
        }
        
        /// <summary>
        /// Presents a Java object that implements the listener interface to C#; calls on it go
        /// straight to the Java method.
        /// </summary>
        [global::Android.Runtime.Register ("com/lormevik/util/BookmarkHandler$BookmarkListener", DoNotGenerateAcw=true)]
        internal class IBookmarkListenerInvoker : global::Java.Lang.Object, IBookmarkListener {
        	
        	/// <summary>
        	/// java_class_ref is the interface's class and is used only to validate handles; the
        	/// instance class_ref field below holds the concrete class of the wrapped object.
        	/// </summary>
        	static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/lormevik/util/BookmarkHandler$BookmarkListener", typeof (IBookmarkListenerInvoker));
        	
        	static IntPtr java_class_ref {
        		get { return _members.JniPeerType.PeerReference.Handle; }
        	}

        	public override global::Java.Interop.JniPeerMembers JniPeerMembers {
        		get { return _members; }
        	}

        	protected override nint ThresholdClass {
        		get { return class_ref; }
        	}

        	protected override global::System.Type ThresholdType {
        		get { return _members.ManagedPeerType; }
        	}

        	/// <summary>
        	/// Global reference to the wrapped object's runtime class, owned by this invoker and
        	/// released in Dispose.
        	/// </summary>
        	IntPtr class_ref;

        	public static global::SelmeRia.Droid.Util.BookmarkHandler.IBookmarkListener GetObject (IntPtr handle, JniHandleOwnership transfer)
        	{
        		return global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.IBookmarkListener> (handle, transfer);
        	}

        	/// <summary>
        	/// Runs before the base constructor sees the handle, because it is evaluated as the
        	/// base argument; an object that does not implement the listener interface is rejected
        	/// with InvalidCastException naming its actual class.
        	/// </summary>
        	static IntPtr Validate (IntPtr handle)
        	{
        		if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
        			throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
        					JNIEnv.GetClassNameFromInstance (handle), "com.lormevik.util.BookmarkHandler.BookmarkListener"));
        		return handle;
        	}
        	
        	/// <summary>
        	/// Releases the class reference at most once; zeroing it keeps a repeated Dispose from
        	/// deleting it a second time.
        	/// </summary>
        	protected override void Dispose (bool disposing)
        	{
        		if (this.class_ref != IntPtr.Zero)
        			JNIEnv.DeleteGlobalRef (this.class_ref);
        		this.class_ref = IntPtr.Zero;
        		base.Dispose (disposing);
        	}
        	
        	public IBookmarkListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
        	{
        		// The runtime class arrives as a local reference; it is promoted to a global
        		// reference so it stays valid after the current JNI frame, and the local one is
        		// deleted.
        		IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
        		this.class_ref = JNIEnv.NewGlobalRef (local_ref);
        		JNIEnv.DeleteLocalRef (local_ref);
        	}
        	
        	/// <summary>
        	/// Delegate cache for the callback, built once and reused as with the adapter's
        	/// delegates.
        	/// </summary>
        	static Delegate cb_onBookmarkClickedListener_I;
        #pragma warning disable 0169
        	static Delegate GetOnBookmarkClickedListener_IHandler ()
        	{
        		if (cb_onBookmarkClickedListener_I == null)
        			cb_onBookmarkClickedListener_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_OnBookmarkClickedListener_I);
        		return cb_onBookmarkClickedListener_I;
        	}
        	
        	/// <summary>
        	/// Entry point when Java calls onBookmarkClickedListener on an object implemented in
        	/// C#: finds the managed peer without taking ownership and forwards the int.
        	/// </summary>
        	static void n_OnBookmarkClickedListener_I (IntPtr jnienv, IntPtr native__this, int p0)
        	{
        		global::SelmeRia.Droid.Util.BookmarkHandler.IBookmarkListener __this = global::Java.Lang.Object.GetObject<global::SelmeRia.Droid.Util.BookmarkHandler.IBookmarkListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
        		__this.OnBookmarkClickedListener (p0);
        	}
        #pragma warning restore 0169
        	
        	/// <summary>
        	/// Method id cache, filled on the first call from this instance's class and reused for
        	/// later calls.
        	/// </summary>
        	IntPtr id_onBookmarkClickedListener_I;
        	public unsafe void OnBookmarkClickedListener (int p0)
        	{
        		if (id_onBookmarkClickedListener_I == IntPtr.Zero)
        			id_onBookmarkClickedListener_I = JNIEnv.GetMethodID (class_ref, "onBookmarkClickedListener", "(I)V");
        		JValue* __args = stackalloc JValue [1];
        		__args [0] = new JValue (p0);
        		// Calls the Java method on the wrapped object with the single int argument; no
        		// result or reference needs releasing.
        		JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onBookmarkClickedListener_I, __args);
        	}
        	
        }

    	/// <summary>
    	/// Carries the int argument of a listener callback to event handlers unchanged.
    	/// </summary>
    	public class BookmarkEventArgs : global::System.EventArgs
    	{

    		public BookmarkEventArgs (int p0)
    		{
    			this.p0 = p0;
    		}
    		
    		int p0;
    		public int P0 {
    			get { return p0; }
    		}
    	}

    	/// <summary>
    	/// Managed listener backed by its own registered Java class, so Java code can hold it as a
    	/// BookmarkListener and its calls come back into C#.
    	/// </summary>
    	[global::Android.Runtime.Register ("mono/com/lormevik/util/BookmarkHandler_BookmarkListenerImplementor")]
    	internal sealed class IBookmarkListenerImplementor : global::Java.Lang.Object, IBookmarkListener {

    		object sender;

    		/// <summary>
    		/// The base arguments create the Java object first; FinishCreateInstance then runs its
    		/// Java constructor, and sender is stored as the source reported to every handler.
    		/// </summary>
    		public IBookmarkListenerImplementor (object sender)
    			: base (
    				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/lormevik/util/BookmarkHandler_BookmarkListenerImplementor", "()V"),
    				JniHandleOwnership.TransferLocalRef)
    		{
    			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
    			this.sender = sender;
    		}

    		/// <summary>
    		/// Public delegate field; multicast delegates combine, so several handlers can receive
    		/// the same callback.
    		/// </summary>
    		public EventHandler<BookmarkHandler.BookmarkEventArgs> Handler;
    		public void OnBookmarkClickedListener (int p0)
    		{
    			// Copying to a local means a handler removed on another thread between the check
    			// and the call cannot cause a null invocation; with no handler the callback does
    			// nothing.
    			var __h = Handler;
    			if (__h != null)
    				__h (sender, new BookmarkHandler.BookmarkEventArgs (p0));
    		}

    		/// <summary>
    		/// Reports whether no handler is attached; value must not be null, since its field is
    		/// read directly.
    		/// </summary>
    		internal static bool __IsEmpty (IBookmarkListenerImplementor value)
    		{
    			return value.Handler == null;
    		}
    	}
    }
    
}
