/*
 * Connects a Java file-selection listener interface to .NET in both directions. The invoker wraps
 * an existing Java object. Its constructor checks the object's class and keeps a global reference
 * to that class, and OnSelectedFilePaths forwards the call to the Java method through a method ID
 * cached on first use. The static n_ callback runs the other way: it turns a Java string array
 * into a managed array, calls the managed listener, then copies the elements back. The implementor
 * is a Java object whose selection callback raises a .NET EventHandler with
 * DialogSelectionEventArgs.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Developer.FilePicker.Controllers {
	/// <java-name>com/developer/filepicker/controller/DialogSelectionListener</java-name>
	[global::Android.Runtime.Register ("com/developer/filepicker/controller/DialogSelectionListener", DoNotGenerateAcw=true)]
	internal class IDialogSelectionListenerInvoker : global::Java.Lang.Object, IDialogSelectionListener {

		/// <summary>
		/// Global reference to the wrapped object's runtime class. It is set in the constructor,
		/// serves as ThresholdClass and as the lookup class for method IDs, and is released in
		/// Dispose.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// The interface's class as resolved by _members. Only Validate uses it, to test the
		/// incoming handle.
		/// </summary>
		static IntPtr java_class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public static IDialogSelectionListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IDialogSelectionListener> (handle, transfer);
		}

		/// <summary>
		/// This runs inside the base constructor call, so a handle of the wrong class throws
		/// InvalidCastException before the base object is built around it.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.developer.filepicker.controller.DialogSelectionListener"));
			return handle;
		}

		/// <summary>
		/// Zeroing class_ref after deleting it makes a second Dispose skip the delete, so the
		/// global reference is freed once.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IDialogSelectionListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference that is only valid in the current JNI
			// frame. It is promoted to a global reference so it can be kept in a field, then the
			// local one is freed at once.
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// The delegate is built lazily on the first request and reused after that.
		/// </summary>
		static Delegate? cb_onSelectedFilePaths_arrayLjava_lang_String_;
#pragma warning disable 0169
		static Delegate GetOnSelectedFilePaths_arrayLjava_lang_String_Handler ()
		{
			if (cb_onSelectedFilePaths_arrayLjava_lang_String_ == null)
				cb_onSelectedFilePaths_arrayLjava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnSelectedFilePaths_arrayLjava_lang_String_);
			return cb_onSelectedFilePaths_arrayLjava_lang_String_;
		}

		/// <summary>
		/// DoNotTransfer is used because both incoming references stay owned by the Java caller.
		/// For a two-path array, GetArray yields a string[2]; if the listener replaces files[0],
		/// CopyArray writes it back before Java resumes. A null Java array reaches the listener as
		/// null, and no copy-back happens.
		/// </summary>
		static void n_OnSelectedFilePaths_arrayLjava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_files)
		{
			var __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Controllers.IDialogSelectionListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var files = (string[]?) global::Android.Runtime.JNIEnv.GetArray (native_files, JniHandleOwnership.DoNotTransfer, typeof (string));
			__this.OnSelectedFilePaths (files!);
			if (files != null)
				global::Android.Runtime.JNIEnv.CopyArray (files, native_files);
		}
#pragma warning restore 0169

		/// <summary>
		/// Per-instance cache. It stays zero until the first call resolves the method against
		/// class_ref.
		/// </summary>
		IntPtr id_onSelectedFilePaths_arrayLjava_lang_String_;
		public unsafe void OnSelectedFilePaths (string[] files)
		{
			if (id_onSelectedFilePaths_arrayLjava_lang_String_ == IntPtr.Zero)
				id_onSelectedFilePaths_arrayLjava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onSelectedFilePaths", "([Ljava/lang/String;)V");
			// The managed array is copied into a new Java array for the call. Afterwards any
			// element the Java side changed is copied back into files.
			IntPtr native_files = JNIEnv.NewArray (files);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_files);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_onSelectedFilePaths_arrayLjava_lang_String_, __args);
			if (files != null) {
				JNIEnv.CopyArray (native_files, files);
				JNIEnv.DeleteLocalRef (native_files);
			}
		}

		internal static readonly JniPeerMembers _members = new JniPeerMembers ("com/developer/filepicker/controller/DialogSelectionListener", typeof (IDialogSelectionListenerInvoker));
	}

	/// <summary>
	/// Holds the selected paths for an event. The array is stored by reference, not copied.
	/// </summary>
	public class DialogSelectionEventArgs : global::System.EventArgs 
	{

		public DialogSelectionEventArgs (string [] files)
		{
			this.files =  files;
		}

		global::System.String[] files;
		public global::System.String[] Files {
			get { return files; }
		}
	}

	[global::Android.Runtime.Register ("mono/com/developer/filepicker/controller/DialogSelectionListenerImplementor")]
	internal sealed class IDialogSelectionListenerImplementor : global::Java.Lang.Object, IDialogSelectionListener {
		/// <summary>
		/// Passed as the sender argument of every Handler call.
		/// </summary>
		object sender;

		/// <summary>
		/// StartCreateInstance allocates the Java object for the no-argument constructor.
		/// FinishCreateInstance runs that constructor after this managed object is bound to the new
		/// handle.
		/// </summary>
		public IDialogSelectionListenerImplementor (object sender) : base (
			global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/developer/filepicker/controller/DialogSelectionListenerImplementor", "()V"),
			JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

		public global::System.EventHandler<global::Developer.FilePicker.Controllers.DialogSelectionEventArgs>? Handler;
		public void OnSelectedFilePaths (string [] files)
		{
			// Reading Handler into a local once means an unsubscribe on another thread between the
			// null check and the call cannot make the call hit null.
			var __h = Handler;
			if (__h != null)
				__h (sender, new global::Developer.FilePicker.Controllers.DialogSelectionEventArgs (files));
		}

		/// <summary>
		/// Returns true once no handler is attached.
		/// </summary>
		internal static bool __IsEmpty (IDialogSelectionListenerImplementor value)
		{
			return value.Handler == null;
		}
	}
}
