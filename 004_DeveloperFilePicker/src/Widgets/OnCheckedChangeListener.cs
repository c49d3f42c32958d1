using Android.Runtime;

using Developer.FilePicker.Controllers;
using Developer.FilePicker.Models;

namespace Developer.FilePicker.Widgets
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.developer.filepicker.widget']/interface[@name='OnCheckedChangeListener']"
	[global::Android.Runtime.Register ("com/developer/filepicker/widget/OnCheckedChangeListener", "", "Developer.FilePicker.Widgets.IOnCheckedChangeListenerInvoker")]
	public interface IOnCheckedChangeListener : IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.widget']/interface[@name='OnCheckedChangeListener']/method[@name='onCheckedChanged' and count(parameter)=2 and parameter[1][@type='com.developer.filepicker.widget.MaterialCheckbox'] and parameter[2][@type='boolean']]"
		[Register ("onCheckedChanged", "(Lcom/developer/filepicker/widget/MaterialCheckbox;Z)V", "GetOnCheckedChanged_Lcom_developer_filepicker_widget_MaterialCheckbox_ZHandler:Developer.FilePicker.Widgets.IOnCheckedChangeListenerInvoker, ValreDor.FilePicker")]
		void OnCheckedChanged (global::Developer.FilePicker.Widgets.MaterialCheckbox checkbox, bool isChecked);

	}
}
