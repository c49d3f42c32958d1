using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CyreTo;
using FileManagerDALBELIO.clases;
using FileManagerDALBELIO.Dialogos;
using ObleLix.clases.Utils;
using ObleLix.Controles;
using ObleLix.Forms;
using ObleLix.Forms.MessageShow;
using Xamarin.Forms;

namespace FileManagerDALBELIO.Forms
{
    /// <summary>
    /// The instrument's USB stick: the buttons at the left, the current folder, a message line and the
    /// listing (folders first, then files with their sizes) at the right. It receives the answers of
    /// UsbFileManagerController; most of them arrive on its receive threads and are posted to the main
    /// thread here.
    /// </summary>
    public class FormUSBFileManager : FormHelpCloseBase, IUSBListener
    {
        internal SELLEZOButton bOpen;
        internal SELLEZOButton bUp;
        internal SELLEZOButton bNewFolder;
        internal SELLEZOButton bDelete;
        internal SELLEZOButton bExport;
        internal ListView lista;

        Label lPath;
        Label lMensaje;

        internal UsbFileManagerController usb;

        // null until the instrument tells whether a stick is plugged in.
        bool? usbVisible;

        // The file being read from the stick, or exported to it (its bytes and how many went out).
        string nombreLectura;
        string nombreExport;
        byte[] datosExport;
        int enviados;

        // Watchdog of a transfer: it ends with an error when no data comes for TIMEOUT_TRANSFER ms.
        const int TIMEOUT_TRANSFER = 5000;
        bool transferencia;
        int ultimoDato;

        public FormUSBFileManager()
        {
        }

        protected override void CreateBaseControls()
        {
            bOpen = Boton("Open");
            bUp = Boton("Up");
            bNewFolder = Boton("New folder");
            bDelete = Boton("Delete");
            bExport = Boton("Export");

            lPath = new Label { Text = "USB:", FontAttributes = FontAttributes.Bold };
            lMensaje = new Label { TextColor = Color.DarkRed };
            lista = new ListView { HasUnevenRows = false };
            lista.ItemTemplate = new DataTemplate(typeof(TextCell));
            lista.ItemTemplate.SetBinding(TextCell.TextProperty, "Name");
            lista.ItemTemplate.SetBinding(TextCell.DetailProperty, "Size");
        }

        protected override void AddControls2Grid()
        {
            base.AddControls2Grid();
            StackLayout sl = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.FillAndExpand };
            sl.Children.Add(lPath);
            sl.Children.Add(lMensaje);
            sl.Children.Add(lista);
            grid.Children.Add(sl, 1, 0);
        }

        private SELLEZOButton Boton(string _text)
        {
            SELLEZOButton b = SELLEZOButton.Factory(_text, FontUtils.getRelativeFontSize(UIConstant.SMCBUTTON_FONTSIZE_1), idBig: false);
            b.setMainColor(Color.DarkCyan);
            b.TextColor = Color.White;
            Addbutton(b);
            return b;
        }

        /// <summary>
        /// The entry chosen in the listing, or null.
        /// </summary>
        internal USBFileInfo Seleccionado { get { return lista.SelectedItem as USBFileInfo; } }

        private void Botones(bool _enabled)
        {
            bOpen.IsEnabled = bUp.IsEnabled = bNewFolder.IsEnabled = bDelete.IsEnabled = bExport.IsEnabled = _enabled;
        }

        internal void setMensaje(string _text)
        {
            lMensaje.Text = _text;
        }

        /// <summary>
        /// The file's bytes are asked for: they arrive through setContentFile.
        /// </summary>
        internal void BeginRead(string _name)
        {
            nombreLectura = _name;
            setMensaje("Reading " + _name + "...");
            BeginTransfer();
        }

        /// <summary>
        /// The name and size are sent; the instrument then asks for each piece through sendFile.
        /// </summary>
        internal void BeginExport(string _name, byte[] _data)
        {
            nombreExport = _name;
            datosExport = _data;
            enviados = 0;
            setMensaje("Exporting " + _name + "...");
            BeginTransfer();
        }

        private void BeginTransfer()
        {
            transferencia = true;
            ultimoDato = Environment.TickCount;
            MessageShow(true);
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (!transferencia) return false;
                if (Environment.TickCount - ultimoDato < TIMEOUT_TRANSFER) return true;
                datosExport = null;
                ProcessFinished(false);
                setMensaje("The instrument does not answer.");
                return false;
            });
        }

        #region IUSBListener

        public void actualizarListado()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Posted after the entries of the listing, so both lists are complete here.
                List<USBFileInfo> entradas = new List<USBFileInfo>(FilesManager.Directories);
                entradas.AddRange(FilesManager.Files);
                lista.ItemsSource = entradas;
                // A new listing starts with nothing selected.
                lista.SelectedItem = null;
                // Its answer and a file's share one record type (02): nothing else is asked until the path is in.
                Botones(false);
                usb.EnviarPeticionDirectorioActual();
            });
        }

        public void setContentFile(string file)
        {
            SELLEZODialog.EditorBox(Navigation, file);
        }

        /// <summary>
        /// The whole file: it is kept in the app's file-manager folder and shown.
        /// </summary>
        public void setContentFile(byte[] datos_)
        {
            ProcessFinished(false);
            File.WriteAllBytes(Path.Combine(UtilPath.FileManagerPath, nombreLectura), datos_);
            setMensaje(string.Format("{0}: {1} bytes read.", nombreLectura, datos_.Length));
            setContentFile(Encoding.ASCII.GetString(datos_));
        }

        public void showErrorMSG(string _serror)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                datosExport = null;
                ProcessFinished(false);
                Botones(usbVisible != false);
                // Without a stick every request fails: the "no stick" message stays.
                if (usbVisible != false)
                    setMensaje(_serror);
            });
        }

        /// <summary>
        /// 128 / 129 from the instrument: a stick was plugged in (its listing is asked for) or pulled out.
        /// </summary>
        public void SetUSBVisible(bool _visibleUSB)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                bool antes = usbVisible == true;
                usbVisible = _visibleUSB;
                lista.IsVisible = _visibleUSB;
                lPath.IsVisible = _visibleUSB;
                Botones(_visibleUSB);
                if (!_visibleUSB)
                {
                    lista.ItemsSource = null;
                    setMensaje("No USB stick in the instrument.");
                }
                else if (!antes)
                {
                    setMensaje("");
                    usb.EnviarPeticionListadoFicheros();
                }
            });
        }

        /// <summary>
        /// Each FD of the instrument asks for the next piece (at most 1024 bytes) of the file being exported.
        /// </summary>
        public void sendFile(string[] _data)
        {
            if (datosExport == null) return;
            unsetTimeError();
            enviados = enviados == 0 ? usb.Write(datosExport) : usb.UpdateWrite();
            int total = datosExport.Length;
            string nombre = nombreExport;
            int n = enviados;
            if (n >= total) datosExport = null;
            Device.BeginInvokeOnMainThread(() =>
            {
                setMensaje(string.Format("Exporting {0}: {1} / {2} bytes.", nombre, n, total));
                if (n >= total) ProcessFinished(false);
            });
        }

        public void unsetTimeError()
        {
            ultimoDato = Environment.TickCount;
        }

        public void setUSBPath(string _path, bool _active)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                lPath.Text = "USB: " + _path;
                Botones(usbVisible != false);
            });
        }

        public void MessageShow(bool show_)
        {
            MsgBox.MessageShow("Please wait...", show_);
        }

        public void ProcessFinished(bool _pedirListado)
        {
            transferencia = false;
            MessageShow(false);
            if (_pedirListado)
                usb.EnviarPeticionListadoFicheros();
        }

        #endregion
    }
}
