/*
 * Managed peer of a Java file filter that is built from DialogProperties. The constructor creates
 * the Java object only when this instance has no handle yet. Accept forwards to Java accept with
 * the file handle. n_Accept_Ljava_io_File_ carries Java calls of accept into the managed Accept,
 * so a managed subclass can override the filter.
 */
using System;
using Android.Runtime;
using Java.Interop;


namespace Developer.FilePicker.Utils {
	/// <java-name>
	/// com/developer/filepicker/utils/ExtensionFilter
	/// </java-name>
	[global::Android.Runtime.Register ("com/developer/filepicker/utils/ExtensionFilter", DoNotGenerateAcw=true)]
	public class ExtensionFilter : global::Java.Lang.Object, global::Java.IO.IFileFilter {

		/// <summary>
		/// The filter's Java class as resolved by _members. It is static and shared by all
		/// instances.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists, without creating a new one.
		/// </summary>
		protected ExtensionFilter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static Delegate? cb_accept_Ljava_io_File_;
#pragma warning disable 0169
		static Delegate GetAccept_Ljava_io_File_Handler ()
		{
			if (cb_accept_Ljava_io_File_ == null)
				cb_accept_Ljava_io_File_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_Accept_Ljava_io_File_);
			return cb_accept_Ljava_io_File_;
		}

		/// <summary>
		/// Both handles belong to the Java caller, hence DoNotTransfer. A null Java file would
		/// reach Accept as null despite the null-forgiving operator.
		/// </summary>
		static bool n_Accept_Ljava_io_File_ (IntPtr jnienv, IntPtr native__this, IntPtr native_file)
		{
			var __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Utils.ExtensionFilter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var file = global::Java.Lang.Object.GetObject<global::Java.IO.File> (native_file, JniHandleOwnership.DoNotTransfer)!;
			return __this.Accept (file);
		}
#pragma warning restore 0169

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.developer.filepicker.utils']/class[@name='ExtensionFilter']/constructor[@name='ExtensionFilter' and count(parameter)=1 and parameter[1][@type='com.developer.filepicker.model.DialogProperties']]"
		[Register (".ctor", "(Lcom/developer/filepicker/model/DialogProperties;)V", "")]
		public unsafe ExtensionFilter (global::Developer.FilePicker.Models.DialogProperties? properties) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A subclass instance created from Java already has a handle at this point. Returning
			// here avoids creating a second Java object for it.
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [1];
			// A null properties argument is passed to the constructor as a Java null.
			__args [0] = new JniArgumentValue ((properties == null) ? IntPtr.Zero : properties.Handle);
			// StartCreateInstance uses GetType, so a managed subclass gets its own Java class.
			// SetHandle then binds the handle, and FinishCreateInstance runs the Java constructor
			// with the same arguments.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/developer/filepicker/model/DialogProperties;)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Lcom/developer/filepicker/model/DialogProperties;)V", this, __args);
			// Keeps properties reachable until the Java constructor has returned, so its handle
			// stays valid during the call.
			GC.KeepAlive (properties);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.utils']/class[@name='ExtensionFilter']/method[@name='accept' and count(parameter)=1 and parameter[1][@type='java.io.File']]"
		[Register ("accept", "(Ljava/io/File;)Z", "GetAccept_Ljava_io_File_Handler")]
		public virtual unsafe bool Accept (global::Java.IO.File? file)
		{
			// The member key combines the Java method name with its JNI signature.
			const string __id = "accept.(Ljava/io/File;)Z";

			var __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((file == null) ? IntPtr.Zero : ((global::Java.Lang.Object) file).Handle);
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			// Keeps file alive until the Java call using its handle has finished.
			GC.KeepAlive (file);
			return __rm;
		}

		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/developer/filepicker/utils/ExtensionFilter", typeof (ExtensionFilter));
	}
}
