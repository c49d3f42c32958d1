/*
 * Sends commands to the BPC target through SELLEZOCommand and turns its replies into values. Most
 * requests are writes that do not wait; the two blocking reads, PeticionDeNumeroSerie and
 * Generic_read, reset an AutoResetEvent, send the request and wait until CalcularDatosRecibidos is
 * handed the reply and signals the event, routing by the two-byte address in bytes 1 and 2.
 * Serial-number replies land in SNRecibido and read replies in buffer_temp. MAC_ADDRESS_ETHERNET
 * holds a static 48-bit value built from a reply buffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CyreTo;
using System.Threading;
using System.Threading.Tasks;
using Seltetec.Componentes;

namespace Seltetec.Targets
{
    public class libreria_BPC
    {
        public const short RETURN_OK = 1;
        public const short RETURN_ERROR = -1;

        /// <summary>
        /// Recuperar_Numero_seriePseudoPolling writes this through
        /// CYMEVIA700Core.Device.Targets.Mainbus, not through this instance.
        /// </summary>
        public bool Error_lectura_SN;

        public const int IRQ = 0;
        public const int POLLING = 1;

        /// <summary>
        /// BPC_TARGET and LANDABEX_TARGET share the value 7; every command in this class is
        /// addressed with BPC_TARGET.
        /// </summary>
        public const byte BPC_TARGET = 7;
        public const byte LANDABEX_TARGET = 7;

        public const byte TIPO_CMD = 32;
        public const byte TIPO_EVT = 16;

        public const byte BPC_NFE = 48;
        public const byte BPC_NOPs = 255;
        public const byte BPC_RETURN_BOOTMODE_OK = 170;

        public const byte BPCIN_REQ_DATA_LOCKED = 55;
        public const byte BPCIN_WR_SELLEZO_LOCK = 56;
        public const byte BPCIN_REQ_STATUS_BLOQUEO = 61;
        public const byte BPCIN_TEST_EXTERNAL_PLUGGED = 63;

        public byte[] buffer_temp;

        /// <summary>
        /// eventoSn is set by CalcularnumeroSerieRecibido and awaited by PeticionDeNumeroSerie;
        /// eventoRead is set by CalcularDateAndTime and awaited by Generic_read. Each resets itself
        /// after one successful wait.
        /// </summary>
        private AutoResetEvent eventoSn = new AutoResetEvent(false);
        private AutoResetEvent eventoRead = new AutoResetEvent(false);

        /// <summary>
        /// Last serial number text taken from a reply; cleared before each request.
        /// </summary>
        protected string SNRecibido = string.Empty;

        public libreria_BPC()
        {
        }

        public bool Funcion_Envio_NFE()
        {
            byte[] datos_envio = new byte[1];
            datos_envio[0] = 0;
            // Success needs both no error on the exchange and IsCorrectReturnValue, with BPC_NFE
            // passed as the last argument of the polling helper.
            SELLEZOCommand comando = SELLEZOCommand.Funcion_envio_recepcion_polling(46, BPC_TARGET, 0, datos_envio, BPC_NFE);
            bool resultado = !comando.HasError && comando.IsCorrectReturnValue;
            return resultado;
        }

        public void BPC_Funcion_Habilitar_interrupciones(bool Habilitar)
        {
            byte[] datos_envio = new byte[1];
            // Command 33 carries one byte: 1 enables and 0 disables.
            datos_envio[0] = (byte)(Habilitar ? 1 : 0);
            SELLEZOCommand comando = SELLEZOCommand.FactoryGeneric(BPC_TARGET);
            comando.Command = 33;
            comando.DataBuffer = datos_envio;
            comando.Write();
        }

        public void BPC_CheckWinC1500Firmware()
        {
            SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(58, 0, new byte[1]);
        }

        public void BPC_CheckMACAddress_EthernetController()
        {
            SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(59, 0, new byte[1]);
        }

        public void BPC_RequestMicroControllerInfo()
        {
            SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(62, 0, new byte[1]);
        }

        public void Request_FirmwareVersion_IRQ()
        {
            // This request passes a size of 1 where the three requests above pass 0, each with a
            // one-byte zero buffer.
            SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(35, 1, new byte[1]);
        }

        internal clases.ActionResult ReceivedDataforVersion(ref byte[] data)
        {
            clases.ActionResult resultado = new clases.ActionResult();
            try
            {
                // The version is the float in bytes 1 to 4 of the decoded buffer; a NaN or a value
                // outside 0 to 100 is rejected as -1, a decode error gives -1 and an exception
                // gives -2, so ReturnObject always holds a float.
                SELLEZOCommand comando = SELLEZOCommand.DecodeBytes(ref data);
                if (comando.HasError)
                {
                    resultado.setErrorCode(-1);
                    resultado.ReturnObject = -1f;
                }
                else
                {
                    byte[] bytes_version = new byte[]
                    {
                        comando.bufferCommand[1],
                        comando.bufferCommand[2],
                        comando.bufferCommand[3],
                        comando.bufferCommand[4]
                    };
                    float version = MentorCORE.fnc_Math.Array2Float(bytes_version);
                    bool version_valida = version >= 0f && version <= 100f && !float.IsNaN(version);
                    if (version_valida)
                    {
                        resultado.ReturnObject = version;
                    }
                    else
                    {
                        resultado.setErrorCode(-1);
                        resultado.ReturnObject = -1f;
                    }
                    // Model bytes are stored whenever the command decoded without error, even if
                    // the version was rejected; indices 5 and 6 come from Versiones_hardware.
                    Versiones_hardware.setDevicelModel(comando.bufferCommand[Versiones_hardware.INDEX_DEVICEMODEL]);
                    Versiones_hardware.setHardwareBoardModel(comando.bufferCommand[Versiones_hardware.INDEX_HARDWAREBOARDMODEL]);
                }
            }
            catch
            {
                resultado.setErrorCode(-2);
                resultado.ReturnObject = -2f;
            }
            return resultado;
        }

        public void CalcularnumeroSerieRecibido(ref byte[] datos)
        {
            // The serial number is six bytes of UTF-8 text from offset 3; setting the event wakes
            // a waiting PeticionDeNumeroSerie.
            SNRecibido = Encoding.UTF8.GetString(datos, 3, 6);
            eventoSn.Set();
        }

        internal void CalcularDatosRecibidos(ref byte[] datos)
        {
            if (datos == null)
            {
                return;
            }

            // Bytes 1 and 2 form a big-endian address, so 0x00,0x08 gives 8; address 0 goes to the
            // serial-number handlers, 8 to CalcularDateAndTime, and others are ignored. The array
            // needs at least 3 bytes.
            int direccion = datos[1] * 256 + datos[2];
            if (direccion == 0)
            {
                CalcularnumeroSerieRecibido(ref datos);
                // The same reply also updates Versiones_software and Versiones_mentor_software
                // through fnc_Versiones.
                fnc_Versiones.Received_numero_serie_Device(ref datos);
            }
            else if (direccion == 8)
            {
                CalcularDateAndTime(datos);
            }
        }

        private void CalcularDateAndTime(byte[] datos)
        {
            buffer_temp = datos;
            eventoRead.Set();
        }

        public uint Recuperar_Numero_seriePseudoPolling()
        {
            uint numero_serie = 0;
            try
            {
                string sNumero = PeticionDeNumeroSerie();
                // PeticionDeNumeroSerie returns "ERROR" on timeout, so a timeout reaches
                // Convert.ToUInt32, throws, and ends in the catch with 0 and the error flag set.
                if (sNumero == "")
                {
                    MarcarErrorLecturaSN(true);
                    numero_serie = 0;
                }
                else
                {
                    numero_serie = Convert.ToUInt32(sNumero);
                    MarcarErrorLecturaSN(false);
                }
            }
            catch
            {
                numero_serie = 0;
                MarcarErrorLecturaSN(true);
            }
            return numero_serie;

            // When CYMEVIA700Core.Device is null the flag is left unchanged.
            void MarcarErrorLecturaSN(bool _error)
            {
                if (CYMEVIA700Core.Device != null)
                {
                    CYMEVIA700Core.Device.Targets.Mainbus.Error_lectura_SN = _error;
                }
            }
        }

        protected string PeticionDeNumeroSerie()
        {
            // The payload is big-endian address 0 followed by length 6, the same header
            // Enviar_Modelo_equipo writes before the serial digits.
            byte[] datos_envio = new byte[] { 0, 0, 6 };
            eventoSn.Reset();
            SNRecibido = string.Empty;
            // The event is reset before sending so only a signal raised after this point ends the
            // wait, which blocks the caller for up to 3000 ms.
            SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(16, 3, BPC_TARGET, datos_envio, 0, 0);
            return eventoSn.WaitOne(3000) ? SNRecibido : "ERROR";
        }

        public void Recuperar_Modelo()
        {
            byte[] datos_envio = new byte[] { 0, 0, 6 };
            // Sends the same read request as PeticionDeNumeroSerie through another Write overload,
            // without waiting for the reply.
            SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(16, 3, datos_envio);
        }

        public bool Grabar_numero_serie(uint _numero_serie)
        {
            try
            {
                // Enviar_Modelo_equipo swallows its own exceptions, so this returns true unless
                // the conversion or assignment throws; nothing waits for the device to confirm.
                Enviar_Modelo_equipo(Convert.ToString(_numero_serie));
                Versiones_software.SerialNumber = _numero_serie;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public void Enviar_Modelo_equipo(string datos)
        {
            int posicion = 0;
            try
            {
                // The text is cut or zero-padded to exactly six characters: 1234567 becomes
                // "123456" and 42 becomes "000042". A null string throws here and is swallowed
                // without sending.
                int longitud = datos.Length;
                if (longitud > 6)
                {
                    datos = datos.Substring(0, 6);
                }
                if (longitud < 6)
                {
                    datos = datos.PadLeft(6, '0');
                }

                // The payload is address 0,0, length 6, then the six UTF-8 digit bytes at offsets
                // 3 to 8.
                byte[] datos_envio = new byte[9];
                byte[] bytes_datos = Encoding.UTF8.GetBytes(datos);
                datos_envio[0] = 0;
                datos_envio[1] = 0;
                datos_envio[2] = 6;

                for (posicion = 0; posicion < datos.Length; posicion++)
                {
                    datos_envio[3 + posicion] = bytes_datos[posicion];
                }
                if (longitud < 6)
                {
                    while (posicion < 6)
                    {
                        datos_envio[3 + posicion] = 0;
                        posicion++;
                    }
                }

                SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(15, 9, BPC_TARGET, datos_envio, 0, 0);
            }
            catch
            {
            }
        }

        public void Generic_write(ushort posInEEprom, byte[] datos)
        {
            try
            {
                List<byte> datos_envio = new List<byte>();
                // The header is the EEPROM address high byte, low byte, then the data length, so
                // address 0x0123 with 4 bytes gives 01 23 04 followed by the data.
                datos_envio.Add((byte)((posInEEprom >> 8) & 0xFF));
                datos_envio.Add((byte)(posInEEprom & 0xFF));
                datos_envio.Add((byte)datos.Length);
                datos_envio.AddRange(datos);
                // Command 15 is the same write Enviar_Modelo_equipo uses; errors are swallowed and
                // nothing waits for a reply.
                SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(15, (byte)datos_envio.Count, BPC_TARGET, datos_envio.ToArray(), 0, 0);
            }
            catch
            {
            }
        }

        public bool Generic_read(ushort posInEEprom, byte sizeofdata)
        {
            bool fallo = false;
            try
            {
                byte tamano_envio = 3;
                List<byte> datos_envio = new List<byte>();
                datos_envio.Add((byte)((posInEEprom >> 8) & 0xFF));
                datos_envio.Add((byte)(posInEEprom & 0xFF));
                datos_envio.Add(sizeofdata);
                SELLEZOCommand comando = SELLEZOCommand.FactoryGeneric(BPC_TARGET);
                // The event is reset before the write so the wait below only ends on a signal
                // raised after this request.
                eventoRead.Reset();
                comando.Write(16, tamano_envio, BPC_TARGET, datos_envio.ToArray(), 0, 0);
            }
            catch
            {
                fallo = true;
            }
            if (!fallo)
            {
                // eventoRead is set only for replies with address 8, so true means such a reply
                // arrived within 2000 ms and its bytes are in buffer_temp. A send exception skips
                // the wait and returns false.
                fallo = !eventoRead.WaitOne(2000);
            }
            return !fallo;
        }

        public void BPC_SEND_requestLOCKED()
        {
            SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(BPCIN_REQ_DATA_LOCKED, 0, new byte[1]);
        }

        public bool BPC_WriteDataForLOCKED(QuasarCORE.clases.LockData.LockDataEnc _dataenc)
        {
            bool resultado = true;
            byte[] datos_envio = new byte[10];
            try
            {
                bool error_datos = true;
                // GetAsBytes must give exactly 10 bytes with no error flag, otherwise nothing is
                // sent and false is returned; an exception is swallowed and leaves the result
                // true.
                byte[] datos_bloqueo = _dataenc.GetAsBytes(ref error_datos);
                if (datos_bloqueo.Length == 10 && !error_datos)
                {
                    Array.Copy(datos_bloqueo, datos_envio, 10);
                    SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(BPCIN_WR_SELLEZO_LOCK, 10, datos_envio);
                }
                else
                {
                    resultado = false;
                }
            }
            catch (Exception)
            {
            }
            return resultado;
        }

        public void BPC_SEND_requestForStatus(ushort mask)
        {
            byte[] datos_envio = new byte[2];
            // The mask is sent big-endian, so 0x1234 goes out as 12 34.
            datos_envio[0] = (byte)((mask >> 8) & 0xFF);
            datos_envio[1] = (byte)(mask & 0xFF);
            SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(BPCIN_REQ_STATUS_BLOQUEO, 2, datos_envio);
        }

        /// <summary>
        /// Sends mask 0 and then 0xFFFF, in that order, on a pool thread. Needs CYMEVIA700Core.Device
        /// to be set.
        /// </summary>
        public async Task SendCommands()
        {
            await Task.Run(() =>
            {
                CYMEVIA700Core.Device.Targets.Mainbus.BPC_SEND_requestForStatus(0);
                ushort mascara_completa = 0xFFFF;
                CYMEVIA700Core.Device.Targets.Mainbus.BPC_SEND_requestForStatus(mascara_completa);
            });
        }

        public bool BPC_Send_Datetime()
        {
            bool resultado = true;
            // Each field is packed as BCD in one byte, tens in the high nibble and units in the
            // low, so a minute of 45 gives 0x45; the year is cut to two digits and DayOfWeek runs
            // from 0 for Sunday to 6.
            DateTime ahora = DateTime.Now;
            int[] valores = new int[]
            {
                ahora.Year % 100,
                ahora.Month,
                ahora.Day,
                (int)ahora.DayOfWeek,
                ahora.Hour,
                ahora.Minute,
                ahora.Second
            };

            byte[] datos_envio = new byte[8];
            for (int i = 0; i < valores.Length; i++)
            {
                datos_envio[i] = (byte)(((valores[i] / 10) << 4) + (valores[i] % 10));
            }
            // Byte 7 stays 0, and the method returns true whatever the write does.
            datos_envio[7] = 0;

            SELLEZOCommand.FactoryGeneric(BPC_TARGET).Write(53, 8, datos_envio);
            return resultado;
        }
    }

    public class MAC_ADDRESS_ETHERNET
    {
        protected static UInt64 mac;

        public static UInt64 Value { get { return mac; } }
        /// <summary>
        /// Prints the value as twelve lowercase hex digits, zero-padded on the left.
        /// </summary>
        public static string StringValue { get { return System.Convert.ToString((Int64)mac, 16).PadLeft(12, '0'); } }
        public static void SetValue(ref byte[] datos)
        {
            // Reply bytes 1 to 6 form the address, most significant first: 00 11 22 33 44 55 at
            // offsets 1 to 6 give 0x001122334455.
            mac = ((UInt64)(datos[1]) << 40) + ((UInt64)(datos[2]) << 32) + ((UInt64)(datos[3]) << 24) + ((UInt64)(datos[4]) << 16) + ((UInt64)(datos[5]) << 8) + datos[6];
        }
    }

}
