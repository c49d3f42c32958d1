/*
 * Turns a test into a database row and back. CreateDBtest copies the header fields and the five
 * received buffers into a new Test, and packs the gains and the device's current encoder settings
 * into a float array that it stores as raw bytes. The Load methods go the other way, each filling
 * one target from the row: header fields, encoder settings, buffers, or gains.
 * LoadEncoderSettingsFromDBtest and LoadCalibrationValues unpack the bytes through
 * GetCalibrationValues, which always returns MAX_POS floats.
 */
using System;
using System.Collections.Generic;
using DBManager.classes.Modelos;
using LANDABEX.classes.IOChannel;
using ObleLix;
using ObleLix.Settings;
using Seltetec.Componentes;
using Seltetec.CoreSettings;
using VBDataStruct;

namespace LANDABEX.classes.Utils
{
    /// <summary>
    /// Moves a test between its database row (Test) and the app's objects: the settings
    /// (Ensayos_Comprimidos fields), the five received buffers and the calibration values, which
    /// the row keeps as MAX_POS floats in CalibrationValuesBytes (encoder settings from
    /// POS_ENCODER_SETTS on).
    /// </summary>
    public class DBUtilTest
    {
        /// <summary>
        /// The eight encoder settings sit in consecutive slots from POS_ENCODER_SETTS. CreateDBtest
        /// writes them and LoadEncoderSettingsFromDBtest reads them at these same offsets, so
        /// changing an offset makes rows already stored read back into other fields.
        /// </summary>
        const int POS_ENC_SELECTION = Test.POS_ENCODER_SETTS;
        const int POS_ENC_DIG_OR_ANALOG = Test.POS_ENCODER_SETTS + 1;
        const int POS_ENC_RANGE = Test.POS_ENCODER_SETTS + 2;
        const int POS_ENC_PRIMARIO = Test.POS_ENCODER_SETTS + 3;
        const int POS_ENC_SECUNDARIO = Test.POS_ENCODER_SETTS + 4;
        const int POS_ENC_SENSITIVITY = Test.POS_ENCODER_SETTS + 5;
        const int POS_ENC_CARRERA = Test.POS_ENCODER_SETTS + 6;
        const int POS_ENC_TRANSDUCER = Test.POS_ENCODER_SETTS + 7;

        /// <summary>
        /// The row for a test as a run left it: its settings, buffers and calibration values (from
        /// its TestSettings) with the instrument's encoder settings.
        /// </summary>
        internal Test CreateDBtest(Ensayo_extended _ensayo)
        {
            HAD_CON_GEN.Ensayos_Comprimidos e = _ensayo.Ensayo;
            Test test = new Test
            {
                TypeTest = _ensayo.TypeTest,
                Operacion = e.Operacion,
                Trigger = e.Trigger,
                RecLength = e.RecLength,
                Debounce = e.Debounce,
                DurClose = e.DurClose,
                DurOpen = e.DurOpen,
                Interval1 = e.Interval1,
                Interval2 = e.Interval2,
                Rcnt1 = e.Rcnt1,
                Rcnt2 = e.Rcnt2,
                Rcnt3 = e.Rcnt3,
                Fecha = e.Fecha,
                Hora = e.Hora,
                OffsetTrip = e.OffsetTrip,
                OffsetClose = e.OffsetClose,
                Modo_Aux1 = e.Modo_Aux1,
                Modo_Aux2 = e.Modo_Aux2,
                NumFabricacion = e.NumFabricacion,
                IdTestDelayed = e.IdTestDelayed,
                SourceCapRetardada = e.SourceCapRetardada,
                VarDelayCap = e.VarDelayCap,
                CountTiemposRetardo = e.CountTiemposRetardo,
                NombreEstacion = e.NombreEstacion,
                NombreCircuito = e.NombreCircuito,
                RefInterrtptor = e.RefInterrtptor,
                Fabricante = e.Fabricante,
                Modelo = e.Modelo,
                ID_Operador = e.ID_Operador,
                BufferContactStatus = _ensayo.TestResults[ReceivedBuffer.BUFFER_CONTACT_STATUS].ToArray(),
                BufferEncoderAnaH = _ensayo.TestResults[ReceivedBuffer.BUFFER_ENCODER_A_ANAH].ToArray(),
                BufferEncoderAnaLow = _ensayo.TestResults[ReceivedBuffer.BUFFER_ENCODER_B_ANAL].ToArray(),
                BufferICloseITrip = _ensayo.TestResults[ReceivedBuffer.BUFFER_ICLOSE_ITRIP].ToArray(),
                BufferResultVariables = _ensayo.TestResults[ReceivedBuffer.BUFFER_RESULT_VARIABLES].ToArray(),
            };
            // A model of 0 means the test has none set. The row's ModelDevice then stays as the
            // Test object sets it.
            if (_ensayo.Model != 0)
                test.ModelDevice = _ensayo.Model;

            // cal is filled in place and serialized at 390, where BlockCopy reads MAX_POS floats
            // from it. It must hold at least MAX_POS values, or the copy throws.
            float[] cal = test.CalibrationValues;
            // When the header is not a TestSettings, Company, Contact and the eight gain slots
            // keep the values cal already had.
            TestSettings ts = e as TestSettings;
            if (ts != null)
            {
                test.Company = ts.Company;
                test.Contact = ts.Contact;
                cal[Test.POS_CAL_VREF] = ts.CalibracionVRef;
                cal[Test.POS_CAL_ISENSE] = ts.CalibracionISense;
                cal[Test.POS_CAL_ICLOSE] = ts.CalibracionIClose;
                cal[Test.POS_CAL_ITRIP] = ts.CalibracionITrip;
                cal[Test.POS_CALIBRACIONGANANCIARANGOH] = ts.CalibracionGananciaRangoHAnalogInput;
                cal[Test.POS_CALIBRACIONGANANCIARANGOL] = ts.CalibracionGananciaRangoLAnalogInput;
                cal[Test.POS_CALIBRACIONOFFSETRANGOH] = ts.CalibracionOffsetRangoHAnalogInput;
                cal[Test.POS_CALIBRACIONOFFSETRANGOL] = ts.CalibracionOffsetRangoLAnalogInput;
            }
            // K_ANALOG is read from EncoderSettings itself, so it is stored whatever type the
            // header is.
            cal[Test.POS_CAL_K_ANALOG] = EncoderSettings.K_ANALOG;

            // The encoder values come from the connected device's settings at the moment the row
            // is built, not from the test. A test saved after the encoder set-up changed records
            // the new set-up.
            EncoderSettings enc = CYMEVIA700Core.Device.settings.encoderSettings;
            // Enums and integers are stored as floats. A float holds every integer up to 2^24
            // exactly, so the ushort and byte values read back unchanged at 440–448.
            cal[Test.POS_VALOR_MOVIMIENTO] = enc.ValorMovimientoParaIniciar;
            cal[POS_ENC_SELECTION] = (float)enc.EncoderSelection;
            cal[POS_ENC_DIG_OR_ANALOG] = (float)enc.EncoderDigOrAnalog;
            cal[POS_ENC_RANGE] = enc.AnalogInputRange;
            cal[POS_ENC_PRIMARIO] = (float)enc.PrimarioRatioVoltajeCurrent;
            cal[POS_ENC_SECUNDARIO] = (float)enc.SecundarioRatioVoltajeCurrent;
            cal[POS_ENC_SENSITIVITY] = enc.Encoder_sensitivity;
            cal[POS_ENC_CARRERA] = enc.Encoder_carrera;
            cal[POS_ENC_TRANSDUCER] = enc.TypeOfTransducer;

            // The floats are copied byte for byte in the machine's byte order. With MAX_POS of 16
            // this gives 64 bytes, and GetCalibrationValues reads them back the same way.
            test.CalibrationValuesBytes = new byte[Test.MAX_POS * sizeof(float)];
            Buffer.BlockCopy(cal, 0, test.CalibrationValuesBytes, 0, test.CalibrationValuesBytes.Length);
            return test;
        }

        /// <summary>
        /// Values as stored (already 0-based, as the run's settings held them). With _ownSettings
        /// (a settings object made for viewing) the test's Company and Contact come along too;
        /// otherwise the user's own stay.
        /// </summary>
        public void LoadTestSettingsFromDBtest(TestSettings _dst, Test _src, bool _ownSettings = false)
        {
            _dst.Operacion = _src.Operacion;
            _dst.Trigger = _src.Trigger;
            _dst.RecLength = _src.RecLength;
            _dst.Debounce = _src.Debounce;
            _dst.DurClose = _src.DurClose;
            _dst.DurOpen = _src.DurOpen;
            _dst.Interval1 = _src.Interval1;
            _dst.Interval2 = _src.Interval2;
            _dst.Rcnt1 = _src.Rcnt1;
            _dst.Rcnt2 = _src.Rcnt2;
            _dst.Rcnt3 = _src.Rcnt3;
            _dst.Fecha = _src.Fecha;
            _dst.Hora = _src.Hora;
            _dst.OffsetTrip = _src.OffsetTrip;
            _dst.OffsetClose = _src.OffsetClose;
            _dst.Modo_Aux1 = _src.Modo_Aux1;
            _dst.Modo_Aux2 = _src.Modo_Aux2;
            _dst.NumFabricacion = _src.NumFabricacion;
            _dst.IdTestDelayed = _src.IdTestDelayed;
            _dst.SourceCapRetardada = _src.SourceCapRetardada;
            _dst.VarDelayCap = _src.VarDelayCap;
            _dst.CountTiemposRetardo = _src.CountTiemposRetardo;
            _dst.NombreEstacion = _src.NombreEstacion;
            _dst.NombreCircuito = _src.NombreCircuito;
            _dst.RefInterrtptor = _src.RefInterrtptor;
            _dst.Fabricante = _src.Fabricante;
            _dst.Modelo = _src.Modelo;
            _dst.ID_Operador = _src.ID_Operador;
            // Without _ownSettings, _dst keeps its own Company and Contact; every other field is
            // overwritten.
            if (_ownSettings)
            {
                _dst.Company = _src.Company;
                _dst.Contact = _src.Contact;
            }
        }

        /// <summary>
        /// If a row has no calibration bytes, or too few, the missing slots read as 0. The encoder
        /// settings then get 0 or enum value 0. The casts truncate toward zero.
        /// </summary>
        public void LoadEncoderSettingsFromDBtest(EncoderSettings _dst, Test _src)
        {
            float[] cal = GetCalibrationValues(_src);
            _dst.ValorMovimientoParaIniciar = (ushort)cal[Test.POS_VALOR_MOVIMIENTO];
            _dst.EncoderSelection = (EncoderSettings.SELECT_ENCODERS)(int)cal[POS_ENC_SELECTION];
            _dst.EncoderDigOrAnalog = (EncoderSettings.SELECT_ENCODERS_DIGITAL_ANALOG)(int)cal[POS_ENC_DIG_OR_ANALOG];
            _dst.AnalogInputRange = (byte)cal[POS_ENC_RANGE];
            _dst.PrimarioRatioVoltajeCurrent = cal[POS_ENC_PRIMARIO];
            _dst.SecundarioRatioVoltajeCurrent = cal[POS_ENC_SECUNDARIO];
            _dst.Encoder_sensitivity = (ushort)cal[POS_ENC_SENSITIVITY];
            _dst.Encoder_carrera = (ushort)cal[POS_ENC_CARRERA];
            _dst.TypeOfTransducer = (byte)cal[POS_ENC_TRANSDUCER];
        }

        /// <summary>
        /// The stored buffers into TestResults, with their sizes (the plots read them).
        /// </summary>
        public void Loadbuffers(Ensayo_extended _dst, Test _src)
        {
            // Clearing first keeps a previous test's bytes from being appended to this one.
            ReceivedBuffer rb = _dst.TestResults;
            rb.Clear();
            // The buffers are taken by position here but by named BUFFER_ constant in
            // CreateDBtest. This array must therefore follow the numeric order of those constants.
            byte[][] buffers = { _src.BufferContactStatus, _src.BufferEncoderAnaH, _src.BufferEncoderAnaLow, _src.BufferICloseITrip, _src.BufferResultVariables };
            for (byte i = 0; i < ReceivedBuffer.NUM_BUFFER; i++)
            {
                // A null column loads as an empty buffer with size 0, so the plots see an empty
                // curve rather than a null.
                byte[] b = buffers[i] ?? new byte[0];
                rb[i].AddRange(b);
                rb.setSizeOfBuffer(i, (uint)b.Length);
            }
            // TypeTest and Model come from the row, so the later decode knows whether the test is
            // a time or a resistance test and which instrument made it.
            _dst.TypeTest = _src.TypeTest;
            _dst.Model = _src.ModelDevice;
        }

        /// <summary>
        /// The gains go into the test's settings, where GetdataFromTestReceived takes them for the
        /// SectorViewer it builds.
        /// </summary>
        public void LoadCalibrationValues(Ensayo_extended _dst, Test _src)
        {
            // Only the eight gains are restored, and only when the header is a TestSettings;
            // otherwise nothing changes. Call this before GetdataFromTestReceived so the
            // SectorViewer is built with the stored gains.
            float[] cal = GetCalibrationValues(_src);
            TestSettings ts = _dst.Ensayo as TestSettings;
            if (ts != null)
            {
                ts.CalibracionVRef = cal[Test.POS_CAL_VREF];
                ts.CalibracionISense = cal[Test.POS_CAL_ISENSE];
                ts.CalibracionIClose = cal[Test.POS_CAL_ICLOSE];
                ts.CalibracionITrip = cal[Test.POS_CAL_ITRIP];
                ts.CalibracionGananciaRangoHAnalogInput = cal[Test.POS_CALIBRACIONGANANCIARANGOH];
                ts.CalibracionGananciaRangoLAnalogInput = cal[Test.POS_CALIBRACIONGANANCIARANGOL];
                ts.CalibracionOffsetRangoHAnalogInput = cal[Test.POS_CALIBRACIONOFFSETRANGOH];
                ts.CalibracionOffsetRangoLAnalogInput = cal[Test.POS_CALIBRACIONOFFSETRANGOL];
            }
        }

        /// <summary>
        /// The result always has MAX_POS slots. At most min(byte length, 4·MAX_POS) bytes are
        /// copied: 40 bytes with MAX_POS 16 fill slots 0–9 and leave 10–15 at 0, while extra bytes
        /// beyond 64 are ignored.
        /// </summary>
        private float[] GetCalibrationValues(Test _src)
        {
            float[] cal = new float[Test.MAX_POS];
            if (_src.CalibrationValuesBytes != null)
                Buffer.BlockCopy(_src.CalibrationValuesBytes, 0, cal, 0, Math.Min(_src.CalibrationValuesBytes.Length, cal.Length * sizeof(float)));
            return cal;
        }
    }
}
