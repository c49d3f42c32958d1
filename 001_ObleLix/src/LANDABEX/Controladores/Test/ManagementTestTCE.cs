/*
 * Manages tests stored on the device. ControladorManagementTestTCE shows the list form and tracks
 * the selected entry and the entry whose delete is pending. It asks the BPC700 target to send
 * (command 2) or delete (command 3) the test at that entry's sector, and it applies the device's
 * status replies in setSatusReceived. ControladorRecepcionTestTCE requests a batch with command 1
 * and stores each incoming frame in the next buffer slot. Both getDataAsync overrides drop a
 * 5-byte header and copy the rest of the frame into BufferData. Both classes use a
 * ReceivedBufferTCE, which has ID 1 and an Initialize that empties its buffers.
 */
using ObleLix;
using ObleLix.Settings;
using Seltetec.clases;
using LANDABEX.Forms.Configuracion;
using CyreTo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static ObleLix.MVC;
using LANDABEX.clases.Traduccion;

namespace LANDABEX.Controladores.Test
{
    public class ControladorManagementTestTCE : ControladorRecepcionTest
    {
        /// <summary>
        /// NONE (-1) marks no selection and no pending delete; the range checks compare indices
        /// against it and against ListOfTEst.Count.
        /// </summary>
        const short NONE = -1;
        internal FormTCEListOfTest formListofTCE;

        protected short IndexOfSelectedTest = NONE;
        /// <summary>
        /// The list position whose delete was sent; the device's confirmation removes this entry.
        /// </summary>
        protected short IndexOfDeletedTest = NONE;

        public ControladorManagementTestTCE()
        {
            IndexOfSelectedTest = NONE;
            BufferData = new ReceivedBufferTCE();
        }

        internal async void ShowTCEFormList()
        {
            var error = new Error();

            try
            {
                // Each opening creates a fresh buffer and form and wires the handlers before the
                // form is shown, because the accept handler sets BufferData to null.
                BufferData = new ReceivedBufferTCE();
                formListofTCE = new FormTCEListOfTest();
                formListofTCE.FirePushedAcceptButton += FormListofTCE_FirePushedAcceptButton;
                formListofTCE.listofTestTCE.ItemSelected += ListofTestTCE_ItemSelected;

                formListofTCE.bDelete.Clicked += BDelete_Clicked;
                formListofTCE.bLoad.Clicked += BLoad_Clicked;
                
                // An exception while building or showing the form is caught and shown as a toast
                // instead of leaving this async void method.
                await App.Instance.MDPage.ShowNoModal(formListofTCE, false);

            }
            catch (Exception e)
            {
                error.setError(e);
            }
            finally
            {
                if (error.HasError)
                {
                    await ObleLix.Forms.Dialogs.ToastDlg.Show(error.getError(), true);
                }

            }
        }

        private void BLoad_Clicked(object sender, EventArgs e)
        {
            FuncLoadTest();
        }

        private async void FuncLoadTest()
        {

            try
            {
                // The index must lie in 0..Count-1. With 3 entries, an index of -1 or 3 falls
                // through to the 528 alert.
                if (IndexOfSelectedTest > -1 && IndexOfSelectedTest < controladorTCE.settingValues.ListOfTEst.Count)
                {
                    FuncRecibirTestSeleccionado(IndexOfSelectedTest);
                    return;
                }

                await Application.Current.MainPage.DisplayAlert(translate.getError(), translate.get(528), translate.getOk());
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert(translate.getError(), e.Message, translate.getOk());
                TraceLog.Write(e);
            }
        }

        internal async void FuncRecibirTestSeleccionado(short indexOfSelectedTest)
        {
            // If startCMD fails, nothing is requested and stopCMD is still called.
            bool ok = startCMD();
            if (ok)
            {
                // Exactly one buffer is expected, matching getDataAsync, which always writes slot
                // 0.
                gestorCommandos.NUMOfBuffersToReceive = 1;
                var TCE = controladorTCE.settingValues.ListOfTEst[indexOfSelectedTest];
                // Command 2 with the entry's sector asks the device to send that stored test.
                Seltetec.Componentes.CYMEVIA700Core.Device.Targets.BPC700.SendCmdFunction(2, TCE.Sector);

                ObleLix.Forms.MessageShow.MsgBox.MessageShow(translate.get(522) + "...", true);
                Error errors = await ReceiveData(BufferData);
                ObleLix.Forms.MessageShow.MsgBox.MessageShow(false);
                stopCMD();
                ok = !errors.HasError;
                if (!ok) //RECHAZAR
                {
                    await Application.Current.MainPage.DisplayAlert(translate.getError(), translate.get(523) + "", translate.getClose());
                }
                else
                {
                    // The received bytes in slot 0 are stored into the list entry at the same
                    // index.
                    controladorTCE.settingValues.setEnsayoByIndex(indexOfSelectedTest, BufferData[0]);
                }


            }
            else
            {
                stopCMD();
            }

        }

        /// <summary>
        /// Follows the same flow as FuncRecibirTestSeleccionado, but sends the list index cast to a
        /// byte instead of the sector, and resets TIMEOUT to TIMEOUT_DEFAULT at the end.
        /// </summary>
        internal async void FuncRecibirTestSeleccionadoDEBUG(short indexOfSelectedTest)
        {
            bool ok = startCMD();
            if (ok)
            {
                gestorCommandos.NUMOfBuffersToReceive = 1;
                Seltetec.Componentes.CYMEVIA700Core.Device.Targets.BPC700.SendCmdFunction(2, (byte)indexOfSelectedTest);

                ObleLix.Forms.MessageShow.MsgBox.MessageShow(translate.get(522) + "...", true);
                Error errors = await ReceiveData(BufferData);
                ObleLix.Forms.MessageShow.MsgBox.MessageShow(false);
                stopCMD();
                ok = !errors.HasError;
                if (!ok) //RECHAZAR
                {
                    await Application.Current.MainPage.DisplayAlert(translate.getError(), translate.get(523) + "", translate.getClose());
                }
                else
                {
                    controladorTCE.settingValues.setEnsayoByIndex(indexOfSelectedTest, BufferData[0]);
                }


            }
            else
            {
                stopCMD();
            }
            TIMEOUT = TIMEOUT_DEFAULT;

        }

        /// <summary>
        /// After confirmation, the index is recorded in IndexOfDeletedTest and command 3 is sent
        /// with the sector. The entry leaves the list only when setSatusReceived gets the device's
        /// success reply.
        /// </summary>
        private async void BDelete_Clicked(object sender, EventArgs e)
        {
            if(IndexOfSelectedTest > -1 && IndexOfSelectedTest < controladorTCE.settingValues.ListOfTEst.Count)
            {
                bool accepted = await Application.Current.MainPage.DisplayAlert(ObleLix.clases.StatusLANDABEX.DEVICE_NAME, translate.get(529), translate.getYes(), translate.getNo());
                if (accepted)
                {
                    IndexOfDeletedTest = IndexOfSelectedTest;
                    var TCE = controladorTCE.settingValues.ListOfTEst[IndexOfSelectedTest];
                    Seltetec.Componentes.CYMEVIA700Core.Device.Targets.BPC700.SendCmdFunction(3, TCE.Sector);
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(translate.getError(), translate.get(528), translate.getOk());
            }
        }

        private void ListofTestTCE_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // A SelectedItemIndex of -1 (selection cleared) disables both buttons.
            IndexOfSelectedTest = (short)e.SelectedItemIndex;
            formListofTCE.bDelete.IsEnabled = IndexOfSelectedTest > NONE;
            formListofTCE.bLoad.IsEnabled = IndexOfSelectedTest > NONE;
        }

        /// <summary>
        /// Sub-command 2 reports the result of a send request and 3 the result of a delete. A value
        /// of 1 means success and 0 failure, and on failure codigodelNFE is shown as the error
        /// code. Other sub-commands are ignored.
        /// </summary>
        internal async void setSatusReceived(Seltetec.Libreria.DecodeNFECommand decodeData)
        {
            switch (decodeData.subcmdEnviodelNFE)
            {
                case 2: // file received OK
                    // The success toast needs a selection to still be set, but the failure toast
                    // appears whatever the selection.
                    if (decodeData.valordelNFE == 1 && IndexOfSelectedTest > NONE) // OK
                    {
                        await ObleLix.Forms.Dialogs.ToastDlg.Show("Test received sucessfully!");
                    }
                    else if (decodeData.valordelNFE == 0)
                    {
                        await ObleLix.Forms.Dialogs.ToastDlg.Show($"Error receiveng selected test!. Error code: {decodeData.codigodelNFE}");
                    }

                    break;
                case 3:
                    if (decodeData.valordelNFE == 1 && IndexOfDeletedTest > NONE) // OK
                    {
                        // The index is checked against the current list size before RemoveAt,
                        // which would throw for an index out of range.
                        if (IndexOfDeletedTest > NONE && IndexOfDeletedTest < controladorTCE.settingValues.ListOfTEst.Count)
                        {
                            controladorTCE.settingValues.ListOfTEst.RemoveAt(IndexOfDeletedTest);
                            await ObleLix.Forms.Dialogs.ToastDlg.Show(translate.get(516));
                            // Both indices return to NONE, so a repeated success reply removes
                            // nothing more.
                            IndexOfSelectedTest = IndexOfDeletedTest = NONE;
                            formListofTCE?.bDelete.IsEnabled = IndexOfSelectedTest > NONE;
                            formListofTCE?.bLoad.IsEnabled = IndexOfSelectedTest > NONE;

                        }
                        else
                        {
                            await ObleLix.Forms.Dialogs.ToastDlg.Show("Error");
                        }

                    }
                    else if (decodeData.valordelNFE == 0)
                    {
                        await ObleLix.Forms.Dialogs.ToastDlg.Show($"{translate.get(517)}. Error code: {decodeData.codigodelNFE}");
                    }
                    // The list view's selection is cleared after any delete reply, whether it
                    // succeeded or failed.
                    if (formListofTCE != null && formListofTCE.listofTestTCE != null)
                    {
                        formListofTCE.listofTestTCE.SelectedItem = null;
                    }
                    break;
            }
        }

        /// <summary>
        /// Drops the form, the selection and the buffer (ShowTCEFormList makes a new one).
        /// getDataAsync uses ?. so frames arriving afterwards are not stored.
        /// </summary>
        private void FormListofTCE_FirePushedAcceptButton()
        {
            formListofTCE = null;
            IndexOfSelectedTest = NONE;
            BufferData = null;

        }

        /// <summary>
        /// A frame longer than 5 bytes loses its first 5 bytes and the rest replaces slot 0; a
        /// 12-byte frame leaves 7 bytes. Shorter frames are ignored and still return true, and an
        /// exception returns false.
        /// </summary>
        public override bool getDataAsync(List<byte> _data)
        {
            Error errors = new Error();

            try
            {
                if (_data.Count > 5)
                {
                    Byte numTest = _data[4];
                    _data.RemoveRange(0, 5);

                    // The ?. skips the write once the accept handler has set BufferData to null.
                    BufferData?[0].Clear();
                    BufferData?[0].AddRange(_data);
                }

            }
            catch (Exception e)
            {
                errors.setError(e);
            }

            return !errors.HasError;
        }

    }


    public class ControladorRecepcionTestTCE : ControladorRecepcionTest
    {
        /// <summary>
        /// Counts the frames received since startCMD reset it and selects the slot for the next
        /// frame.
        /// </summary>
        protected byte ContadorDeTests;
        ReceivedBuffer buffer2Reveive;

        public ControladorRecepcionTestTCE() : base()
        {
            ContadorDeTests = 0;
            BufferData = new ReceivedBufferTCE();
            // NUMOfBuffersToReceive stays 0 until SendCmdToReceiveTest sets the requested count.
            gestorCommandos.NUMOfBuffersToReceive = 0;
        }

        internal override bool startCMD()
        {
            ContadorDeTests = 0;
            var ok = base.startCMD();
            return ok;
        }

        /// <summary>
        /// Requests _numoftest2receive tests with command 1 and waits for them. stopCMD runs
        /// whether or not startCMD succeeded, and the result is the reception's IsOk.
        /// </summary>
        internal async Task<bool> SendCmdToReceiveTest(byte _numoftest2receive)
        {
            bool ok = startCMD();
            if (ok)
            {
                gestorCommandos.NUMOfBuffersToReceive = _numoftest2receive;
                Seltetec.Componentes.CYMEVIA700Core.Device.Targets.BPC700.SendCmdFunction(1);
                Error errors = await ReceiveData(BufferData);
                ok = errors.IsOk;

            }
            stopCMD();
            return ok;
        }

        public override bool getDataAsync(List<byte> _data)
        {
            Error errors = new Error();

            try
            {
                if (_data.Count > 5)
                {
                    Byte numTest = _data[4];
                    _data.RemoveRange(0, 5);

                    // When three frames arrive, they go to slots 0, 1 and 2, and the counter ends
                    // at 3.
                    BufferData?[ContadorDeTests].Clear();
                    BufferData?[ContadorDeTests].AddRange(_data);
                    ContadorDeTests++;
                }

            }
            catch (Exception e)
            {

                errors.setError(e);
            }

            return !errors.HasError;
        }
    }

    public class ReceivedBufferTCE : ReceivedBuffer
    {
        public byte NUM_TEST_TO_RECEIVE;
        public ReceivedBufferTCE() : base()
        {
            ID = 1;
        }
        /// <summary>
        /// Initialize only empties the inherited buffers list.
        /// </summary>
        protected override void Initialize()
        {
            buffers.Clear();
        }
    }


}
