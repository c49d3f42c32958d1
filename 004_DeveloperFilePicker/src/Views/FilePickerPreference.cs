/*
 * Managed peer of a Java preference that acts as its own click listener and file-selection
 * listener. The public virtual methods call into Java. Three static n_ callbacks carry Java calls
 * of onPreferenceClick, onSelectedFilePaths and setProperties into those managed methods, so
 * subclasses can override them. The three constructors match Preference's Context, Context with
 * attributes, and Context with attributes and style forms. Each constructor creates the Java
 * object only when no handle exists yet.
 */
using System;
using Android.Runtime;
using Java.Interop;


namespace Developer.FilePicker.Views {
	/// <java-name>
	/// com/developer/filepicker/view/FilePickerPreference
	/// </java-name>
	[global::Android.Runtime.Register ("com/developer/filepicker/view/FilePickerPreference", DoNotGenerateAcw=true)]
	public class FilePickerPreference : global::Android.Preferences.Preference, global::Android.Preferences.Preference.IOnPreferenceClickListener, global::Developer.FilePicker.Controllers.IDialogSelectionListener {

		/// <summary>
		/// The preference's Java class as resolved by _members, shared by all instances.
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
		/// Wraps an existing Java object without creating one.
		/// </summary>
		protected FilePickerPreference (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cached delegate for the click callback, created on first request.
		/// </summary>
		static Delegate? cb_onPreferenceClick_Landroid_preference_Preference_;
#pragma warning disable 0169
		static Delegate GetOnPreferenceClick_Landroid_preference_Preference_Handler ()
		{
			if (cb_onPreferenceClick_Landroid_preference_Preference_ == null)
				cb_onPreferenceClick_Landroid_preference_Preference_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_OnPreferenceClick_Landroid_preference_Preference_);
			return cb_onPreferenceClick_Landroid_preference_Preference_;
		}

		/// <summary>
		/// Resolves the Java this and the clicked preference without taking ownership of either
		/// handle. It returns the managed method's boolean to Java.
		/// </summary>
		static bool n_OnPreferenceClick_Landroid_preference_Preference_ (IntPtr jnienv, IntPtr native__this, IntPtr native_preference)
		{
			var __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Views.FilePickerPreference> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The preference is not null-asserted, so a Java null arrives as null.
			var preference = global::Java.Lang.Object.GetObject<global::Android.Preferences.Preference> (native_preference, JniHandleOwnership.DoNotTransfer);
			return __this.OnPreferenceClick (preference);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the selection callback, built once on first request.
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
		/// Converts the Java string array to a managed array and calls the managed handler. It then
		/// copies the elements back so replacements are visible to Java. For a Java array of three
		/// paths, the handler receives a string[3]; if it blanks files[2], the Java array's third
		/// element is blanked too. A null Java array gives a null files and skips the copy.
		/// </summary>
		static void n_OnSelectedFilePaths_arrayLjava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_files)
		{
			var __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Views.FilePickerPreference> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var files = (string[]?) global::Android.Runtime.JNIEnv.GetArray (native_files, JniHandleOwnership.DoNotTransfer, typeof (string));
			__this.OnSelectedFilePaths (files!);
			if (files != null)
				global::Android.Runtime.JNIEnv.CopyArray (files, native_files);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for the properties setter callback.
		/// </summary>
		static Delegate? cb_setProperties_Lcom_developer_filepicker_model_DialogProperties_;
#pragma warning disable 0169
		static Delegate GetSetProperties_Lcom_developer_filepicker_model_DialogProperties_Handler ()
		{
			if (cb_setProperties_Lcom_developer_filepicker_model_DialogProperties_ == null)
				cb_setProperties_Lcom_developer_filepicker_model_DialogProperties_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetProperties_Lcom_developer_filepicker_model_DialogProperties_);
			return cb_setProperties_Lcom_developer_filepicker_model_DialogProperties_;
		}

		/// <summary>
		/// A null properties from Java reaches SetProperties as null despite the null-forgiving
		/// operator.
		/// </summary>
		static void n_SetProperties_Lcom_developer_filepicker_model_DialogProperties_ (IntPtr jnienv, IntPtr native__this, IntPtr native_properties)
		{
			var __this = global::Java.Lang.Object.GetObject<Developer.FilePicker.Views.FilePickerPreference> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var properties = global::Java.Lang.Object.GetObject<Developer.FilePicker.Models.DialogProperties> (native_properties, JniHandleOwnership.DoNotTransfer);
			__this.SetProperties (properties!);
		}
#pragma warning restore 0169

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.developer.filepicker.view']/class[@name='FilePickerPreference']/constructor[@name='FilePickerPreference' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe FilePickerPreference (global::Android.Content.Context? context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// When the object is created from Java, the handle already exists and no second Java
			// instance is made.
			if (Handle != IntPtr.Zero)
				return;

			// A null context is sent to the Java constructor as a null reference.
			var __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			// The three steps must stay in this order: allocate the object for the runtime type,
			// bind the handle to this peer, then run the Java constructor.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			// Keeps context reachable until the Java constructor has used its handle.
			GC.KeepAlive (context);
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.developer.filepicker.view']/class[@name='FilePickerPreference']/constructor[@name='FilePickerPreference' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet']]"
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;)V", "")]
		public unsafe FilePickerPreference (global::Android.Content.Context? context, global::Android.Util.IAttributeSet? attrs) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same creation sequence as the single-argument constructor, with the attribute set as
			// a second argument.
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			// A null attrs is sent to Java as a null reference.
			__args [1] = new JniArgumentValue ((attrs == null) ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;)V", this, __args);
			// Both reference arguments are kept alive until the Java constructor returns.
			GC.KeepAlive (context);
			GC.KeepAlive (attrs);
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.developer.filepicker.view']/class[@name='FilePickerPreference']/constructor[@name='FilePickerPreference' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='android.util.AttributeSet'] and parameter[3][@type='int']]"
		[Register (".ctor", "(Landroid/content/Context;Landroid/util/AttributeSet;I)V", "")]
		public unsafe FilePickerPreference (global::Android.Content.Context? context, global::Android.Util.IAttributeSet? attrs, int defStyleAttr) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a Java object already backs this instance.
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [3];
			__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
			__args [1] = new JniArgumentValue ((attrs == null) ? IntPtr.Zero : ((global::Java.Lang.Object) attrs).Handle);
			// The style attribute is a plain int passed by value, so it needs no KeepAlive, unlike
			// context and attrs.
			__args [2] = new JniArgumentValue (defStyleAttr);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Landroid/util/AttributeSet;I)V", this, __args);
			GC.KeepAlive (context);
			GC.KeepAlive (attrs);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.view']/class[@name='FilePickerPreference']/method[@name='onPreferenceClick' and count(parameter)=1 and parameter[1][@type='android.preference.Preference']]"
		[Register ("onPreferenceClick", "(Landroid/preference/Preference;)Z", "GetOnPreferenceClick_Landroid_preference_Preference_Handler")]
		public virtual unsafe bool OnPreferenceClick (global::Android.Preferences.Preference? preference)
		{
			// The member key pairs onPreferenceClick with its signature taking a Preference and
			// returning a boolean.
			const string __id = "onPreferenceClick.(Landroid/preference/Preference;)Z";

			var __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((preference == null) ? IntPtr.Zero : ((global::Java.Lang.Object) preference).Handle);
			// Returns the boolean from the Java call unchanged.
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			GC.KeepAlive (preference);
			return __rm;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.view']/class[@name='FilePickerPreference']/method[@name='onSelectedFilePaths' and count(parameter)=1 and parameter[1][@type='java.lang.String[]']]"
		[Register ("onSelectedFilePaths", "([Ljava/lang/String;)V", "GetOnSelectedFilePaths_arrayLjava_lang_String_Handler")]
		public virtual unsafe void OnSelectedFilePaths (string[] files)
		{
			// The member key pairs onSelectedFilePaths with its string-array signature.
			const string __id = "onSelectedFilePaths.([Ljava/lang/String;)V";
			// Creates a Java copy of files for the call.
			var native_files = global::Android.Runtime.JNIEnv.NewArray (files);
			// The finally block copies elements back and frees the Java array even when the Java
			// call throws.
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_files);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Copy-back and release run only for a non-null managed array. Any element Java
				// changed is written into files.
				if (files != null) {
					global::Android.Runtime.JNIEnv.CopyArray (native_files, files);
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_files);
					GC.KeepAlive (files);
				}
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.view']/class[@name='FilePickerPreference']/method[@name='setProperties' and count(parameter)=1 and parameter[1][@type='com.developer.filepicker.model.DialogProperties']]"
		[Register ("setProperties", "(Lcom/developer/filepicker/model/DialogProperties;)V", "GetSetProperties_Lcom_developer_filepicker_model_DialogProperties_Handler")]
		public virtual unsafe void SetProperties (global::Developer.FilePicker.Models.DialogProperties? properties)
		{
			// The member key pairs setProperties with its DialogProperties signature.
			const string __id = "setProperties.(Lcom/developer/filepicker/model/DialogProperties;)V";

			var __args = stackalloc JniArgumentValue [1];
			// A null properties is passed to Java as a null reference.
			__args [0] = new JniArgumentValue ((properties == null) ? IntPtr.Zero : properties.Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// Keeps properties alive until the Java setter has returned.
			GC.KeepAlive (properties);
		}

		/// <summary>
		/// XAPeerMembers binds this type's Java class name to FilePickerPreference for method
		/// lookup and instance creation.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/developer/filepicker/view/FilePickerPreference", typeof (FilePickerPreference));
	}
}
