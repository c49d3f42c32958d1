using System;
using Android.Runtime;

namespace Developer.FilePicker.Controllers
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.developer.filepicker.controller']/interface[@name='DialogSelectionListener']"
	[global::Android.Runtime.Register ("com/developer/filepicker/controller/DialogSelectionListener", "", "Developer.FilePicker.Controllers.IDialogSelectionListenerInvoker")]
	public interface IDialogSelectionListener : IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.controller']/interface[@name='DialogSelectionListener']/method[@name='onSelectedFilePaths' and count(parameter)=1 and parameter[1][@type='java.lang.String[]']]"
		[Register ("onSelectedFilePaths", "([Ljava/lang/String;)V", "GetOnSelectedFilePaths_arrayLjava_lang_String_Handler:Developer.FilePicker.Controllers.IDialogSelectionListenerInvoker, ValreDor.FilePicker")]
		void OnSelectedFilePaths (string[] files);

	}
}
