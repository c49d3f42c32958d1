using Android.Runtime;

namespace Developer.FilePicker.Controllers
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.developer.filepicker.controller']/interface[@name='NotifyItemChecked']"
	[global::Android.Runtime.Register ("com/developer/filepicker/controller/NotifyItemChecked", "", "Developer.FilePicker.Controllers.INotifyItemCheckedInvoker")]
	public interface INotifyItemChecked : IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.developer.filepicker.controller']/interface[@name='NotifyItemChecked']/method[@name='notifyCheckBoxIsClicked' and count(parameter)=0]"
		[Register ("notifyCheckBoxIsClicked", "()V", "GetNotifyCheckBoxIsClickedHandler:Developer.FilePicker.Controllers.INotifyItemCheckedInvoker, ValreDor.FilePicker")]
		void NotifyCheckBoxIsClicked ();

	}
}
