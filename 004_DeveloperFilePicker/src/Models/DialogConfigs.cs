/*
 * Exposes the file picker's Java configuration constants to managed code and binds the abstract
 * Java class that holds them. The constants are C# const values, so callers compile the values in
 * and must be rebuilt if one changes. DialogConfigsInvoker is the concrete type the runtime can
 * use to wrap a Java DialogConfigs object, because the abstract class itself cannot be
 * instantiated.
 */
using System;
using Android.Runtime;

namespace Developer.FilePicker.Models
{
    [global::Android.Runtime.Register ("com/developer/filepicker/model/DialogConfigs", DoNotGenerateAcw=true)]
    public abstract class DialogConfigs : global::Java.Lang.Object {
        /// <summary>
        /// Each constant is tied by its Register attribute to the named Java field; DefaultDir
        /// carries a leading separator while StorageDir does not, so the two cannot be swapped when
        /// building paths.
        /// </summary>
        [global::Android.Runtime.Register ("DEFAULT_DIR")]
        public const string DefaultDir = (string) "/mnt";

        [global::Android.Runtime.Register ("DIRECTORY_SEPERATOR")]
        public const string DirectorySeperator = (string) "/";

        /// <summary>
        /// DirSelect, FileSelect and FileAndDirSelect are three distinct selection kinds with the
        /// values 1, 0 and 2; compare against these names rather than the literal numbers.
        /// </summary>
        [global::Android.Runtime.Register ("DIR_SELECT")]
        public const int DirSelect = (int) 1;

        [global::Android.Runtime.Register ("FILE_AND_DIR_SELECT")]
        public const int FileAndDirSelect = (int) 2;

        [global::Android.Runtime.Register ("FILE_SELECT")]
        public const int FileSelect = (int) 0;

        /// <summary>
        /// MultiMode and SingleMode reuse the values 1 and 0 of DirSelect and FileSelect, so a mode
        /// and a selection kind cannot be told apart by value alone.
        /// </summary>
        [global::Android.Runtime.Register ("MULTI_MODE")]
        public const int MultiMode = (int) 1;

        [global::Android.Runtime.Register ("SINGLE_MODE")]
        public const int SingleMode = (int) 0;

        [global::Android.Runtime.Register ("STORAGE_DIR")]
        public const string StorageDir = (string) "mnt";

        /// <summary>
        /// Reachable only from a subclass since the class is abstract; GetType() makes the Java
        /// object for that subclass.
        /// </summary>
        [global::Android.Runtime.Register (".ctor", "()V", "")]
        public unsafe DialogConfigs () : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != global::System.IntPtr.Zero)
                return;

            var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
            SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
        }

        internal static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/developer/filepicker/model/DialogConfigs", typeof (DialogConfigs));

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

        protected DialogConfigs (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
    }
}

namespace Developer.FilePicker.Models {
    [global::Android.Runtime.Register ("com/developer/filepicker/model/DialogConfigs", DoNotGenerateAcw=true)]
    internal class DialogConfigsInvoker : DialogConfigs {
        public DialogConfigsInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}
        
        internal static new readonly global::Java.Interop.JniPeerMembers _members = new global::Java.Interop.JniPeerMembers ("com/developer/filepicker/model/DialogConfigs", typeof (DialogConfigsInvoker));

        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }
    }
}
