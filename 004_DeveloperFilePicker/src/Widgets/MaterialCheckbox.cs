using System;
using Android.Runtime;

namespace Developer.FilePicker.Widgets
{
	/// <summary>
	/// The library's check mark view (com.developer.filepicker.widget.MaterialCheckbox, a View).
	/// The binding names it only as the parameter of IOnCheckedChangeListener.OnCheckedChanged.
	/// </summary>
	[global::Android.Runtime.Register ("com/developer/filepicker/widget/MaterialCheckbox", DoNotGenerateAcw=true)]
	public class MaterialCheckbox : global::Android.Views.View {
		protected MaterialCheckbox (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
