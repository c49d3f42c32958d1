/*
 * Wraps a Java DialogProperties object so managed code can read and write its six instance fields
 * directly. Each property looks up its field by name and JNI type signature through the shared
 * static _members table and reads or writes that field on this instance's Java peer. Object-typed
 * fields come back as managed wrappers that take over the returned local reference. Setters turn
 * the managed value into a temporary local reference, store it, then release it. The public
 * constructor creates a new Java instance, and the protected one wraps an existing reference.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

using Java.IO;

namespace Developer.FilePicker.Models
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='DialogProperties']"
	[global::Android.Runtime.Register ("com/developer/filepicker/model/DialogProperties", DoNotGenerateAcw=true)]
	public class DialogProperties : global::Java.Lang.Object {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='DialogProperties']/field[@name='error_dir']"
		[Register ("error_dir")]
		public global::Java.IO.File ErrorDir {
			get {
				// The lookup string is the field name plus its JNI type, here java.io.File.
				// TransferLocalRef hands the local reference from the read to the returned
				// wrapper, so it is not leaked.
				return global::Java.Lang.Object.GetObject<global::Java.IO.File> (_members.InstanceFields.GetObjectValue ("error_dir.Ljava/io/File;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// The local reference exists only to pass the value to SetValue. Deleting it in
				// finally does not clear the field, and it frees the reference even when SetValue
				// throws.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("error_dir.Ljava/io/File;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='DialogProperties']/field[@name='extensions']"
		[Register ("extensions")]
		public global::System.Collections.Generic.IList<string> Extensions {
			get {
				// The field holds a Java String[]. FromJniHandle exposes that array as an
				// IList<string> and takes ownership of the local reference.
				return global::Android.Runtime.JavaArray<string>.FromJniHandle (_members.InstanceFields.GetObjectValue ("extensions.[Ljava/lang/String;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// The managed list is first turned into a Java String[] local reference, which is
				// then stored in the field.
				IntPtr native_value = JavaArray<string>.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("extensions.[Ljava/lang/String;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='DialogProperties']/field[@name='offset']"
		[Register ("offset")]
		public global::Java.IO.File Offset {
			get {
				return global::Java.Lang.Object.GetObject<global::Java.IO.File> (_members.InstanceFields.GetObjectValue ("offset.Ljava/io/File;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("offset.Ljava/io/File;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='DialogProperties']/field[@name='root']"
		[Register ("root")]
		public global::Java.IO.File Root {
			get {
				return global::Java.Lang.Object.GetObject<global::Java.IO.File> (_members.InstanceFields.GetObjectValue ("root.Ljava/io/File;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("root.Ljava/io/File;", this, new JniObjectReference (native_value));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='DialogProperties']/field[@name='selection_mode']"
		[Register ("selection_mode")]
		public int SelectionMode {
			get {
				// A primitive int field has no reference to manage, so the value is read and
				// written with no cleanup step.
				return _members.InstanceFields.GetInt32Value ("selection_mode.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("selection_mode.I", this, value);
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='DialogProperties']/field[@name='selection_type']"
		[Register ("selection_type")]
		public int SelectionType {
			get {
				return _members.InstanceFields.GetInt32Value ("selection_type.I", this);
			}
			set {
				_members.InstanceFields.SetValue ("selection_type.I", this, value);
			}
		}

		/// <summary>
		/// One member table for the whole class, keyed by its Java class name. Every field access,
		/// class_ref and the constructor resolve through it.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/developer/filepicker/model/DialogProperties", typeof (DialogProperties));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType give the Java.Lang.Object base this class's Java class
		/// and managed type for member dispatch.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java reference instead of creating an object. Transfer says whether
		/// this wrapper takes ownership of that reference.
		/// </summary>
		protected DialogProperties (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.developer.filepicker.model']/class[@name='DialogProperties']/constructor[@name='DialogProperties' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe DialogProperties () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java peer is already attached to this wrapper, return without creating a second
			// Java object.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// StartCreateInstance obtains the Java object for the runtime type, and SetHandle
				// binds it to this wrapper and takes over the local reference.
				// FinishCreateInstance then completes construction with the ()V signature. The
				// binding sits between the two calls, so the wrapper is attached before
				// construction finishes.
				JniObjectReference open_jni_peer = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (open_jni_peer.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

	}
}
