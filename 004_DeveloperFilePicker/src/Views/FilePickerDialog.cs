/*
 * Exposes a Java file-picker dialog class to C# as a managed peer that inherits from Android's
 * Dialog and implements AdapterView.IOnItemClickListener. Each public constructor, property and
 * method packs its arguments into JNI values and calls the same-named Java member through the
 * shared _members cache. Each static n_ method is the reverse path: Java calls it, it looks up the
 * managed peer for the Java object and calls the virtual C# member, so a managed override runs.
 * The FilePathSelectionEvent event wraps SetDialogSelectionListener by installing one listener
 * implementor whose handlers are added and removed as subscribers change.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.Collections.Generic;

namespace Developer.FilePicker.Views {

	/// <summary>
	/// DoNotGenerateAcw=true binds this type to an existing Java class instead of emitting a new
	/// Java wrapper class for it.
	/// </summary>
	[global::Android.Runtime.Register ("com/developer/filepicker/view/FilePickerDialog", DoNotGenerateAcw=true)]
	public class FilePickerDialog : global::Android.App.Dialog, global::Android.Widget.AdapterView.IOnItemClickListener {
		/// <summary>
		/// As a C# const, the value is copied into every caller at build time, so callers compiled
		/// against this value keep it even if the Java field changes.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("EXTERNAL_READ_PERMISSION_GRANT")]
		public const int ExternalReadPermissionGrant = (int)112;

		/// <summary>
		/// One instance per type, shared by every dialog; it looks up the Java class and caches the
		/// method and constructor IDs that every call below resolves by name and signature.
		/// </summary>
		internal static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/developer/filepicker/view/FilePickerDialog", typeof (FilePickerDialog));

		/// <summary>
		/// The new modifier hides the base class's class_ref so code in this type resolves this
		/// Java class instead of Dialog's.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		/// <summary>
		/// The base runtime reads this to find the member cache for this type rather than the one
		/// for Dialog.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, this reports this type's Java class and managed type to the
		/// base runtime machinery.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used when the runtime wraps a Java object that already exists; transfer says whether
		/// this peer takes ownership of the given reference or only borrows it.
		/// </summary>
		protected FilePickerDialog (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}



		/// <summary>
		/// Base is given a zero handle so no Java object exists yet; this body creates it.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe FilePickerDialog (global::Android.Content.Context context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle is already set when the Java side created the object first and is only now
			// building its managed peer, so creating a second Java instance is skipped.
			if (Handle != IntPtr.Zero)
				return;

			// The argument array lives on the stack for the length of the call; a null context is
			// sent as a null Java reference.
			var __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((Java.Lang.Object) context).Handle);
			// StartCreateInstance makes the Java object, SetHandle stores its local reference with
			// ownership, and FinishCreateInstance runs the Java constructor; the handle is set
			// between the two so this peer is already bound to the Java object when the
			// constructor runs.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", this.GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);

			// Keeps the context wrapper reachable until the JNI call has finished, so its handle
			// cannot be released while Java is still using it.
			GC.KeepAlive (context);
		}

		/// <summary>
		/// Same creation sequence as the one-argument constructor, with a DialogProperties object
		/// as the second argument; a null properties is sent as a null reference.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Lcom/developer/filepicker/model/DialogProperties;)V", "")]
		public unsafe FilePickerDialog (global::Android.Content.Context context, global::Developer.FilePicker.Models.DialogProperties properties) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((Java.Lang.Object) context).Handle);
			__args [1] = new JniArgumentValue ((properties == null) ? IntPtr.Zero : ((Java.Lang.Object) properties).Handle);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Lcom/developer/filepicker/model/DialogProperties;)V", this.GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Lcom/developer/filepicker/model/DialogProperties;)V", this, __args);

			GC.KeepAlive (context);
			GC.KeepAlive(properties);
		}

		/// <summary>
		/// themeResId is passed to Java as a plain int, so it needs no KeepAlive, unlike the two
		/// reference arguments.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Lcom/developer/filepicker/model/DialogProperties;I)V", "")]
		public unsafe FilePickerDialog (global::Android.Content.Context context, global::Developer.FilePicker.Models.DialogProperties properties, int themeResId) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((Java.Lang.Object) context).Handle);
			__args [1] = new JniArgumentValue ((properties == null) ? IntPtr.Zero : ((Java.Lang.Object) properties).Handle);
			__args [2] = new JniArgumentValue (themeResId);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Lcom/developer/filepicker/model/DialogProperties;I)V", this.GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Lcom/developer/filepicker/model/DialogProperties;I)V", this, __args);

			GC.KeepAlive (context);
			GC.KeepAlive (properties);
		}

		/// <summary>
		/// Cached delegate shared by all instances; it is created on first request and reused after
		/// that.
		/// </summary>
		static Delegate cb_getProperties;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on the Properties getter; the runtime calls it to get
		/// the delegate that binds Java's getProperties to n_GetProperties.
		/// </summary>
		static Delegate GetGetPropertiesHandler ()
		{
			if (cb_getProperties == null)
				cb_getProperties = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetProperties);
			return cb_getProperties;
		}

		/// <summary>
		/// Java-to-managed path: looks up the peer without taking ownership of the borrowed
		/// reference, reads the virtual Properties getter so an override runs, and returns a new
		/// local reference; a null result comes back as a zero handle.
		/// </summary>
		static IntPtr n_GetProperties (IntPtr jnienv, IntPtr native__this)
		{
			Views.FilePickerDialog __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Views.FilePickerDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.Properties);
		}
#pragma warning restore 0169

		static Delegate cb_setProperties_Lcom_developer_filepicker_model_DialogProperties_;
#pragma warning disable 0169
		static Delegate GetSetProperties_Lcom_developer_filepicker_model_DialogProperties_Handler ()
		{
			if (cb_setProperties_Lcom_developer_filepicker_model_DialogProperties_ == null)
				cb_setProperties_Lcom_developer_filepicker_model_DialogProperties_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetProperties_Lcom_developer_filepicker_model_DialogProperties_);
			return cb_setProperties_Lcom_developer_filepicker_model_DialogProperties_;
		}

		/// <summary>
		/// A null reference from Java becomes null here; the ! only silences the nullable warning
		/// and does not check anything.
		/// </summary>
		static void n_SetProperties_Lcom_developer_filepicker_model_DialogProperties_ (IntPtr jnienv, IntPtr native__this, IntPtr native_properties)
		{
			Views.FilePickerDialog __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Views.FilePickerDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			Developer.FilePicker.Models.DialogProperties? properties = global::Java.Lang.Object.GetObject<Developer.FilePicker.Models.DialogProperties> (native_properties, JniHandleOwnership.DoNotTransfer);
			__this.Properties = properties!;
		}
#pragma warning restore 0169

		/// <summary>
		/// The getter calls getProperties virtually, then wraps the returned local reference with
		/// TransferLocalRef so the wrapper owns it and frees it; its finally block does nothing.
		/// </summary>
		public virtual unsafe global::Developer.FilePicker.Models.DialogProperties? Properties {
			[Register ("getProperties", "()Lcom/developer/filepicker/model/DialogProperties;", "GetGetPropertiesHandler")]
			get {
				const string __id = "getProperties.()Lcom/developer/filepicker/model/DialogProperties;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.DialogProperties> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
			[Register ("setProperties", "(Lcom/developer/filepicker/model/DialogProperties;)V", "GetSetProperties_Lcom_developer_filepicker_model_DialogProperties_Handler")]
			set {
				const string __id = "setProperties.(Lcom/developer/filepicker/model/DialogProperties;)V";
				try {
					var __args = stackalloc JniArgumentValue [1];
					// A null value is sent as a null Java reference, which clears the property on
					// the Java side.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					GC.KeepAlive (value);
				}
			}
		}

		/// <summary>
		/// Cached delegate for markFiles, built the same lazy way as the one for getProperties.
		/// </summary>
		static Delegate cb_markFiles_Ljava_util_List_;
#pragma warning disable 0169
		static Delegate GetMarkFiles_Ljava_util_List_Handler ()
		{
			if (cb_markFiles_Ljava_util_List_ == null)
				cb_markFiles_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_MarkFiles_Ljava_util_List_);
			return cb_markFiles_Ljava_util_List_;
		}

		/// <summary>
		/// Wraps the Java list as an IList&lt;string&gt; without taking ownership of the reference
		/// Java passed in, then calls the virtual MarkFiles.
		/// </summary>
		static void n_MarkFiles_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_paths)
		{
			Views.FilePickerDialog __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Views.FilePickerDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			IList<string>? paths = JavaList<string>.FromJniHandle (native_paths, JniHandleOwnership.DoNotTransfer)!;
			__this.MarkFiles (paths!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Converts paths to a Java list local reference before the call; the finally deletes that
		/// reference even if Java throws, and a null paths produces a zero handle.
		/// </summary>
		[Register("markFiles", "(Ljava/util/List;)V", "GetMarkFiles_Ljava_util_List_Handler")]
		public virtual unsafe void MarkFiles (global::System.Collections.Generic.IList<string> paths)
		{
			const string __id = "markFiles.(Ljava/util/List;)V";
			IntPtr native_paths = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (paths);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_paths);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_paths);
				GC.KeepAlive (paths);
			}
		}

		static Delegate cb_onItemClick_Landroid_widget_AdapterView_Landroid_view_View_IJ;
#pragma warning disable 0169
		static Delegate GetOnItemClick_Landroid_widget_AdapterView_Landroid_view_View_IJHandler ()
		{
			if (cb_onItemClick_Landroid_widget_AdapterView_Landroid_view_View_IJ == null)
				cb_onItemClick_Landroid_widget_AdapterView_Landroid_view_View_IJ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, int, long>) n_OnItemClick_Landroid_widget_AdapterView_Landroid_view_View_IJ);
			return cb_onItemClick_Landroid_widget_AdapterView_Landroid_view_View_IJ;
		}

		/// <summary>
		/// Called from Java when a list item is clicked; i and l are the AdapterView position and
		/// row id and are passed on unchanged.
		/// </summary>
		static void n_OnItemClick_Landroid_widget_AdapterView_Landroid_view_View_IJ (IntPtr jnienv, IntPtr native__this, IntPtr native_adapterView, IntPtr native_view, int i, long l)
		{
			Views.FilePickerDialog __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Views.FilePickerDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Android.Widget.AdapterView? adapterView = global::Java.Lang.Object.GetObject<global::Android.Widget.AdapterView> (native_adapterView, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View? view = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_view, JniHandleOwnership.DoNotTransfer);
			__this.OnItemClick (adapterView!, view!, i, l);
		}
#pragma warning restore 0169

		/// <summary>
		/// Satisfies IOnItemClickListener by forwarding to Java's onItemClick; a managed override
		/// can replace this behaviour, because n_OnItemClick calls this virtual method.
		/// </summary>
		[Register("onItemClick", "(Landroid/widget/AdapterView;Landroid/view/View;IJ)V", "GetOnItemClick_Landroid_widget_AdapterView_Landroid_view_View_IJHandler")]
		public virtual unsafe void OnItemClick (global::Android.Widget.AdapterView adapterView, global::Android.Views.View view, int i, long l)
		{
			const string __id = "onItemClick.(Landroid/widget/AdapterView;Landroid/view/View;IJ)V";
			try {
				var __args = stackalloc JniArgumentValue [4];
				// Null adapterView or view become null references; i is sent as an int and l as a
				// long.
				__args [0] = new JniArgumentValue ((adapterView == null) ? IntPtr.Zero : ((Java.Lang.Object) adapterView).Handle);
				__args [1] = new JniArgumentValue ((view == null) ? IntPtr.Zero : ((Java.Lang.Object) view).Handle);
				__args [2] = new JniArgumentValue (i);
				__args [3] = new JniArgumentValue (l);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (adapterView);
				GC.KeepAlive (view);
			}
		}

		/// <summary>
		/// Cached delegate for setDialogSelectionListener, built the same lazy way as the others.
		/// </summary>
		static Delegate cb_setDialogSelectionListener_Lcom_developer_filepicker_controller_DialogSelectionListener_;
#pragma warning disable 0169
		static Delegate GetSetDialogSelectionListener_Lcom_developer_filepicker_controller_DialogSelectionListener_Handler ()
		{
			if (cb_setDialogSelectionListener_Lcom_developer_filepicker_controller_DialogSelectionListener_ == null)
				cb_setDialogSelectionListener_Lcom_developer_filepicker_controller_DialogSelectionListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetDialogSelectionListener_Lcom_developer_filepicker_controller_DialogSelectionListener_);
			return cb_setDialogSelectionListener_Lcom_developer_filepicker_controller_DialogSelectionListener_;
		}

		/// <summary>
		/// Resolves the listener through the interface type, so any Java object implementing that
		/// interface can be wrapped here.
		/// </summary>
		static void n_SetDialogSelectionListener_Lcom_developer_filepicker_controller_DialogSelectionListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_callbacks)
		{
			Views.FilePickerDialog __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Views.FilePickerDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			Controllers.IDialogSelectionListener? callbacks = global::Java.Lang.Object.GetObject<Developer.FilePicker.Controllers.IDialogSelectionListener> (native_callbacks, JniHandleOwnership.DoNotTransfer);
			__this.SetDialogSelectionListener (callbacks!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Sets the single selection listener on the Java side; passing null clears it, which is
		/// how the event's remove accessor unregisters.
		/// </summary>
		[Register("setDialogSelectionListener", "(Lcom/developer/filepicker/controller/DialogSelectionListener;)V", "GetSetDialogSelectionListener_Lcom_developer_filepicker_controller_DialogSelectionListener_Handler")]
		public virtual unsafe void SetDialogSelectionListener (global::Developer.FilePicker.Controllers.IDialogSelectionListener callbacks)
		{
			const string __id = "setDialogSelectionListener.(Lcom/developer/filepicker/controller/DialogSelectionListener;)V";
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((callbacks == null) ? IntPtr.Zero : ((Java.Lang.Object) callbacks).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				GC.KeepAlive (callbacks);
			}
		}

		/// <summary>
		/// Cached delegate for setNegativeBtnName, built the same lazy way as the others.
		/// </summary>
		static Delegate cb_setNegativeBtnName_Ljava_lang_CharSequence_;
#pragma warning disable 0169
		static Delegate GetSetNegativeBtnName_Ljava_lang_CharSequence_Handler ()
		{
			if (cb_setNegativeBtnName_Ljava_lang_CharSequence_ == null)
				cb_setNegativeBtnName_Ljava_lang_CharSequence_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetNegativeBtnName_Ljava_lang_CharSequence_);
			return cb_setNegativeBtnName_Ljava_lang_CharSequence_;
		}

		/// <summary>
		/// A null CharSequence from Java becomes null before it is passed to the virtual setter.
		/// </summary>
		static void n_SetNegativeBtnName_Ljava_lang_CharSequence_ (IntPtr jnienv, IntPtr native__this, IntPtr native_negativeBtnNameStr)
		{
			Views.FilePickerDialog __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Views.FilePickerDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Lang.ICharSequence? negativeBtnNameStr = global::Java.Lang.Object.GetObject<Java.Lang.ICharSequence> (native_negativeBtnNameStr, JniHandleOwnership.DoNotTransfer);
			__this.SetNegativeBtnName (negativeBtnNameStr!);
		}
#pragma warning restore 0169

		/// <summary>
		/// CharSequence.ToLocalJniHandle turns the argument into a Java local reference; the
		/// finally deletes it whether or not the Java call throws.
		/// </summary>
		[Register("setNegativeBtnName", "(Ljava/lang/CharSequence;)V", "GetSetNegativeBtnName_Ljava_lang_CharSequence_Handler")]
		public virtual unsafe void SetNegativeBtnName (global::Java.Lang.ICharSequence negativeBtnNameStr)
		{
			const string __id = "setNegativeBtnName.(Ljava/lang/CharSequence;)V";
			IntPtr native_negativeBtnNameStr = global::Android.Runtime.CharSequence.ToLocalJniHandle (negativeBtnNameStr);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_negativeBtnNameStr);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_negativeBtnNameStr);
				GC.KeepAlive (negativeBtnNameStr);
			}
		}

		/// <summary>
		/// String overload: wraps the text in a Java String, calls the CharSequence overload, then
		/// disposes the wrapper; null passes through as a null reference.
		/// </summary>
		public void SetNegativeBtnName (string? negativeBtnNameStr)
		{
			Java.Lang.String? jls_negativeBtnNameStr = negativeBtnNameStr == null ? null : new Java.Lang.String (negativeBtnNameStr);
			SetNegativeBtnName ((global::Java.Lang.ICharSequence) jls_negativeBtnNameStr);
			jls_negativeBtnNameStr?.Dispose ();
		}


		/// <summary>
		/// Cached delegate for setPositiveBtnName, built the same lazy way as the others.
		/// </summary>
		static Delegate cb_setPositiveBtnName_Ljava_lang_CharSequence_;
#pragma warning disable 0169
		static Delegate GetSetPositiveBtnName_Ljava_lang_CharSequence_Handler ()
		{
			if (cb_setPositiveBtnName_Ljava_lang_CharSequence_ == null)
				cb_setPositiveBtnName_Ljava_lang_CharSequence_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetPositiveBtnName_Ljava_lang_CharSequence_);
			return cb_setPositiveBtnName_Ljava_lang_CharSequence_;
		}

		/// <summary>
		/// Same pattern as the negative button callback, but for the positive button text.
		/// </summary>
		static void n_SetPositiveBtnName_Ljava_lang_CharSequence_ (IntPtr jnienv, IntPtr native__this, IntPtr native_positiveBtnNameStr)
		{
			Views.FilePickerDialog __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Views.FilePickerDialog> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Lang.ICharSequence? positiveBtnNameStr = global::Java.Lang.Object.GetObject<Java.Lang.ICharSequence> (native_positiveBtnNameStr, JniHandleOwnership.DoNotTransfer);
			__this.SetPositiveBtnName (positiveBtnNameStr!);
		}
#pragma warning restore 0169

		/// <summary>
		/// Same reference handling as SetNegativeBtnName: a local reference is made, passed, then
		/// deleted in the finally.
		/// </summary>
		[Register("setPositiveBtnName", "(Ljava/lang/CharSequence;)V", "GetSetPositiveBtnName_Ljava_lang_CharSequence_Handler")]
		public virtual unsafe void SetPositiveBtnName (global::Java.Lang.ICharSequence positiveBtnNameStr)
		{
			const string __id = "setPositiveBtnName.(Ljava/lang/CharSequence;)V";
			IntPtr native_positiveBtnNameStr = global::Android.Runtime.CharSequence.ToLocalJniHandle (positiveBtnNameStr);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_positiveBtnNameStr);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_positiveBtnNameStr);
				GC.KeepAlive (positiveBtnNameStr);
			}
		}

		/// <summary>
		/// Mirrors the negative button string overload: a null string is sent as null and the Java
		/// String wrapper is disposed after the call.
		/// </summary>
		public void SetPositiveBtnName (string? positiveBtnNameStr)
		{
			Java.Lang.String? jls_positiveBtnNameStr = positiveBtnNameStr == null ? null : new Java.Lang.String (positiveBtnNameStr);
			SetPositiveBtnName ((global::Java.Lang.ICharSequence) jls_positiveBtnNameStr);
			jls_positiveBtnNameStr?.Dispose ();
		}

		/// <summary>
		/// Weak reference to the implementor that FilePathSelectionEvent installed as the Java
		/// listener; FilePathSelectionEvent and direct SetDialogSelectionListener calls share one
		/// Java listener slot, so a direct call replaces that implementor and its handlers stop
		/// receiving selections.
		/// </summary>
		WeakReference? weak_implementor_SetDialogSelectionListener;
		/// <summary>
		/// On add, EventHelper reuses the live implementor or creates one through the factory and
		/// registers it with SetDialogSelectionListener, then attaches the handler; multiple
		/// subscribers share one implementor.
		/// </summary>
		public event EventHandler<global::Developer.FilePicker.Controllers.DialogSelectionEventArgs> FilePathSelectionEvent {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::Developer.FilePicker.Controllers.IDialogSelectionListener, global::Developer.FilePicker.Controllers.IDialogSelectionListenerImplementor>(
						ref weak_implementor_SetDialogSelectionListener,
						__CreateIDialogSelectionListenerImplementor,
						SetDialogSelectionListener,
						__v => __v.Handler += value);
			}
			// On remove, the handler is detached, and once __IsEmpty reports no handlers left, the
			// Java listener is cleared by passing null and the weak reference is dropped.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Developer.FilePicker.Controllers.IDialogSelectionListener, global::Developer.FilePicker.Controllers.IDialogSelectionListenerImplementor>(
						ref weak_implementor_SetDialogSelectionListener,
						global::Developer.FilePicker.Controllers.IDialogSelectionListenerImplementor.__IsEmpty,
						__v => SetDialogSelectionListener (null),
						__v => __v.Handler -= value);
			}
		}

		/// <summary>
		/// Factory used by the add accessor; it passes this dialog to the implementor, which uses
		/// it as the event's sender.
		/// </summary>
		global::Developer.FilePicker.Controllers.IDialogSelectionListenerImplementor __CreateIDialogSelectionListenerImplementor ()
		{
			return new global::Developer.FilePicker.Controllers.IDialogSelectionListenerImplementor (this);
		}
	}
}
