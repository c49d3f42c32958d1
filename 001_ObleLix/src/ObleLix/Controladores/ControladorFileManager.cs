using System;
using System.IO;
using System.Linq;
using CyreTo;
using FileManagerDALBELIO.clases;
using FileManagerDALBELIO.Dialogos;
using FileManagerDALBELIO.Forms;
using filemanager.Droid.classes;
using Xamarin.Forms;
using App = LANDABEX.App;

namespace ObleLix.Controladores
{
    /// <summary>
    /// "USB file manager" on the main menu: the instrument's USB stick, browsed and changed through
    /// UsbFileManagerController. Each visit builds a new page and a new session object; the USB
    /// session (IOControl 9 and the 1662 pipe) starts when the page is shown and stops when it leaves
    /// the navigation stack (close, back, home or a lost link).
    /// </summary>
    public class ControladorFileManager : ControladorBase
    {
        internal FormUSBFileManager form;
        UsbFileManagerController usb;

        public ControladorFileManager()
        {
        }

        internal void DisposeForms()
        {
            form = null;
        }

        public override void Init()
        {
            DisposeForms();
            createPages();
        }

        protected override void createPages()
        {
            form = new FormUSBFileManager();
            form.setTitle("USB file manager");
            // One per visit, made once the instrument is connected: its pipe goes to the device's
            // address of now, and it takes the USB plug events while the page is open.
            usb = new UsbFileManagerController(form);
            form.usb = usb;
            setEvents();
        }

        private void setEvents()
        {
            form.bOpen.Clicked += BOpen_Clicked;
            form.bUp.Clicked += BUp_Clicked;
            form.bNewFolder.Clicked += BNewFolder_Clicked;
            form.bDelete.Clicked += BDelete_Clicked;
            form.bExport.Clicked += BExport_Clicked;
        }

        internal async override void Show()
        {
            if (form == null)
                return;
            App.Instance.MDPage.Popped += MDPage_Popped;
            App.Instance.MDPage.PoppedToRoot += MDPage_PoppedToRoot;
            await App.Instance.MDPage.ShowNoModal(form, false);
            if (!usb.start())
            {
                form.setMensaje("No connection with the instrument's USB port.");
                return;
            }
            // The answer (IOControl 128 or 129) shows the stick's listing or the "no stick" message.
            usb.checkUsbPlugged();
        }

        private void MDPage_Popped(object sender, NavigationEventArgs e)
        {
            if (e.Page == form)
                Cerrar();
        }

        private void MDPage_PoppedToRoot(object sender, NavigationEventArgs e)
        {
            if (e is PoppedToRootEventArgs args && args.PoppedPages.Contains(form))
                Cerrar();
        }

        /// <summary>
        /// Ends the USB session (IOControl 10, pipe closed) and forgets the page.
        /// </summary>
        private void Cerrar()
        {
            App.Instance.MDPage.Popped -= MDPage_Popped;
            App.Instance.MDPage.PoppedToRoot -= MDPage_PoppedToRoot;
            form.ProcessFinished(false);
            usb.Deinitialize();
            usb.stop();
            usb = null;
            DisposeForms();
        }

        /// <summary>
        /// A folder is entered; a file is read whole (it arrives in setContentFile).
        /// </summary>
        private void BOpen_Clicked(object sender, EventArgs e)
        {
            USBFileInfo item = form.Seleccionado;
            if (item == null)
            {
                form.setMensaje("Select a file or folder.");
                return;
            }
            form.setMensaje("");
            if (item.isDir)
            {
                usb.EnviarPeticionCambioDirectorio(item.name);
            }
            else
            {
                form.BeginRead(item.name);
                usb.EnviarPeticionVerFichero(item.name);
            }
        }

        private void BUp_Clicked(object sender, EventArgs e)
        {
            form.setMensaje("");
            usb.EnviarPeticionSubirDirectorio();
        }

        private async void BNewFolder_Clicked(object sender, EventArgs e)
        {
            string name = await SELLEZODialog.InputBox(form.Navigation);
            if (string.IsNullOrWhiteSpace(name))
                return;
            form.setMensaje("");
            usb.EnviarPeticionCrearDirectorio(name.Trim());
        }

        private async void BDelete_Clicked(object sender, EventArgs e)
        {
            USBFileInfo item = form.Seleccionado;
            if (item == null)
            {
                form.setMensaje("Select a file or folder.");
                return;
            }
            if (!await form.DisplayAlert("Delete", string.Format("Delete {0} from the USB stick?", item.name), "Yes", "No"))
                return;
            form.setMensaje("");
            usb.EnviarPeticionBorrarFileDirectorio(item.name);
        }

        /// <summary>
        /// A file of the app's file-manager folder is copied to the stick's current folder.
        /// </summary>
        private async void BExport_Clicked(object sender, EventArgs e)
        {
            FileDirUtils local = new FileDirUtils();
            local.loadInternalDir();
            string[] names = local.ListaFiles.Select(f => f.name).OrderBy(n => n).ToArray();
            if (names.Length == 0)
            {
                form.setMensaje("No files to export in " + UtilPath.FileManagerPath);
                return;
            }
            string name = await form.DisplayActionSheet("Export to the USB stick", "Cancel", null, names);
            if (!names.Contains(name))
                return;
            byte[] data = File.ReadAllBytes(Path.Combine(UtilPath.FileManagerPath, name));
            form.BeginExport(name, data);
            usb.EnviarPeticionExportarFichero(name, (uint)data.Length);
        }
    }
}
