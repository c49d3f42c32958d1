/*
 * Binds the Java FileListItem model: one entry of the file list, with a file name, a location, a
 * directory flag, a marked flag, a long time value and a compareTo ordering. Each property getter
 * and setter calls the matching Java accessor by its "name.signature" id through _members, and no
 * value is stored on the managed side. Each n_ method is the way back in, letting Java read or
 * write a property through a managed override. Strings cross JNI as local references released once
 * converted, while bool and long values pass directly, and the untyped CompareTo from
 * Java.Lang.IComparable forwards to the typed one.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Lang;

namespace Developer.FilePicker.Models
{
    [global::Android.Runtime.Register ("com/developer/filepicker/model/FileListItem", DoNotGenerateAcw=true)]
    public class FileListItem : global::Java.Lang.Object, global::Java.Lang.IComparable {
        [global::Android.Runtime.Register (".ctor", "()V", "")]
        public unsafe FileListItem () : base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
        {
            // A handle already in place means this object wraps an existing Java item, so no new
            // one is made.
            if (Handle != global::System.IntPtr.Zero)
                return;

            // GetType() lets a managed subclass create its own Java type, and binding the handle
            // before FinishCreateInstance lets callbacks made during Java construction reach this
            // object.
            var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
            SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
        }

        /// <summary>
        /// Each callback delegate is kept in its own static field and built only once, when the
        /// runtime first asks for it.
        /// </summary>
        static Delegate cb_isDirectory;
#pragma warning disable 0169
        static Delegate GetIsDirectoryHandler ()
        {
            if (cb_isDirectory == null)
                cb_isDirectory = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsDirectory);
            return cb_isDirectory;
        }
#pragma warning restore 0169

        /// <summary>
        /// Java-to-managed path for isDirectory: the this reference is borrowed, and Directory is
        /// read virtually so a managed override gives the answer.
        /// </summary>
        static bool n_IsDirectory (IntPtr jnienv, IntPtr native__this)
        {
            global::Developer.FilePicker.Models.FileListItem __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.Directory;
        }

        static Delegate cb_setDirectory_Z;
#pragma warning disable 0169
        static Delegate GetSetDirectory_ZHandler ()
        {
            if (cb_setDirectory_Z == null)
                cb_setDirectory_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetDirectory_Z);
            return cb_setDirectory_Z;
        }

        /// <summary>
        /// Maps isDirectory and setDirectory; every read is a fresh JNI call, so a change made on
        /// the Java side is seen at once.
        /// </summary>
        public virtual unsafe bool Directory {
            [global::Android.Runtime.Register ("isDirectory", "()Z", "GetIsDirectoryHandler")]
            get {
                const string __id = "isDirectory.()Z";
                
                try {
                    // For a managed subclass this calls the Java isDirectory of this class
                    // directly, so base.Directory inside an override does not loop back into it.
                    var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
                    return __rm;
                } finally {
                }
            }
            [global::Android.Runtime.Register ("setDirectory", "(Z)V", "GetSetDirectory_ZHandler")]
            set {
                const string __id = "setDirectory.(Z)V";
                
                try {
                    global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                    // A bool needs no JNI reference, which is why the finally block has nothing to
                    // release.
                    __args [0] = new global::Java.Interop.JniArgumentValue (value);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                }
            }
        }
#pragma warning restore 0169

        static void n_SetDirectory_Z (IntPtr jnienv, IntPtr native__this, bool directory)
        {
            global::Developer.FilePicker.Models.FileListItem __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Assigning through the virtual setter lets a managed override observe writes that
            // come from Java.
            __this.Directory = directory;
        }

        static Delegate cb_getFilename;
#pragma warning disable 0169
        static Delegate GetGetFilenameHandler ()
        {
            if (cb_getFilename == null)
                cb_getFilename = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetFilename);
            return cb_getFilename;
        }
#pragma warning restore 0169

        static IntPtr n_GetFilename (IntPtr jnienv, IntPtr native__this)
        {
            global::Developer.FilePicker.Models.FileListItem __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // NewString makes a new Java string local reference that is returned to, and then
            // owned by, the JNI caller.
            return JNIEnv.NewString (__this.Filename);
        }

        static Delegate cb_setFilename_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetSetFilename_Ljava_lang_String_Handler ()
        {
            if (cb_setFilename_Ljava_lang_String_ == null)
                cb_setFilename_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetFilename_Ljava_lang_String_);
            return cb_setFilename_Ljava_lang_String_;
        }

        public virtual unsafe string Filename {
            // Maps getFilename and setFilename; each get builds a new .NET string from the Java
            // result.
            [global::Android.Runtime.Register ("getFilename", "()Ljava/lang/String;", "GetGetFilenameHandler")]
            get {
                const string __id = "getFilename.()Ljava/lang/String;";
                
                try {
                    var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                    // TransferLocalRef makes GetString release the returned local reference once
                    // the text is converted.
                    return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }
            [global::Android.Runtime.Register ("setFilename", "(Ljava/lang/String;)V", "GetSetFilename_Ljava_lang_String_Handler")]
            set {
                const string __id = "setFilename.(Ljava/lang/String;)V";
                // The Java string is made before the try so the finally block can always delete
                // it, even when the Java setter throws.
                IntPtr native_value = JNIEnv.NewString (value);
                try {
                    global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                    __args [0] = new global::Java.Interop.JniArgumentValue (native_value);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    // Java already received the string during the call, so this local reference
                    // can be released here.
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }
#pragma warning restore 0169

        static void n_SetFilename_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_filename)
        {
            global::Developer.FilePicker.Models.FileListItem __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The argument reference belongs to the JNI caller, so it is converted with
            // DoNotTransfer and not released here.
            string filename = JNIEnv.GetString (native_filename, JniHandleOwnership.DoNotTransfer);
            __this.Filename = filename;
        }

        static Delegate cb_getLocation;
#pragma warning disable 0169
        static Delegate GetGetLocationHandler ()
        {
            if (cb_getLocation == null)
                cb_getLocation = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetLocation);
            return cb_getLocation;
        }
#pragma warning restore 0169

        static IntPtr n_GetLocation (IntPtr jnienv, IntPtr native__this)
        {
            global::Developer.FilePicker.Models.FileListItem __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Location is read through the virtual getter and handed to Java as a new string
            // reference owned by the caller.
            return JNIEnv.NewString (__this.Location);
        }

        static Delegate cb_setLocation_Ljava_lang_String_;
#pragma warning disable 0169
        static Delegate GetSetLocation_Ljava_lang_String_Handler ()
        {
            if (cb_setLocation_Ljava_lang_String_ == null)
                cb_setLocation_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetLocation_Ljava_lang_String_);
            return cb_setLocation_Ljava_lang_String_;
        }

        public virtual unsafe string Location {
            // Maps getLocation and setLocation with the same string handling as Filename: a fresh
            // string on each get, and a temporary Java string freed after each set.
            [global::Android.Runtime.Register ("getLocation", "()Ljava/lang/String;", "GetGetLocationHandler")]
            get {
                const string __id = "getLocation.()Ljava/lang/String;";
                
                try {
                    var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
                    return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                }
            }
            [global::Android.Runtime.Register ("setLocation", "(Ljava/lang/String;)V", "GetSetLocation_Ljava_lang_String_Handler")]
            set {
                const string __id = "setLocation.(Ljava/lang/String;)V";
                // Same order as in the Filename setter: create, pass inside try, delete in
                // finally.
                IntPtr native_value = JNIEnv.NewString (value);
                try {
                    global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                    __args [0] = new global::Java.Interop.JniArgumentValue (native_value);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                    JNIEnv.DeleteLocalRef (native_value);
                }
            }
        }
#pragma warning restore 0169

        static void n_SetLocation_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_location)
        {
            global::Developer.FilePicker.Models.FileListItem __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Converts the borrowed Java string before routing it through the virtual Location
            // setter.
            string location = JNIEnv.GetString (native_location, JniHandleOwnership.DoNotTransfer);
            __this.Location = location;
        }

        static Delegate cb_isMarked;
#pragma warning disable 0169
        static Delegate GetIsMarkedHandler ()
        {
            if (cb_isMarked == null)
                cb_isMarked = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsMarked);
            return cb_isMarked;
        }
#pragma warning restore 0169

        static bool n_IsMarked (IntPtr jnienv, IntPtr native__this)
        {
            global::Developer.FilePicker.Models.FileListItem __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Reading Marked virtually lets a managed override answer Java's isMarked.
            return __this.Marked;
        }

        static Delegate cb_setMarked_Z;
#pragma warning disable 0169
        static Delegate GetSetMarked_ZHandler ()
        {
            if (cb_setMarked_Z == null)
                cb_setMarked_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetMarked_Z);
            return cb_setMarked_Z;
        }

        public virtual unsafe bool Marked {
            // Maps isMarked and setMarked; the flag lives only in the Java object, so every read
            // and write is a JNI call.
            [global::Android.Runtime.Register ("isMarked", "()Z", "GetIsMarkedHandler")]
            get {
                const string __id = "isMarked.()Z";
                
                try {
                    var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
                    return __rm;
                } finally {
                }
            }
            [global::Android.Runtime.Register ("setMarked", "(Z)V", "GetSetMarked_ZHandler")]
            set {
                const string __id = "setMarked.(Z)V";
                
                try {
                    global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                    __args [0] = new global::Java.Interop.JniArgumentValue (value);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                }
            }
        }
#pragma warning restore 0169

        static void n_SetMarked_Z (IntPtr jnienv, IntPtr native__this, bool marked)
        {
            global::Developer.FilePicker.Models.FileListItem __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // A setMarked call from Java passes through the virtual setter, so a managed override
            // sees each change.
            __this.Marked = marked;
        }

        static Delegate cb_getTime;
#pragma warning disable 0169
        static Delegate GetGetTimeHandler ()
        {
            if (cb_getTime == null)
                cb_getTime = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, long>) n_GetTime);
            return cb_getTime;
        }
#pragma warning restore 0169

        static long n_GetTime (IntPtr jnienv, IntPtr native__this)
        {
            global::Developer.FilePicker.Models.FileListItem __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The long reaches Java unchanged; the unit of Time is not set by this code.
            return __this.Time;
        }

        static Delegate cb_setTime_J;
#pragma warning disable 0169
        static Delegate GetSetTime_JHandler ()
        {
            if (cb_setTime_J == null)
                cb_setTime_J = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, long>) n_SetTime_J);
            return cb_setTime_J;
        }

        public virtual unsafe long Time {
            // Maps getTime and setTime as a 64-bit JNI long (signature letter J); values pass both
            // ways without conversion.
            [global::Android.Runtime.Register ("getTime", "()J", "GetGetTimeHandler")]
            get {
                const string __id = "getTime.()J";
                
                try {
                    var __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, null);
                    return __rm;
                } finally {
                }
            }
            [global::Android.Runtime.Register ("setTime", "(J)V", "GetSetTime_JHandler")]
            set {
                const string __id = "setTime.(J)V";
                
                try {
                    // The long goes by value in a single argument slot, so no reference needs
                    // releasing afterwards.
                    global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                    __args [0] = new global::Java.Interop.JniArgumentValue (value);
                    _members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
                } finally {
                }
            }
        }
#pragma warning restore 0169

        static void n_SetTime_J (IntPtr jnienv, IntPtr native__this, long time)
        {
            global::Developer.FilePicker.Models.FileListItem __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Java's setTime is routed through the virtual setter so a managed override can act on
            // it.
            __this.Time = time;
        }

        static Delegate cb_compareTo_Lcom_developer_filepicker_model_FileListItem_;
#pragma warning disable 0169
        static Delegate GetCompareTo_Lcom_developer_filepicker_model_FileListItem_Handler ()
        {
            if (cb_compareTo_Lcom_developer_filepicker_model_FileListItem_ == null)
                cb_compareTo_Lcom_developer_filepicker_model_FileListItem_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int>) n_CompareTo_Lcom_developer_filepicker_model_FileListItem_);
            return cb_compareTo_Lcom_developer_filepicker_model_FileListItem_;
        }

        [global::Android.Runtime.Register ("compareTo", "(Lcom/developer/filepicker/model/FileListItem;)I", "GetCompareTo_Lcom_developer_filepicker_model_FileListItem_Handler")]
        public virtual unsafe int CompareTo (global::Developer.FilePicker.Models.FileListItem fileListItem)
        {
            const string __id = "compareTo.(Lcom/developer/filepicker/model/FileListItem;)I";
            
            try {
                global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
                __args [0] = new global::Java.Interop.JniArgumentValue ((fileListItem == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) fileListItem).Handle);
                var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, __args);
                return __rm;
            } finally {
                // Keeps the other item's wrapper, and so its Java reference, alive until the Java
                // call has returned.
                GC.KeepAlive (fileListItem);
            }
        }
#pragma warning restore 0169

        static int n_CompareTo_Lcom_developer_filepicker_model_FileListItem_ (IntPtr jnienv, IntPtr native__this, IntPtr native_fileListItem)
        {
            global::Developer.FilePicker.Models.FileListItem __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Both this and the argument are borrowed references, wrapped as FileListItem peers
            // before the typed CompareTo runs.
            global::Developer.FilePicker.Models.FileListItem fileListItem = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Models.FileListItem> (native_fileListItem, JniHandleOwnership.DoNotTransfer);
            return __this.CompareTo (fileListItem);
        }

        /// <summary>
        /// Lookup table used by every accessor and by CompareTo; its ids must match the Register
        /// signatures exactly, or the method lookup fails.
        /// </summary>
        internal static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/developer/filepicker/model/FileListItem", typeof (FileListItem));

        public int CompareTo (global::Java.Lang.Object o)
        {
            return CompareTo ((global::Developer.FilePicker.Models.FileListItem) o);
        }

        /// <summary>
        /// Handle of the Java FileListItem class, read from _members.
        /// </summary>
        internal static IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// Gives the Java.Lang.Object machinery this class's member table.
        /// </summary>
        public override global::Java.Interop.JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType report this class's Java class and managed type to
        /// Java.Lang.Object.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override global::System.Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Wraps an existing Java item without creating a new one; transfer says whether the
        /// reference is taken over or only borrowed.
        /// </summary>
        protected FileListItem (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
    }
}
