/*
 * Binds a Java list adapter over FileListItem entries, so managed code can build it and call its
 * count, item, item id, view and listener methods through JNI. Each managed member packs its
 * arguments into JniArgumentValue slots and invokes the Java method by a "name.signature" id
 * through the shared _members table. Each n_ method is the way back: Java calls it with raw
 * handles, it finds the managed peer and calls the virtual member, so an override in a managed
 * subclass runs. The Get…Handler methods named in the Register attributes build those callback
 * delegates on first use and cache them.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;
using Android.Content;
using Android.Widget;
using Java.Lang;
using Java.Util;
using Developer.FilePicker.Models;
using Developer.FilePicker.Controllers;

namespace Developer.FilePicker.Controllers.Adapters
{
    /// <summary>
    /// Maps this type to the named Java class; DoNotGenerateAcw tells the build not to emit a Java
    /// callable wrapper for it, because the Java class already exists.
    /// </summary>
    [global::Android.Runtime.Register ("com/developer/filepicker/controller/adapters/FileListAdapter", DoNotGenerateAcw=true)]
    public class FileListAdapter : global::Android.Widget.BaseAdapter {
        /// <summary>
        /// Creates a new Java adapter from the list, context and properties; a null context or
        /// properties reaches Java as a null reference.
        /// </summary>
        [global::Android.Runtime.Register (".ctor", "(Ljava/util/ArrayList;Landroid/content/Context;Lcom/developer/filepicker/model/DialogProperties;)V", "")]
        public unsafe FileListAdapter (global::System.Collections.Generic.IList<global::Developer.FilePicker.Models.FileListItem> listItem, global::Android.Content.Context context, global::Developer.FilePicker.Models.DialogProperties properties)
			: base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// If the base constructor already left a Java handle in place, this object is bound to
			// an existing Java instance, and creating a second one would orphan it, so
			// construction stops here.
			if (Handle != global::System.IntPtr.Zero)
				return;

			// The managed list is turned into a Java list local reference owned by this
			// constructor; the finally block releases it whether or not construction succeeds.
			global::System.IntPtr native_listItem = global::Android.Runtime.JavaList<global::Developer.FilePicker.Models.FileListItem>.ToLocalJniHandle (listItem);
			try {
				// The three argument slots live on the stack and are only valid for the calls
				// inside this try block.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (native_listItem);
				__args [1] = new global::Java.Interop.JniArgumentValue ((context == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				__args [2] = new global::Java.Interop.JniArgumentValue ((properties == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) properties).Handle);
				// GetType() rather than the declared type is passed so that, for a managed
				// subclass, the Java object is created for that subclass's Java type.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/util/ArrayList;Landroid/content/Context;Lcom/developer/filepicker/model/DialogProperties;)V", GetType (), __args);
				// The peer is bound to the new handle before FinishCreateInstance completes
				// construction, so a callback from the Java constructor into an overridden member
				// can already find this managed object.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/util/ArrayList;Landroid/content/Context;Lcom/developer/filepicker/model/DialogProperties;)V", this, __args);
			} finally {
				// Releases only the temporary list reference; the adapter's own reference was
				// taken over by SetHandle.
				JNIEnv.DeleteLocalRef (native_listItem);
				// KeepAlive stops the collector from finalizing these wrappers, and with them
				// their Java references, before the JNI calls above have used their handles.
				GC.KeepAlive (listItem);
				GC.KeepAlive (context);
				GC.KeepAlive (properties);
			}
		}

		/// <summary>
		/// Cached callback delegate for getCount; null until GetGetCountHandler first runs, then
		/// reused for every later registration.
		/// </summary>
		static Delegate cb_getCount;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on Count's getter; the runtime calls it when it
		/// registers native methods for a managed subclass that overrides Count.
		/// </summary>
		static Delegate GetGetCountHandler ()
		{
			if (cb_getCount == null)
				cb_getCount = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetCount);
			return cb_getCount;
		}

		public override unsafe int Count {
			[global::Android.Runtime.Register ("getCount", "()I", "GetGetCountHandler")]
			get {
				const string __id = "getCount.()I";
				
				try {
					// When this is a managed subclass, the call goes to this class's Java getCount
					// rather than back into the managed override, so an override that reads
					// base.Count does not recurse.
					var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}
#pragma warning restore 0169

		/// <summary>
		/// Java-to-managed entry for getCount; the this reference belongs to the JNI caller, hence
		/// DoNotTransfer, and reading the virtual Count lets a managed override supply the value.
		/// </summary>
		static int n_GetCount (IntPtr jnienv, IntPtr native__this)
		{
			global::Developer.FilePicker.Controllers.Adapters.FileListAdapter __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Controllers.Adapters.FileListAdapter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Count;
		}

		static Delegate cb_getItem_I;
#pragma warning disable 0169
		static Delegate GetGetItem_IHandler ()
		{
			if (cb_getItem_I == null)
				cb_getItem_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetItem_I);
			return cb_getItem_I;
		}

		[global::Android.Runtime.Register ("getItem", "(I)Ljava/lang/Object;", "GetGetItem_IHandler")]
		public override unsafe global::Java.Lang.Object GetItem (int i)
		{
			const string __id = "getItem.(I)Ljava/lang/Object;";
			
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (i);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// TransferLocalRef hands the returned local reference to the new wrapper, which
				// then owns and releases it.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
#pragma warning restore 0169

		static IntPtr n_GetItem_I (IntPtr jnienv, IntPtr native__this, int i)
		{
			global::Developer.FilePicker.Controllers.Adapters.FileListAdapter __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Controllers.Adapters.FileListAdapter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle makes a fresh local reference to the returned object for Java,
			// which the JNI caller then owns.
			return JNIEnv.ToLocalJniHandle (__this.GetItem (i));
		}

		static Delegate cb_getItemId_I;
#pragma warning disable 0169
		static Delegate GetGetItemId_IHandler ()
		{
			if (cb_getItemId_I == null)
				cb_getItemId_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, long>) n_GetItemId_I);
			return cb_getItemId_I;
		}

		[global::Android.Runtime.Register ("getItemId", "(I)J", "GetGetItemId_IHandler")]
		public override unsafe long GetItemId (int i)
		{
			const string __id = "getItemId.(I)J";
			
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (i);
				var __rm = _members.InstanceMethods.InvokeVirtualInt64Method (__id, this, __args);
				return __rm;
			} finally {
			}
		}
#pragma warning restore 0169

		static long n_GetItemId_I (IntPtr jnienv, IntPtr native__this, int i)
		{
			global::Developer.FilePicker.Controllers.Adapters.FileListAdapter __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Controllers.Adapters.FileListAdapter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Calls the virtual GetItemId, so a managed override decides the id Java sees.
			return __this.GetItemId (i);
		}

		static Delegate cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_;
#pragma warning disable 0169
		static Delegate GetGetView_ILandroid_view_View_Landroid_view_ViewGroup_Handler ()
		{
			if (cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_ == null)
				cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr, IntPtr, IntPtr>) n_GetView_ILandroid_view_View_Landroid_view_ViewGroup_);
			return cb_getView_ILandroid_view_View_Landroid_view_ViewGroup_;
		}

		[global::Android.Runtime.Register ("getView", "(ILandroid/view/View;Landroid/view/ViewGroup;)Landroid/view/View;", "GetGetView_ILandroid_view_View_Landroid_view_ViewGroup_Handler")]
		public override unsafe global::Android.Views.View GetView (int i, global::Android.Views.View view, global::Android.Views.ViewGroup viewGroup)
		{
			const string __id = "getView.(ILandroid/view/View;Landroid/view/ViewGroup;)Landroid/view/View;";
			
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [3];
				__args [0] = new global::Java.Interop.JniArgumentValue (i);
				__args [1] = new global::Java.Interop.JniArgumentValue ((view == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) view).Handle);
				__args [2] = new global::Java.Interop.JniArgumentValue ((viewGroup == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) viewGroup).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The returned view's local reference is taken over by the wrapper through
				// TransferLocalRef.
				return global::Java.Lang.Object.GetObject<global::Android.Views.View> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Both argument wrappers stay alive until Java has returned from getView, so their
				// handles cannot be released mid-call.
				GC.KeepAlive (view);
				GC.KeepAlive (viewGroup);
			}
		}
#pragma warning restore 0169

		static IntPtr n_GetView_ILandroid_view_View_Landroid_view_ViewGroup_ (IntPtr jnienv, IntPtr native__this, int i, IntPtr native_view, IntPtr native_viewGroup)
		{
			global::Developer.FilePicker.Controllers.Adapters.FileListAdapter __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Controllers.Adapters.FileListAdapter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The view and parent handles are wrapped without taking ownership, since the JNI
			// caller still owns those references.
			global::Android.Views.View view = global::Java.Lang.Object.GetObject<global::Android.Views.View> (native_view, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.ViewGroup viewGroup = global::Java.Lang.Object.GetObject<global::Android.Views.ViewGroup> (native_viewGroup, JniHandleOwnership.DoNotTransfer);
			// The row returned by the managed GetView is given back to Java as a new local
			// reference.
			return JNIEnv.ToLocalJniHandle (__this.GetView (i, view, viewGroup));
		}

		/// <summary>
		/// Cached delegate for the listener setter callback, built once by the handler below.
		/// </summary>
		static Delegate cb_setNotifyItemCheckedListener_Lcom_developer_filepicker_controller_NotifyItemChecked_;
#pragma warning disable 0169
		static Delegate GetSetNotifyItemCheckedListener_Lcom_developer_filepicker_controller_NotifyItemChecked_Handler ()
		{
			if (cb_setNotifyItemCheckedListener_Lcom_developer_filepicker_controller_NotifyItemChecked_ == null)
				cb_setNotifyItemCheckedListener_Lcom_developer_filepicker_controller_NotifyItemChecked_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetNotifyItemCheckedListener_Lcom_developer_filepicker_controller_NotifyItemChecked_);
			return cb_setNotifyItemCheckedListener_Lcom_developer_filepicker_controller_NotifyItemChecked_;
		}

		[global::Android.Runtime.Register ("setNotifyItemCheckedListener", "(Lcom/developer/filepicker/controller/NotifyItemChecked;)V", "GetSetNotifyItemCheckedListener_Lcom_developer_filepicker_controller_NotifyItemChecked_Handler")]
		public virtual unsafe void SetNotifyItemCheckedListener (INotifyItemChecked notifyItemChecked)
		{
			const string __id = "setNotifyItemCheckedListener.(Lcom/developer/filepicker/controller/NotifyItemChecked;)V";
			
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// The explicit cast means any non-null listener must also derive from
				// Java.Lang.Object, otherwise it throws InvalidCastException before Java is
				// called.
				__args [0] = new global::Java.Interop.JniArgumentValue ((notifyItemChecked == null) ? global::System.IntPtr.Zero : ((global::Java.Lang.Object) notifyItemChecked).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Keeps the listener wrapper alive until the Java setter has received its handle.
				GC.KeepAlive (notifyItemChecked);
			}
		}
#pragma warning restore 0169

		static void n_SetNotifyItemCheckedListener_Lcom_developer_filepicker_controller_NotifyItemChecked_ (IntPtr jnienv, IntPtr native__this, IntPtr native_notifyItemChecked)
		{
			global::Developer.FilePicker.Controllers.Adapters.FileListAdapter __this = global::Java.Lang.Object.GetObject<global::Developer.FilePicker.Controllers.Adapters.FileListAdapter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The listener reference is borrowed from the JNI caller, so it is wrapped with
			// DoNotTransfer before the virtual setter runs.
			INotifyItemChecked notifyItemChecked = global::Java.Lang.Object.GetObject<INotifyItemChecked> (native_notifyItemChecked, JniHandleOwnership.DoNotTransfer);
			__this.SetNotifyItemCheckedListener (notifyItemChecked);
		}

		/// <summary>
		/// Lookup table for this Java class's constructors and methods, keyed by the
		/// "name.signature" ids used above; new hides BaseAdapter's table so calls here resolve
		/// against this class.
		/// </summary>
		internal static new readonly global::Java.Interop.JniPeerMembers  _members = new XAPeerMembers ("com/developer/filepicker/controller/adapters/FileListAdapter", typeof (FileListAdapter));

		/// <summary>
		/// Handle of the Java class itself, taken from the same table.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Points the Java.Lang.Object machinery at this class's member table instead of
		/// BaseAdapter's.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType report this class's Java class and managed type to
		/// Java.Lang.Object in place of BaseAdapter's.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java adapter without creating one; transfer says whether the given
		/// reference is taken over or only borrowed.
		/// </summary>
		protected FileListAdapter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
