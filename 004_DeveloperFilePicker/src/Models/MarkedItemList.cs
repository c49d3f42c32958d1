/*
 * Exposes the Java MarkedItemList selection store to managed code through static calls. Because
 * those methods are static, whatever they track is held by the Java class, not by any wrapper
 * instance. Items go in as FileListItem wrappers through AddSelectedItem or AddSingleFile, and
 * they are checked or removed by a string key through HasItem and RemoveSelectedItem. FileCount,
 * GetSelectedPaths and ClearSelectionList read or reset the whole set. Each call passes its
 * arguments as JNI values through the shared _members table and releases, in finally, any local
 * reference it created.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Developer.FilePicker.Models
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='MarkedItemList']"
	[global::Android.Runtime.Register ("com/developer/filepicker/model/MarkedItemList", DoNotGenerateAcw=true)]
	public class MarkedItemList : global::Java.Lang.Object {

		/// <summary>
		/// Member table for the Java class. The static methods, FileCount and the constructor all
		/// resolve through it.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/developer/filepicker/model/MarkedItemList", typeof (MarkedItemList));

		internal static IntPtr class_ref {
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
		/// Wraps an existing Java reference. Transfer says whether the wrapper takes ownership of
		/// it.
		/// </summary>
		protected MarkedItemList (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='MarkedItemList']/constructor[@name='MarkedItemList' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe MarkedItemList () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Return early when a Java peer is already attached, so no second Java object is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Uses the same start, bind and finish order as DialogProperties. The Java object
				// is obtained for the runtime type, bound to this wrapper with ownership of the
				// local reference, and then finished with ()V.
				JniObjectReference open_jni_peer = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (open_jni_peer.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		public static unsafe int FileCount {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='MarkedItemList']/method[@name='getFileCount' and count(parameter)=0]"
			[Register ("getFileCount", "()I", "GetGetFileCountHandler")]
			get {
				try {
					// This is a static call with no arguments, so null is passed as the argument
					// block. Each read asks Java again, because no count is stored on the managed
					// side.
					return _members.StaticMethods.InvokeInt32Method ("getFileCount.()I", null);
				} finally {
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='MarkedItemList']/method[@name='addSelectedItem' and count(parameter)=1 and parameter[1][@type='com.developer.filepicker.model.FileListItem']]"
		[Register ("addSelectedItem", "(Lcom/developer/filepicker/model/FileListItem;)V", "")]
		public static unsafe void AddSelectedItem (global::Developer.FilePicker.Models.FileListItem item)
		{
			try {
				// A single argument slot on the stack, valid only for the duration of this call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The item's existing handle is passed as is, and a null item becomes a null Java
				// reference. No new reference is created, so there is nothing to delete
				// afterwards.
				__args [0] = new JniArgumentValue (item == null ? IntPtr.Zero : item.Handle);
				_members.StaticMethods.InvokeVoidMethod ("addSelectedItem.(Lcom/developer/filepicker/model/FileListItem;)V", __args);
			} finally {
				// Keeps the managed wrapper reachable until the Java call returns, so its
				// finalizer cannot release the handle while Java is still reading it.
				GC.KeepAlive (item);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='MarkedItemList']/method[@name='addSingleFile' and count(parameter)=1 and parameter[1][@type='com.developer.filepicker.model.FileListItem']]"
		[Register ("addSingleFile", "(Lcom/developer/filepicker/model/FileListItem;)V", "")]
		public static unsafe void AddSingleFile (global::Developer.FilePicker.Models.FileListItem item)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Argument handling matches AddSelectedItem. Only the Java method that is called
				// differs.
				__args [0] = new JniArgumentValue (item == null ? IntPtr.Zero : item.Handle);
				_members.StaticMethods.InvokeVoidMethod ("addSingleFile.(Lcom/developer/filepicker/model/FileListItem;)V", __args);
			} finally {
				GC.KeepAlive (item);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='MarkedItemList']/method[@name='clearSelectionList' and count(parameter)=0]"
		[Register ("clearSelectionList", "()V", "")]
		public static unsafe void ClearSelectionList ()
		{
			try {
				// Takes no parameters, so a null argument block is passed to the static
				// clearSelectionList.
				_members.StaticMethods.InvokeVoidMethod ("clearSelectionList.()V", null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='MarkedItemList']/method[@name='getSelectedPaths' and count(parameter)=0]"
		[Register ("getSelectedPaths", "()[Ljava/lang/String;", "")]
		public static unsafe string[] GetSelectedPaths ()
		{
			try {
				// InvokeObjectMethod returns a local reference to a Java String[]. GetArray turns
				// it into a managed array of typeof(string) and, through TransferLocalRef,
				// releases that reference. The result is then cast to string[].
				return (string[]) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("getSelectedPaths.()[Ljava/lang/String;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (string));
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='MarkedItemList']/method[@name='hasItem' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("hasItem", "(Ljava/lang/String;)Z", "")]
		public static unsafe bool HasItem (string key)
		{
			// The key becomes a new Java string local reference. The finally block deletes it
			// whether or not the call throws, so each lookup leaves no reference behind.
			IntPtr native_key = JNIEnv.NewString (key);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_key);
				bool __ret = _members.StaticMethods.InvokeBooleanMethod ("hasItem.(Ljava/lang/String;)Z", __args);
				return __ret;
			} finally {
				JNIEnv.DeleteLocalRef (native_key);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='MarkedItemList']/method[@name='removeSelectedItem' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("removeSelectedItem", "(Ljava/lang/String;)V", "")]
		public static unsafe void RemoveSelectedItem (string key)
		{
			// Same key handling as HasItem: a temporary Java string that lives only for this call.
			IntPtr native_key = JNIEnv.NewString (key);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_key);
				_members.StaticMethods.InvokeVoidMethod ("removeSelectedItem.(Ljava/lang/String;)V", __args);
			} finally {
				// Freed in finally, so a failing removal still releases the key's local reference.
				JNIEnv.DeleteLocalRef (native_key);
			}
		}

	}
}
