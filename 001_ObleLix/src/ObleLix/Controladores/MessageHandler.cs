using CyreTo;
using Xamarin.Forms;

namespace ObleLix.Controladores
{
    /// <summary>
    /// Receives the instrument's messages (CyreTo.WinMSG) and hands each to the controller that
    /// shows it. Messages arrive on the communication threads, so screen work is posted to the
    /// main thread. Init runs on every connect, so it detaches before it attaches.
    /// </summary>
    public class MessageHandler
    {
        public MessageHandler()
        {
        }

        // The handler that routes: an App made again in the same process (its activity recreated)
        // brings its own, which replaces the earlier one, so each message is handled once.
        static MessageHandler activo;

        public void Init()
        {
            activo?.Deinit();
            WinMSG.FireEventWM_Message -= WinMSG_FireEventWM_Message;
            WinMSG.FireEventWM_Message += WinMSG_FireEventWM_Message;
            activo = this;
        }

        public void Deinit()
        {
            WinMSG.FireEventWM_Message -= WinMSG_FireEventWM_Message;
        }

        private void WinMSG_FireEventWM_Message(uint _mensaje, IRQData _data, uint wparam, uint lparam)
        {
            switch (_mensaje)
            {
                case WM_MESSAGES.WM_PERCENT_PROGRESS:
                    // lparam is the percentage of the device start shown by the connecting dialog.
                    Device.BeginInvokeOnMainThread(() => MVC.controladorConexion.setProgress((int)lparam));
                    break;
                case WM_MESSAGES.WM_MESSAGE_RECEIVED:
                    // The status codes of a test run go to the test page that is open.
                    Seltetec.Libreria.CMDRecvFromIRQ cmdIRQ = (Seltetec.Libreria.CMDRecvFromIRQ)_data.objectData;
                    Device.BeginInvokeOnMainThread(() => MVC.controladorExecuteTest.setMessageValue(cmdIRQ));
                    break;
                case WM_MESSAGES.WM_ASW_CONTACT_STATUS:
                    Device.BeginInvokeOnMainThread(() => MVC.controladorExecuteTest.setContactStatus());
                    break;
                case WM_MESSAGES.WM_FIRMWARE_VERSION_RECEIVED:
                    // The version answer carries the model: the menu header shows the instrument's
                    // name and serial from here on.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        clases.StatusLANDABEX.UpdateDeviceName();
                        MVC.controladorMain.getVista().UpdateName();
                    });
                    break;
                case WM_MESSAGES.WM_MICROCONTROLLER_INFO__RECEIVED:
                    // Asked for right after the version, so both the version and the
                    // microcontroller ID are known here: the shipped firmware list is checked.
                    Device.BeginInvokeOnMainThread(() => MVC.controladorMain.CheckFirmwareProgammingAtBoot());
                    break;
                case WM_MESSAGES.WM_BATTERY_INFO_RECEIVED:
                    Device.BeginInvokeOnMainThread(() => MVC.controladorBattery.SetBatteryValues());
                    break;
                case WM_MESSAGES.WM_READ_DATA_RECEIVED:
                    // The TCE variables (44-50) go to the TCE controller, which waits for them.
                    Seltetec.Libreria.CMDRecvFromIRQ cmdRead = (Seltetec.Libreria.CMDRecvFromIRQ)_data.objectData;
                    if (Seltetec.Libreria.CMDRecvFromIRQ.IsTCEValue(cmdRead.variable_Id))
                        MVC.controladorTCE.setValue(cmdRead);
                    break;
                case WM_MESSAGES.WM_NFE_ANSWER:
                    // Answers to the stored-test functions (command 20, subcommands 1-3).
                    Seltetec.Libreria.DecodeNFECommand nfe = ((Seltetec.Libreria.CMDRecvFromIRQ)_data.objectData).DecodeAsNFE();
                    if (LANDABEX.Targets.CONST.FUNCTION_SUBCMDS.IsFunctionSubcommand(nfe.cmdEnviodelNFE, nfe.subcmdEnviodelNFE))
                        Device.BeginInvokeOnMainThread(() => MVC.controladorManagementTestTCE.setSatusReceived(nfe));
                    break;
            }
        }
    }
}
