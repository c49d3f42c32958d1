using System;
using System.Collections.Generic;
using System.Globalization;
using ObleLix;
using ObleLix.Settings;
using VBDataStruct;
using static VBDataStruct.HAD_CON_GEN;

namespace LANDABEX.classes.IOChannel
{
    /// <summary>
    /// A test as the app keeps it: its header and settings (Ensayo), its type (0 time,
    /// 1 resistance), the buffers received from the instrument (TestResults) and, once decoded,
    /// its viewer. Model is the instrument model the test was made on (500, 600 or 700).
    /// </summary>
    public partial class Ensayo_extended
    {
        public ushort Model { get; set; }

        public Ensayos_Comprimidos Ensayo { get; set; }

        public byte TypeTest { get; set; }

        public ReceivedBuffer TestResults { get; set; }

        public SectorViewer SectorviewerOwner { get; set; }

        public Ensayo_extended(Ensayos_Comprimidos _ensayo)
        {
            Ensayo = _ensayo;
            TestResults = new ReceivedBuffer();
        }

        /// <summary>
        /// Reads the result variables (buffer 4) of a resistance test: one Contactos700 record per
        /// main contact, R = Vsns / Isns. The resistances go to the settings (ohms) and, as the
        /// 6-character strings of the test format, to Rcnt1..3. False when a record is missing or
        /// does not decode.
        /// </summary>
        public bool GetDatosVariables(TestSettings _settings)
        {
            List<byte> datos = TestResults[ReceivedBuffer.BUFFER_RESULT_VARIABLES];
            if (datos.Count < Contactos700.TAM_BUFFER * Contactos700.NUM_CONTACTOS)
                return false;

            float[] resistencias = new float[Contactos700.NUM_CONTACTOS];
            Contactos700.InitBuffers();
            for (int i = 0; i < Contactos700.NUM_CONTACTOS; i++)
            {
                int inicio = i * Contactos700.TAM_BUFFER;
                Contactos700 contacto = Contactos700.ArrayContactsDEBUG[i];
                for (int j = 0; j < Contactos700.TAM_BUFFER; j++)
                    contacto.AddData(datos[inicio + j]);
                if (!contacto.Decode())
                    return false;

                // Vsns at byte 1 and Isns at byte 5 of the record, as Contactos700 lays it out.
                byte[] registro = datos.GetRange(inicio, Contactos700.TAM_BUFFER).ToArray();
                float vsns = BitConverter.ToSingle(registro, 1);
                float isns = BitConverter.ToSingle(registro, 5);
                resistencias[i] = isns > 0 ? vsns / isns : float.PositiveInfinity;
            }

            _settings.ResistenciaContacto1 = resistencias[0];
            _settings.ResistenciaContacto2 = resistencias[1];
            _settings.ResistenciaContacto3 = resistencias[2];
            Ensayo.Rcnt1 = FormatoResistencia(resistencias[0]);
            Ensayo.Rcnt2 = FormatoResistencia(resistencias[1]);
            Ensayo.Rcnt3 = FormatoResistencia(resistencias[2]);
            // A test with results has its viewer, as a stored test shown has: the test page then
            // enables its report (pdf) button again.
            SectorviewerOwner = GetdataFromTestReceived(_settings, true).Result;
            return true;
        }

        /// <summary>
        /// Digits and '.', then 'm' (milli) or 0x18 (micro), then 0x19 (ohm); "R>>" when no
        /// current flowed (over range).
        /// </summary>
        static string FormatoResistencia(float _ohm)
        {
            if (float.IsInfinity(_ohm) || float.IsNaN(_ohm))
                return "R>>";

            double valor = _ohm;
            string unidad = "";
            if (_ohm < 1e-3f)
            {
                valor = _ohm * 1e6;
                unidad = ((char)0x18).ToString();
            }
            else if (_ohm < 1f)
            {
                valor = _ohm * 1e3;
                unidad = "m";
            }
            string formato = valor < 10 ? "F2" : (valor < 100 ? "F1" : "F0");
            return valor.ToString(formato, CultureInfo.InvariantCulture) + unidad + (char)0x19;
        }
    }
}
