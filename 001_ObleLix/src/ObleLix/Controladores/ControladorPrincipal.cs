/*
 * Controls the home screen. It wires the main form's buttons and the connection menu item to other
 * controllers reached through MVC, runs a firmware version check, and sends each exit path through
 * stopping and closing the device connection. The constructor starts the encoder loop and creates
 * the message handler, which Init and Deinit then start and stop. setFormControl must be called
 * before SetItemsEvents or EnableButtons, since both read mainForm. Some screens open between a
 * loading toast and its Hide.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ObleLix.clases;
using ObleLix.controles.InterfacesControls;
using ObleLix.Forms;
using ObleLix.Forms.Dialogs;
using ObleLix.clases;
using Seltetec.Componentes;
using LANDABEX;
using LANDABEX.clases.Traduccion;
using LANDABEX.Controladores;
using CyreTo;
using Xamarin.Forms;
using App = LANDABEX.App;
using MenuItem = Xamarin.Forms.MenuItem;

namespace ObleLix.Controladores
{
    public class ControladorPrincipal:ControladorBase
    {

        private MainForm                mainForm;
        private ConnectionPage connectionPage;
        public MessageHandler           MSGHandler;
        private bool toggle;
        public MainForm getVista()
        {
            return mainForm;
        }

        public ConnectionPage getConnectionPage()
        {
            return connectionPage;
        }

        /// <summary>
        /// When false, the connection menu item shows a notice instead of opening the connection
        /// page.
        /// </summary>
        internal bool EnabledItemConexion = true;
        public ControladorPrincipal()
        {
            // SELLEZOEncoder.Start creates the step queue and its background loop, so it must run
            // before any encoder input is pushed.
            SELLEZOEncoder.Start();
            MSGHandler = new MessageHandler();

        }
        public override void Init()
        {
            MSGHandler.Init();
        }
        public void Deinit()
        {
            MSGHandler.Deinit();
        }

        internal void setFormControl(MainForm _mainForm)
        {
            mainForm = _mainForm;
        }

        internal void EnableButtons(bool _enable)
        {
            mainForm.EnableButtons(_enable);
        }

        /// <summary>
        /// Handlers are attached with +=, so each call adds one more subscription and a second call
        /// would run every handler twice per click. The connection controller's start-finished
        /// event is what turns the buttons on.
        /// </summary>
        internal void SetItemsEvents()
        {
            MenuItem itemConexion = (MenuItem)App.Instance.MDPage.itenConexion;
            itemConexion.Clicked += ItenConexion_Clicked;

            mainForm.btestFunction.Clicked += BtestFunction_Clicked;
            MVC.controladorConexion.FireEventStartDeviceFinished += ControladorConexion_FireEventStartMentorFinished;
            mainForm.bfilemanager.Clicked += Bfilemanager_Clicked;
            mainForm.bOpenTest.Clicked    += BOpen_test_Clicked;
            mainForm.bDBManagement.Clicked+= BDBManagement_Clicked;
            mainForm.bMaintenance.Clicked += BMaintenance_Clicked;
            mainForm.bExecuteTest.Clicked += BExecuteTest_Clicked;
            mainForm.bsettings.Clicked    += Bsettings_Clicked;
        }

        /// <summary>
        /// The loading toast is awaited so it is showing before Init and Show run. It is hidden
        /// once Show returns. The next two handlers follow the same pattern.
        /// </summary>
        private async void Bsettings_Clicked(object sender, EventArgs e)
        {
            await ToastDlg.ShowLoading();

            MVC.controladorMainSettings.Init();
            MVC.controladorMainSettings.Show();

            ToastDlg.Hide();
        }

        private async void BDBManagement_Clicked(object sender, EventArgs e)
        {
            await ToastDlg.ShowLoading();

            MVC.controladorDBManagement.Init();
            MVC.controladorDBManagement.Show();
            ToastDlg.Hide();
        }

        private async void BExecuteTest_Clicked(object sender, EventArgs e)
        {
            await ToastDlg.ShowLoading();

            MVC.controladorSelectTest.Init();
            MVC.controladorSelectTest.Show();

            ToastDlg.Hide();
        }

        private void BMaintenance_Clicked(object sender, EventArgs e)
        {

            MVC.controladorMantenimiento.Init();
            MVC.controladorMantenimiento.Show();
        }

        /// <summary>
        /// Deletes every file in the database folder whose extension contains "db", such as ".db"
        /// or ".db-journal". The first exception, for example a missing folder or a locked file, is
        /// logged and stops the loop, so the remaining files are not deleted.
        /// </summary>
        private void BOpenLatestDB_Clicked(object sender, EventArgs e)
        {

            try
            {
                string   DBPath  = UtilPath.DBPath;
                DirectoryInfo di = new DirectoryInfo(DBPath);
                FileInfo[] files = di.GetFiles();
                foreach (FileInfo file in files)
                {
                    if (file.Extension.Contains("db"))
                    {
                        file.Delete();
                    }
                }

            }
            catch (Exception ex)
            {
                TraceLog.Write(ex);
            }

        }

        /// <summary>
        /// Only forwards to the open-test controller's GetFilePath.
        /// </summary>
        private void BOpen_test_Clicked(object sender, EventArgs e)
        {
            MVC.controladorOpentest.GetFilePath();
        }

        private void Bfilemanager_Clicked(object sender, EventArgs e)
        {
            MVC.controladorFileManager.Init();
            MVC.controladorFileManager.Show();
        }



        private void BtestFunction_Clicked(object sender, EventArgs e)
        {
        }



        /// <summary>
        /// Posting to the main thread means the buttons are enabled on the UI thread, whichever
        /// thread raises the event.
        /// </summary>
        private void ControladorConexion_FireEventStartMentorFinished()
        {
            Device.BeginInvokeOnMainThread(() => {
                EnableButtons(true);
            });
        }

        /// <summary>
        /// Runs only while the device is connected and the check flag is set. The flag is cleared
        /// first, so the check runs once until something sets it again.
        /// </summary>
        internal async void CheckFirmwareProgammingAtBoot()
        {
            if (Seltetec.Componentes.CYMEVIA700Core.Device.IsConnected &&
                StatusLANDABEX.IsTargetsVersionCheckingRequired)
            {
                StatusLANDABEX.IsTargetsVersionCheckingRequired = false;

                string ID_detected_by_hardware = Seltetec.Versiones_hardware.MicroController.GetID();

                // Find returns the first firmware entry whose ID appears, ignoring case, inside
                // the hardware ID. With no match, the local version becomes 0.
                ID_FIRMWARE_VERSION idFirmwareVersion = MVC.controladortargetXML.ListID_Firmware.Find(x => ID_detected_by_hardware.ToLower().Contains(x.ID.ToLower()));

                if (idFirmwareVersion != null)
                {
                    MVC.controladortargetXML.LocalVersionBPC = System.Math.Round(idFirmwareVersion.dVersion,3);
                }
                else
                {
                    MVC.controladortargetXML.LocalVersionBPC = 0;
                }

                // Both sides are rounded to 3 decimals before comparing. For example, an entry of
                // 1.2346 becomes 1.235, and against a MainBus of 1.2 the alert built from text 542
                // and the device name is shown.
                if (MVC.controladortargetXML.LocalVersionBPC >
                    System.Math.Round(Seltetec.Versiones_mentor_software.MainBus, 3))
                {
                    string msg = string.Format(MVC.controladorTraduccion.get(542),  StatusLANDABEX.DEVICE_NAME );
                   await Application.Current.MainPage.DisplayAlert(StatusLANDABEX.DEVICE_APP_NAME_NICE ,
                                       msg, translate.getOk());
                }
            }
        }

        private async void ItenConexion_Clicked(object sender, EventArgs e)
        {
            if (EnabledItemConexion)
                MVC.controladorConexion.ShowConnectionPage();
            else
            {
                await App.Instance.MainPage.DisplayAlert( MVC.controladorTraduccion.get(22) ,
                    MVC.controladorTraduccion.get(38),
                    MVC.controladorTraduccion.get(20));
            }
        }

        /// <summary>
        /// DisplayAlert returns true only for the accept button (text 24). Only then is the page
        /// faded out over 520 ms, the device closed and the exit event fired.
        /// </summary>
        internal async void SalirAplicacion()
        {

            var answer = await App.Instance.FormNavigator.DisplayAlert(
                MVC.controladorTraduccion.get(39),
                MVC.controladorTraduccion.get(40),
                MVC.controladorTraduccion.get(24), 
                MVC.controladorTraduccion.get(25));
            if (answer)
            {
             await   App.Instance.FormNavigator.FadeTo(0, 520);
                MentorClosing();
                ExitApplication.Fire();
            }
        }

        /// <summary>
        /// Same exit sequence as SalirAplicacion, but the dialog only informs, so the user cannot
        /// cancel.
        /// </summary>
        internal async void ForzarSalirAplicacion()
        {


            await App.Instance.FormNavigator.DisplayAlert(   MVC.controladorTraduccion.get(39) ,
                MVC.controladorTraduccion.get(41),
                MVC.controladorTraduccion.get(20)); 
            await App.Instance.FormNavigator.FadeTo( 0, 520);
            MentorClosing();
            ExitApplication.Fire();
        }

        /// <summary>
        /// Because this method is static, it repeats the MentorClosing steps inline instead of
        /// calling the instance method, and it exits without any dialog.
        /// </summary>
        internal static async void SalirSinConsultar()
        {
              await App.Instance.FormNavigator.FadeTo( 0, 520);

            if ( Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice != null)
            {
                Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Stop();
                Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.CloseConnection();
            }

            ExitApplication.Fire();
        }

        /// <summary>
        /// Does nothing when CYMEVIADevice is null. Otherwise it stops the device and then closes its
        /// connection.
        /// </summary>
        internal void MentorClosing()
        {
            if ( Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice != null)
            {
                Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.Stop();
                Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.CloseConnection();
            }
        }

        internal async void CloseDirectControl()
        {
        }

        private Task DisposeForms()
        {
            return Task.Run(() =>
            {
            });
        }

    }
}
