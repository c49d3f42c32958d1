/*
 * Wraps a Java object that implements the item-checked notification interface, so managed code can
 * call its parameterless notifyCheckBoxIsClicked. Java calls are also routed to a managed
 * implementation through n_NotifyCheckBoxIsClicked. On construction the invoker checks that the
 * handle is an instance of the interface and keeps a global reference to the object's class. It
 * looks up the method ID against that class on first use and frees the reference in Dispose.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Developer.FilePicker.Controllers {
	[global::Android.Runtime.Register ("com/developer/filepicker/controller/NotifyItemChecked", DoNotGenerateAcw=true)]
	internal class INotifyItemCheckedInvoker : global::Java.Lang.Object, INotifyItemChecked {

		/// <summary>
		/// Global class reference. It is created in the constructor, used for the method lookup,
		/// and deleted in Dispose.
		/// </summary>
		IntPtr class_ref;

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

		public static INotifyItemChecked? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<INotifyItemChecked> (handle, transfer);
		}

		/// <summary>
		/// Throws InvalidCastException naming the actual Java class when the handle does not
		/// implement the interface. It runs before the base constructor receives the handle.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.developer.filepicker.controller.NotifyItemChecked"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// The local class reference is promoted to global so it outlives this JNI frame, then
		/// freed.
		/// </summary>
		public INotifyItemCheckedInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		static Delegate? cb_notifyCheckBoxIsClicked;
#pragma warning disable 0169
		static Delegate GetNotifyCheckBoxIsClickedHandler ()
		{
			if (cb_notifyCheckBoxIsClicked == null)
				cb_notifyCheckBoxIsClicked = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_NotifyCheckBoxIsClicked);
			return cb_notifyCheckBoxIsClicked;
		}

		static void n_NotifyCheckBoxIsClicked (IntPtr jnienv, IntPtr native__this)
		{
			// The Java caller keeps ownership of native__this, so the handle is resolved with
			// DoNotTransfer.
			global::Java.Lang.Object.GetObject<Developer.FilePicker.Controllers.INotifyItemChecked> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!.NotifyCheckBoxIsClicked ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Zero means the method ID has not yet been resolved for this instance.
		/// </summary>
		IntPtr id_notifyCheckBoxIsClicked;
		public void NotifyCheckBoxIsClicked ()
		{
			if (id_notifyCheckBoxIsClicked == IntPtr.Zero)
				id_notifyCheckBoxIsClicked = JNIEnv.GetMethodID (class_ref, "notifyCheckBoxIsClicked", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_notifyCheckBoxIsClicked);
		}

		internal static readonly JniPeerMembers _members = new JniPeerMembers ("com/developer/filepicker/controller/NotifyItemChecked", typeof (INotifyItemCheckedInvoker));
	}
}
