/*
 * Managed surface for a Java utility class with two static calls: a storage permission check that
 * takes a Context, and a file-list builder. Both resolve their Java method through
 * _members.StaticMethods by name and signature. PrepareFileListEntries turns the managed list into
 * a temporary Java list and passes it along with a directory File and an ExtensionFilter. It
 * returns the resulting Java ArrayList as a managed IList, and frees the temporary list in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;


namespace Developer.FilePicker.Utils {

	/// <java-name>
	/// com/developer/filepicker/utils/Utility
	/// </java-name>
	[global::Android.Runtime.Register ("com/developer/filepicker/utils/Utility", DoNotGenerateAcw=true)]
	public class Utility : global::Java.Lang.Object {

		/// <summary>
		/// The class reference resolved once by _members and shared by all static calls.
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
		/// Wraps an existing Java Utility object without creating one.
		/// </summary>
		protected Utility (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.developer.filepicker.utils']/class[@name='Utility']/constructor[@name='Utility' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe Utility () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// An instance that already has a handle, as when it is created from Java, skips
			// creating another Java object.
			if (Handle != IntPtr.Zero)
				return;

			// No arguments are needed for the no-argument constructor, so null is passed for the
			// argument array.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.utils']/class[@name='Utility']/method[@name='checkStorageAccessPermissions' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("checkStorageAccessPermissions", "(Landroid/content/Context;)Z", "")]
		public static unsafe bool CheckStorageAccessPermissions (global::Android.Content.Context? context)
		{
			// The key pairs the Java name with the signature taking a Context and returning a
			// boolean.
			const string __id = "checkStorageAccessPermissions.(Landroid/content/Context;)Z";

			var __args = stackalloc JniArgumentValue [1];
			// A null context is sent to Java as a null reference.
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);
			// Holds context until the Java call returns, so its handle is not released mid-call.
			GC.KeepAlive (context);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.utils']/class[@name='Utility']/method[@name='prepareFileListEntries' and count(parameter)=3 and parameter[1][@type='java.util.ArrayList'] and parameter[2][@type='java.io.File'] and parameter[3][@type='com.developer.filepicker.utils.ExtensionFilter']]"
		[Register ("prepareFileListEntries", "(Ljava/util/ArrayList;Ljava/io/File;Lcom/developer/filepicker/utils/ExtensionFilter;)Ljava/util/ArrayList;", "")]
		public static unsafe global::System.Collections.Generic.IList<global::Developer.FilePicker.Models.FileListItem>? PrepareFileListEntries (global::System.Collections.Generic.IList<global::Developer.FilePicker.Models.FileListItem>? internalList, global::Java.IO.File? inter, global::Developer.FilePicker.Utils.ExtensionFilter? filter)
		{
			const string __id = "prepareFileListEntries.(Ljava/util/ArrayList;Ljava/io/File;Lcom/developer/filepicker/utils/ExtensionFilter;)Ljava/util/ArrayList;";
			// This creates a local JNI reference for the list argument. The finally block frees it
			// whether the call returns or throws.
			IntPtr native_internalList = global::Android.Runtime.JavaList<global::Developer.FilePicker.Models.FileListItem>.ToLocalJniHandle (internalList);
			try {
				var __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_internalList);
				// Null inter or filter are passed to Java as null references.
				__args [1] = new JniArgumentValue ((inter == null) ? IntPtr.Zero : ((global::Java.Lang.Object) inter).Handle);
				__args [2] = new JniArgumentValue ((filter == null) ? IntPtr.Zero : filter.Handle);
			var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
			// TransferLocalRef hands the local reference of the returned ArrayList to the managed
			// wrapper, which then owns it.
			return global::Android.Runtime.JavaList<global::Developer.FilePicker.Models.FileListItem>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Frees the temporary list reference created for the argument. The KeepAlive calls
				// keep all three arguments reachable until the Java call is over.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_internalList);
				GC.KeepAlive (internalList);
				GC.KeepAlive (inter);
				GC.KeepAlive (filter);
			}
		}

		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/developer/filepicker/utils/Utility", typeof (Utility));
	}
}
