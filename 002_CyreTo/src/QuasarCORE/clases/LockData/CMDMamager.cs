/*
 * Handles the lock-status exchange with the device. SetDataReceived and SetDataForLockedDate
 * decode received frames into the shared statusRecieved object, and the Enviar methods build
 * LockDataEnc commands and write them to the device's main bus. When funcDataRecv is assigned, it
 * is invoked after each status frame has been decoded, so listeners see complete values.
 */
using System;

using LANDABEX.Targets;
using CoreNETStandard.clases;
using CoreNETStandard.clases.LockData;

using Seltetec.clases;
using CyreTo;
using static Seltetec.Componentes.CYMEVIA700Core;

namespace QuasarCORE.clases.LockData
{
    internal class CMDMamager
    {


        /// <summary>
        /// Shared result of both decoders: SetDataReceived resets and refills it, while
        /// SetDataForLockedDate only sets timeforlocked.
        /// </summary>
        internal InfoStatus statusRecieved;

        private LockDataEnc dataencToSend;

        internal Action funcDataRecv;

        protected internal CMDMamager()
        {

            statusRecieved = new InfoStatus();

        }

        /// <summary>
        /// Requires at least 11 bytes, because indexes 1 to 10 are read with no length check; a
        /// shorter array throws IndexOutOfRangeException to the caller. Byte 0 is not read here,
        /// and the returned Error is never given an error.
        /// </summary>
        internal Error SetDataReceived(byte[] datosrecv)
        {
            Error result = new Error();
            statusRecieved.Reset();

            uint H = (uint)datosrecv[1] << 24;
            uint M = (uint)datosrecv[2] << 16;
            uint L = (uint)datosrecv[3] << 8;
            uint LL = datosrecv[4];

            // Bytes 1 to 4 form a big-endian 32-bit id: 00 00 01 02 gives 256 + 2 = 258.
            statusRecieved.Id = H + M + L + LL;

            // Any nonzero flag byte is normalized to 1, so 0x7F and 0x01 both store 1.
            statusRecieved.Locked = (byte)(datosrecv[5] != 0x00 ? 0x01 : 0x00);
            statusRecieved.ProgrammedLocked = (byte)(datosrecv[6] != 0x00 ? 0x01 : 0x00);
            // Two big-endian 16-bit masks: bytes 0x01 0x04 give 260.
            statusRecieved.LockedFunctions = (ushort)((datosrecv[7] << 8) + datosrecv[8]);
            statusRecieved.LockProgrammedFunctions = (ushort)((datosrecv[9] << 8) + datosrecv[10]);

            // Called only after every field has been set, so the callback sees the complete
            // status.
            if (funcDataRecv != null)
            {
                funcDataRecv.Invoke();
            }
            return result;
        }

        #region comandos_unblock

        public void EnviarCmdUnlockIdZero()
        {
            EnviarCmdUnlock("0", "2");
        }

        public void EnviarCmdUnlock(string _id)
        {
            EnviarCmdUnlock(_id, "2");
        }

        /// <summary>
        /// Builds an unlock command with function 0 and an empty action date, calls setDataTime on
        /// it and writes it straight to the main bus; no status is returned to the caller.
        /// </summary>
        public void EnviarCmdUnlock(string _id, string _cmd)
        {
            var cmd = new LockDataEnc
            {
                Id = _id,
                CodCmd = _cmd,
                Funcion = "0",
                FechaAccion = ""
            };

            cmd.setDataTime();

            Seltetec.Componentes.CYMEVIA700Core.Device.Targets.Mainbus.BPC_WriteDataForLOCKED(cmd);
        }

        //This command lock the breaker as soon as it is stopped, with an ID=1 (lock the whole unit)        
        public void EnviarCmdId1AndLockAtStart()
        {
            var cmd = new LockDataEnc
            {
                Id = "1",
                CodCmd = "3",
                Funcion = "0"
            };

            // The action date is one year ahead of now and is formatted as a short date string in
            // the current culture, so its text layout depends on the machine's culture settings.
            var date = DateTime.Now;
            date = date.AddYears(1);
            cmd.FechaAccion = date.ToShortDateString();

            cmd.setDataTime();

            Seltetec.Componentes.CYMEVIA700Core.Device.Targets.Mainbus.BPC_WriteDataForLOCKED(cmd);
        }

        #endregion

        /// <summary>
        /// Builds a readable lock-date description from a reply whose first byte must be 0x3D,
        /// stores it in statusRecieved.timeforlocked and returns it. Any exception, such as from a
        /// null or too-short array, yields the generic error text instead.
        /// </summary>
        internal string SetDataForLockedDate(ref byte[] datos)
        {
            var _res = string.Empty;
            try
            {

                if (datos[0] == 0x3D)
                {
                    HelperToConvert.AsEnglishString<byte>(datos[2]);

                    string estado = "Status: ";

                    // Byte 6 chooses the layout: 1 decodes counters, 2 decodes a programmed date,
                    // and any other value reports no information.
                    switch (datos[6])
                    {
                        case 1:
                            {
                                // Bytes 3 to 5 form a big-endian 24-bit number, so 00 01 00 gives
                                // 256; bytes 7 to 10 are read the same way as 32 bits.
                                uint rest = ((uint)datos[3] << 16) + ((uint)datos[4] << 8) + ((uint)datos[5]);

                                uint dateH = ((uint)datos[7] << 24) + ((uint)datos[8] << 16) + ((uint)datos[9] << 8) + ((uint)datos[10]);

                                estado += string.Format("ReStart: {0} - locked At {1}", rest, dateH);
                                break;

                            }
                        case 2:
                            try
                            {
                                // Each byte is printed in lowercase hexadecimal without padding,
                                // in reverse order: bytes 05 0A 1F give 1f/a/5.
                                string programado = string.Format("{2}/{1}/{0}", Convert.ToString(datos[3], 16), Convert.ToString(datos[4], 16), Convert.ToString(datos[5], 16));
                                string actual = string.Format("{2}/{1}/{0}", Convert.ToString(datos[8], 16), Convert.ToString(datos[9], 16), Convert.ToString(datos[10], 16));
                                estado += string.Format("Date to lock: {0}", programado);
                            }
                            catch (Exception ex)
                            {
                                TraceLog.Write(ex);
                                // Only the first two format arguments are used, so the text reads
                                // ERROR followed by the exception message.
                                estado += string.Format("Date to lock: {0} - Actual date: {1}", "ERROR", ex.Message, "ERROR");
                            }
                            break;
                        default:
                            estado += "No information values!.";
                            break;
                    }

                    _res = estado;
                }
                else
                {
                    _res = "Error in information returned";
                }

            }
            catch
            {
                _res = "Error in information returned";
            }

            statusRecieved.timeforlocked = _res;
            return _res;

        }//end method
    }
}
