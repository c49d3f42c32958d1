/*
 * Decodes one recorded test into five digital channel states, timed contact events and two scaled,
 * smoothed analog currents, all kept in this object's public arrays. ProcesaDatos takes the
 * selected test's DatosBin from SectorData and expands it with CompressToBytes. It then splits
 * each digital byte into channel states and scans them for debounced changes that fill PtConct and
 * TmpAuxCnt. Last, it converts analog words into Ic and Io, runs FiltradoAn and records the
 * extremes. ProcesaDatosBinarios and ProcesaDatosAnalogicos each do one half, from an expanded
 * byte list and a record passed in. Every run overwrites the same shared fields, so they hold only
 * the last result.
 */
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Collections;
using System.Collections.Generic;

namespace VBDataStruct
{
    public class SectorViewer
    {
        /// <summary>
        /// Stored and returned through OrigenTipo only; no method here branches on it.
        /// </summary>
        public enum TipoOrigen
        {
            Archivo = 0,
            Sector = 1
        }

        public const short Segundos_Crono = 5000;

        public const string ARCHIVOCFG = "EBrk.cfg";

        /// <summary>
        /// Reference level in the analog conversion count × V_REF × G_V_REF / 1024. With G_V_REF at
        /// 1, a count of 1023 gives about 2.509 and 512 gives 1.256.
        /// </summary>
        public const double V_REF = 2.512;

        /// <summary>
        /// Divisor for the trip (Io) voltage after OffsetTrip is removed. With this default a net
        /// 1.0 becomes 56.25. SetValuesAsCYMEVIA500 replaces it.
        /// </summary>
        public double GAIN_TRIP = 0.017777777777777778;

        /// <summary>
        /// Same role for the close (Ic) channel, applied after OffsetClose is subtracted.
        /// </summary>
        public double GAIN_CLOSE = 0.017777777777777778;

        /// <summary>
        /// Multiplies V_REF in both conversions; at 1 it leaves them unchanged.
        /// </summary>
        public float G_V_REF = 1f;

        /// <summary>
        /// Multiplies GAIN_TRIP in the Io divisor; at 1 it has no effect.
        /// </summary>
        public float GI_TRIP = 1f;

        /// <summary>
        /// Multiplies GAIN_CLOSE in the Ic divisor; at 1 it has no effect.
        /// </summary>
        public float GI_CLOSE = 1f;

        /// <summary>
        /// Read only by ProcesaDatosAnalogicos: true runs FiltradoAn, and false copies the raw
        /// currents into IcFilt and IoFilt. ProcesaDatos filters regardless of this flag.
        /// </summary>
        public bool ISFiltered = true;

        public const short NPAG_DIG = 157;

        public const short PAG_ANALOG_INI = 158;

        public const short PAG_ANALOG_FIN = 220;

        public const short N_FORMS = 20;

        /// <summary>
        /// Number of consecutive samples a new digital state must hold before it counts as a
        /// change. It is recomputed from the test's Debounce code at the start of each digital
        /// scan.
        /// </summary>
        private float Debounce;

        private const int ANCHO_GRAFICO = 300;

        private const int ALTO_GRAFICO = 226;

        private const int MARGEN_BORDE = 0;

        private const int MAX_IMG_WIDTH = 5000;

        private bool LogoPropio;

        /// <summary>
        /// States indexed by channel and sample. Rows 0 and 1 hold 0 or 1, and rows 2 to 4 hold 0,
        /// 1 or 2. ProcesaDatos fills samples 0 to 20095.
        /// </summary>
        public byte[,] DatoDig = new byte[5, 20097];

        /// <summary>
        /// One entry per analog sample, created anew by each analog decode. Ic and Io hold the
        /// converted currents; IcFilt and IoFilt hold the values used for the extremes.
        /// </summary>
        public DatoAnalogico[] DatoAn = new DatoAnalogico[2016];

        /// <summary>
        /// Buffer that ProcesaDatos works on. After CompressToBytes it holds the 32256-byte
        /// expanded record rather than the sector's own array.
        /// </summary>
        public byte[] DatosEnsayo;

        private ArrayList Ensayos;

        /// <summary>
        /// Per channel, Posicion counts accepted state changes, capped at 7. Opr collects one
        /// letter per change: O for state 0, and C or R for the other states.
        /// </summary>
        public HAD_CON_GEN.Operac[] PtConct = new HAD_CON_GEN.Operac[5];

        private float Cr_Y;

        private float Cr_X;

        private float CrM_X;

        /// <summary>
        /// Extremes of the filtered currents over the record window. They are reset to -1000/1000
        /// sentinels at the start of each analog run and are 0 before any run.
        /// </summary>
        private float Ic_Max;

        private float Io_Max;

        public float Ic_Min;

        public float Io_Min;

        public float Ic_media;

        public float Io_media;

        /// <summary>
        /// Change times per channel, one column per accepted change, computed as (sample − 1 +
        /// delay) × 0.1. Only columns 0 to 6 are ever written because Posicion stops at 7.
        /// </summary>
        public float[,] TmpAuxCnt = new float[5, 9];

        private string _nombreSolapa;

        /// <summary>
        /// Sector holding the tests. select_tiempo() and ProcesaDatos read Ensayo[_testSelected]
        /// from it without a null or range check.
        /// </summary>
        private HAD_CON_GEN.Sector _sectorData;

        private bool _sectorLoaded;

        private int _testSelected;

        private TipoOrigen _origenTipo;

        private int _sectorOrigen;

        private bool _sectorSincronizado;

        private bool _ficheroSincronizado;

        private bool _downloading;

        private string _ficheroAbierto;

        private bool _uploading;

        public HAD_CON_GEN.Ensayos_Comprimidos _TagEnsayo;

        /// <summary>
        /// Only resets the load and transfer flags. The sector, selected test and origin keep their
        /// defaults: null, 0 and Archivo.
        /// </summary>
        public SectorViewer()
        {
            _sectorLoaded = false;
            _sectorSincronizado = false;
            _ficheroSincronizado = false;
            _downloading = false;
            _ficheroAbierto = "";
            _uploading = false;
        }

        /// <summary>
        /// Returns the maximum from the last run that reached the analog stage; it is 0 until then.
        /// </summary>
        public float GetIcMax()
        {
            return Ic_Max;
        }

        public float GetIoMax()
        {
            return Io_Max;
        }

        /// <summary>
        /// Both gains become 0.04092, so a net 1.0 on either channel converts to about 24.44
        /// instead of 56.25. The change stays in effect for all later runs.
        /// </summary>
        public void SetValuesAsCYMEVIA500()
        {
            GAIN_TRIP = 0.04092;
            GAIN_CLOSE = 0.04092;
        }

        /// <summary>
        /// Does no setup and always returns true.
        /// </summary>
        public bool Init()
        {
            bool result = true;
            return result;
        }

        public HAD_CON_GEN.Ensayos_Comprimidos TagEnsayo
        {
            get
            {
                return _TagEnsayo;
            }
            set
            {
                _TagEnsayo = value;
            }
        }

        public int SectorOrigen
        {
            get
            {
                return _sectorOrigen;
            }
            set
            {
                _sectorOrigen = value;
            }
        }

        public TipoOrigen OrigenTipo
        {
            get
            {
                return _origenTipo;
            }
            set
            {
                _origenTipo = value;
            }
        }

        public int TestSelected
        {
            get
            {
                return _testSelected;
            }
            set
            {
                _testSelected = value;
            }
        }

        /// <summary>
        /// Setting the sector also sets SectorLoaded to true, even when the value is null.
        /// </summary>
        public HAD_CON_GEN.Sector SectorData
        {
            get
            {
                return _sectorData;
            }
            set
            {
                _sectorData = value;
                SectorLoaded = true;
            }
        }

        public bool SectorLoaded
        {
            get
            {
                return _sectorLoaded;
            }
            set
            {
                _sectorLoaded = value;
            }
        }

        /// <summary>
        /// Maps the selected test's RecLength code 1–5 to 200, 400, 800, 1600 or 2000 analog
        /// samples; any other code gives 2000. The digital scan covers ten times as many samples,
        /// so code 3 means 800 analog and 8000 digital samples.
        /// </summary>
        public int select_tiempo()
        {
            short result;
            switch (_sectorData.Ensayo[_testSelected].RecLength)
            {
                case 1:
                    result = 200;
                    break;
                case 2:
                    result = 400;
                    break;
                case 3:
                    result = 800;
                    break;
                case 4:
                    result = 1600;
                    break;
                case 5:
                    result = 2000;
                    break;
                default:
                    result = 2000;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Adds one to RecLength before the same lookup, so a stored 0 gives 200 and a stored 2
        /// gives 800. The addition is checked.
        /// </summary>
        public int select_tiempo(HAD_CON_GEN.Ensayos_Comprimidos ensayo)
        {
            short result;
            switch (checked(ensayo.RecLength + 1))
            {
                case 1:
                    result = 200;
                    break;
                case 2:
                    result = 400;
                    break;
                case 3:
                    result = 800;
                    break;
                case 4:
                    result = 1600;
                    break;
                case 5:
                    result = 2000;
                    break;
                default:
                    result = 2000;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Same table applied to a code supplied directly, without the offset of the overload
        /// above.
        /// </summary>
        public int select_tiempo(int _rec_length)
        {
            short result;
            switch (_rec_length)
            {
                case 1:
                    result = 200;
                    break;
                case 2:
                    result = 400;
                    break;
                case 3:
                    result = 800;
                    break;
                case 4:
                    result = 1600;
                    break;
                case 5:
                    result = 2000;
                    break;
                default:
                    result = 2000;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Decodes the selected test end to end. select_tiempo and the DatosBin read run before the
        /// try block, so a missing sector or a bad index throws to the caller. Later failures are
        /// swallowed and can leave the shared arrays partly updated. If CompressToBytes returns 0,
        /// nothing is decoded.
        /// </summary>
        public void ProcesaDatos()
        {
            // Last accepted state of each channel; a sample that differs from it starts a debounce
            // check.
            byte[,] estadoPrevio = new byte[5, 1];

            float retardo = 0.0f;

            // Analog window length. Ten times this value bounds the digital scan below.
            int tiempo = select_tiempo();

            // The field first points at the sector's compressed bytes. CompressToBytes then swaps
            // in a new expanded array, or a zero array when it returns 0, and leaves the sector's
            // DatosBin unchanged.
            DatosEnsayo = _sectorData.Ensayo[_testSelected].DatosBin;
            if (CompressToBytes(ref DatosEnsayo) == 1)
            {
                try
                {
                    checked
                    {
                        short contador = 1;

                        // Each of the 20096 digital bytes (157 blocks of 128) packs all five
                        // channels. Bit 6 is channel 0, bit 7 channel 1, bits 5–4 channel 4, bits
                        // 3–2 channel 3 and bits 1–0 channel 2.
                        for (short muestra = 0; muestra <= 20095; muestra = (short)(muestra + 1))
                        {
                            // A Modo_Aux above zero inverts the single-bit channel through (bit +
                            // 1) mod 2, so a set bit reads as 0.
                            if (_sectorData.Ensayo[_testSelected].Modo_Aux1 > 0)
                            {
                                DatoDig[0, muestra] = (byte)Math.Round(((uint)(DatosEnsayo[muestra] & 64) / 64.0 + 1.0) % 2.0);
                            }
                            else
                            {
                                DatoDig[0, muestra] = (byte)Math.Round((uint)(DatosEnsayo[muestra] & 64) / 64.0);
                            }
                            if (_sectorData.Ensayo[_testSelected].Modo_Aux2 > 0)
                            {
                                DatoDig[1, muestra] = (byte)Math.Round(((uint)(DatosEnsayo[muestra] & 128) / 128.0 + 1.0) % 2.0);
                            }
                            else
                            {
                                DatoDig[1, muestra] = (byte)Math.Round((uint)(DatosEnsayo[muestra] & 128) / 128.0);
                            }
                            // Two-bit channels decode as |high + low − 2|: both bits set gives 0,
                            // one set gives 1 and neither gives 2. For byte 0x5A, channels 4, 3
                            // and 2 all read 1, and channel 0 reads 1 unless inverted.
                            DatoDig[4, muestra] = (byte)Math.Round(Math.Abs((DatosEnsayo[muestra] & 32) / 32.0 + (DatosEnsayo[muestra] & 16) / 16.0 - 2.0));
                            DatoDig[3, muestra] = (byte)Math.Round(Math.Abs((DatosEnsayo[muestra] & 8) / 8.0 + (DatosEnsayo[muestra] & 4) / 4.0 - 2.0));
                            DatoDig[2, muestra] = (byte)Math.Abs(Math.Round((DatosEnsayo[muestra] & 2) / 2.0 + (DatosEnsayo[muestra] & 1)) - 2.0);
                            contador = (short)(contador + 1);
                        }

                        // Delay in samples added to every change time; a CountTiemposRetardo of 0
                        // or 1 adds none.
                        retardo = Math.Max(_sectorData.Ensayo[_testSelected].CountTiemposRetardo - 1, 0);
                        for (short canal = 0; canal <= 4; canal = (short)(canal + 1))
                        {
                            estadoPrevio[canal, 0] = DatoDig[canal, 0];
                        }
                        // Event lists restart empty on each run, so results from two tests are
                        // never mixed in PtConct.
                        for (short canal = 0; canal <= 4; canal = (short)(canal + 1))
                        {
                            PtConct[canal].Posicion = 0;
                            PtConct[canal].Opr = "";
                        }

                        // Debounce code d becomes (d − 1) × 0.5, with 1.5 raised to 2, then times
                        // 10 samples. So d = 3 gives 10, d = 4 gives 20, and d = 1 gives 0, which
                        // accepts every change at once.
                        Debounce = (float)(((double)_sectorData.Ensayo[_testSelected].Debounce - 1) * 0.5);
                        if (Debounce == 1.5f)
                        {
                            Debounce = 2f;
                        }
                        Debounce = (float)(Debounce * 10);

                        for (short canal = 0; canal <= 4; canal = (short)(canal + 1))
                        {
                            // Stopping Debounce + 1 samples short keeps the look-ahead muestra +
                            // contador inside the window. With tiempo 2000 and Debounce 10, the
                            // scan ends at 19989 and reads up to 19998.
                            short limite = (short)Math.Round((double)((float)tiempo * 10 - Debounce - 1));
                            for (short muestra = 0; muestra <= limite; muestra = (short)(muestra + 1))
                            {
                                // A candidate change must repeat for Debounce samples in a row. On
                                // the first differing sample, muestra jumps so the next loop step
                                // resumes there. contador then stays below Debounce, which rejects
                                // the candidate.
                                if (estadoPrevio[canal, 0] != DatoDig[canal, muestra])
                                {
                                    short limiteDebounce = (short)Math.Round((double)(Debounce - 1));
                                    for (contador = 0; contador <= limiteDebounce; contador = (short)(contador + 1))
                                    {
                                        if (DatoDig[canal, muestra] != DatoDig[canal, (short)(muestra + contador)])
                                        {
                                            muestra = (short)((short)(muestra + contador) - 1);
                                            break;
                                        }
                                    }
                                    // contador reaches Debounce only when every sample matched.
                                    // Changes beyond the seventh are ignored. The stored time uses
                                    // the sample before the new state's first sample: a change at
                                    // sample 251 with no delay is stored as 25.0.
                                    if (contador >= Debounce & PtConct[canal].Posicion < 7)
                                    {
                                        estadoPrevio[canal, 0] = DatoDig[canal, muestra];
                                        TmpAuxCnt[canal, PtConct[canal].Posicion] = (float)((muestra - 1 + retardo) * 0.1);
                                        PtConct[canal].Posicion = (short)(PtConct[canal].Posicion + 1);
                                        // Letters: O for state 0, C for state 1 on channels 0 and
                                        // 1, R for state 1 on channels 2–4, and C for state 2,
                                        // which only channels 2–4 can hold.
                                        if (DatoDig[canal, muestra] == 0)
                                        {
                                            PtConct[canal].Opr = PtConct[canal].Opr + "O";
                                        }
                                        else if (DatoDig[canal, muestra] == 1)
                                        {
                                            if ((canal == 0) | (canal == 1))
                                            {
                                                PtConct[canal].Opr = PtConct[canal].Opr + "C";
                                            }
                                            else
                                            {
                                                PtConct[canal].Opr = PtConct[canal].Opr + "R";
                                            }
                                        }
                                        else
                                        {
                                            PtConct[canal].Opr = PtConct[canal].Opr + "C";
                                        }
                                    }
                                }
                            }
                        }
                        // Sentinels ensure the first in-window sample replaces both extremes.
                        Ic_Max = -1000f;
                        Io_Max = -1000f;
                        Ic_Min = 1000f;
                        Io_Min = 1000f;
                        // Analog data starts at byte 20224 (block 158 of 128 bytes). Each of the
                        // 2016 samples takes four bytes: Ic in the first pair and Io in the
                        // second.
                        short posicion = 20224;
                        for (short indice = 0; indice <= 2015; indice = (short)(indice + 1))
                        {
                            DatoAn[indice] = new DatoAnalogico();
                            // Forms a count from the first byte times 4 plus the top two bits of
                            // the second. Bytes 0x80, 0x40 give 513, which converts to 513 × 2.512
                            // / 1024 ≈ 1.258; with zero offset and default gain that is about
                            // 70.8.
                            DatoAn[indice].Ic = DatosEnsayo[posicion] * 4 + ((float)(DatosEnsayo[posicion + 1] & 192) / 64f);
                            DatoAn[indice].Ic = (float)(((double)DatoAn[indice].Ic * V_REF * (double)G_V_REF / 1024.0 - (double)_sectorData.Ensayo[_testSelected].OffsetClose) / (GAIN_CLOSE * (double)GI_CLOSE));
                            // Negative currents left after subtracting the offset are clamped to
                            // zero before filtering.
                            if (DatoAn[indice].Ic < 0f)
                            {
                                DatoAn[indice].Ic = 0f;
                            }
                            posicion = (short)(posicion + 2);
                            DatoAn[indice].Io = DatosEnsayo[posicion] * 4 + ((float)(DatosEnsayo[posicion + 1] & 192) / 64f);
                            DatoAn[indice].Io = (float)(((double)DatoAn[indice].Io * V_REF * (double)G_V_REF / 1024.0 - (double)_sectorData.Ensayo[_testSelected].OffsetTrip) / (GAIN_TRIP * (double)GI_TRIP));
                            if (DatoAn[indice].Io < 0f)
                            {
                                DatoAn[indice].Io = 0f;
                            }
                            posicion = (short)(posicion + 2);
                        }
                        // Filtering covers all 2016 samples, but the extremes use only indices
                        // below tiempo − 1, such as 0 to 398 for tiempo 400. Filtered values are
                        // clamped at zero once more before they count.
                        FiltradoAn(DatoAn);
                        for (short indice = 0; indice <= 2015; indice = (short)(indice + 1))
                        {
                            if (indice < tiempo - 1)
                            {
                                if (DatoAn[indice].IcFilt < 0f)
                                {
                                    DatoAn[indice].IcFilt = 0f;
                                }
                                Ic_Max = System.Math.Max(Ic_Max, DatoAn[indice].IcFilt);
                                Ic_Min = System.Math.Min(Ic_Min, DatoAn[indice].IcFilt);
                                if (DatoAn[indice].IoFilt < 0f)
                                {
                                    DatoAn[indice].IoFilt = 0f;
                                }
                                Io_Max = System.Math.Max(Io_Max, DatoAn[indice].IoFilt);
                                Io_Min = System.Math.Min(Io_Min, DatoAn[indice].IoFilt);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is recorded in the Visual Basic project error state and cleared at
                    // once, so the caller sees no failure.
                    ProjectData.SetProjectError(ex);
                    ProjectData.ClearProjectError();
                }
            }
        }

        /// <summary>
        /// Digital-only decode from an already expanded byte list and a test record passed in.
        /// Returns true on success and false if any step throws, for example when a list longer
        /// than 20098 bytes overruns DatoDig.
        /// </summary>
        public bool ProcesaDatosBinarios(List<byte> DatosEnsayo, HAD_CON_GEN.Ensayos_Comprimidos ensayo)
        {
            checked
            {
                bool result;
                try
                {
                    int tiempo = select_tiempo(ensayo);
                    // Bytes 0 to Count − 2 are decoded, and an empty list decodes nothing. Samples
                    // past them keep whatever an earlier run left in DatoDig, while the scan
                    // window still comes from RecLength.
                    int ultimo = DatosEnsayo.Count - 1;
                    short contador = 1;
                    short limiteMuestras = (short)(ultimo - 1);
                    for (short muestra = 0; muestra <= limiteMuestras; muestra = (short)(muestra + 1))
                    {
                        if (ensayo.Modo_Aux1 > 0)
                        {
                            DatoDig[0, muestra] = (byte)Math.Round(((uint)(DatosEnsayo[muestra] & 64) / 64.0 + 1.0) % 2.0);
                        }
                        else
                        {
                            DatoDig[0, muestra] = (byte)Math.Round((uint)(DatosEnsayo[muestra] & 64) / 64.0);
                        }
                        if (ensayo.Modo_Aux2 > 0)
                        {
                            DatoDig[1, muestra] = (byte)Math.Round(((uint)(DatosEnsayo[muestra] & 128) / 128.0 + 1.0) % 2.0);
                        }
                        else
                        {
                            DatoDig[1, muestra] = (byte)Math.Round((uint)(DatosEnsayo[muestra] & 128) / 128.0);
                        }
                        DatoDig[4, muestra] = (byte)Math.Round(Math.Abs((DatosEnsayo[muestra] & 32) / 32.0 + (DatosEnsayo[muestra] & 16) / 16.0 - 2.0));
                        DatoDig[3, muestra] = (byte)Math.Round(Math.Abs((DatosEnsayo[muestra] & 8) / 8.0 + (DatosEnsayo[muestra] & 4) / 4.0 - 2.0));
                        DatoDig[2, muestra] = (byte)Math.Abs(Math.Round((DatosEnsayo[muestra] & 2) / 2.0 + (DatosEnsayo[muestra] & 1)) - 2.0);
                        contador = (short)(contador + 1);
                    }
                    // Delay in samples added to each change time, never below zero.
                    float retardo = Math.Max(ensayo.CountTiemposRetardo - 1, 0);
                    byte[,] estadoPrevio = new byte[5, 1];
                    for (short canal = 0; canal <= 4; canal = (short)(canal + 1))
                    {
                        estadoPrevio[canal, 0] = DatoDig[canal, 0];
                    }
                    for (short canal = 0; canal <= 4; canal = (short)(canal + 1))
                    {
                        PtConct[canal].Posicion = 0;
                        PtConct[canal].Opr = "";
                    }
                    // Here the Debounce code is used without subtracting one: 2 gives 1.0 → 10
                    // samples, and 3 gives 1.5 → 2 → 20 samples.
                    Debounce = (float)(ensayo.Debounce * 0.5);
                    if (Debounce == 1.5f)
                    {
                        Debounce = 2f;
                    }
                    Debounce = (float)(Debounce * 10.0);
                    for (short canal = 0; canal <= 4; canal = (short)(canal + 1))
                    {
                        // Same bound as in ProcesaDatos, so the look-ahead reads no further than
                        // sample tiempo × 10 − 2.
                        short limite = (short)Math.Round(unchecked(tiempo * 10 - Debounce - 1));
                        for (short muestra = 0; muestra <= limite; muestra = (short)(muestra + 1))
                        {
                            if (estadoPrevio[canal, 0] != DatoDig[canal, muestra])
                            {
                                short limiteDebounce = (short)Math.Round(unchecked(Debounce - 1));
                                for (contador = 0; contador <= limiteDebounce; contador = (short)(contador + 1))
                                {
                                    if (DatoDig[canal, muestra] != DatoDig[canal, (short)(muestra + contador)])
                                    {
                                        muestra = (short)((short)(muestra + contador) - 1);
                                        break;
                                    }
                                }
                                // Same acceptance, seven-change cap, time formula and letter rules
                                // as ProcesaDatos.
                                if (contador >= Debounce & PtConct[canal].Posicion < 7)
                                {
                                    estadoPrevio[canal, 0] = DatoDig[canal, muestra];
                                    TmpAuxCnt[canal, PtConct[canal].Posicion] = (float)((muestra - 1 + retardo) * 0.1);
                                    PtConct[canal].Posicion = (short)(PtConct[canal].Posicion + 1);
                                    if (DatoDig[canal, muestra] == 0)
                                    {
                                        PtConct[canal].Opr = PtConct[canal].Opr + "O";
                                    }
                                    else if (DatoDig[canal, muestra] == 1)
                                    {
                                        if ((canal == 0) || (canal == 1))
                                        {
                                            PtConct[canal].Opr = PtConct[canal].Opr + "C";
                                        }
                                        else
                                        {
                                            PtConct[canal].Opr = PtConct[canal].Opr + "R";
                                        }
                                    }
                                    else
                                    {
                                        PtConct[canal].Opr = PtConct[canal].Opr + "C";
                                    }
                                }
                            }
                        }
                    }
                    result = true;
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    result = false;
                    ProjectData.ClearProjectError();
                }
                return result;
            }
        }

        /// <summary>
        /// Analog-only decode from an expanded list laid out as two blocks: Io words from byte 0
        /// and Ic words from byte 4000, two bytes per sample. filtrarDatos turns on clamping
        /// negatives to zero, and ISFiltered chooses between FiltradoAn and copying raw values.
        /// Returns false if anything throws.
        /// </summary>
        public bool ProcesaDatosAnalogicos(List<byte> DatosEnsayo, HAD_CON_GEN.Ensayos_Comprimidos ensayo, bool filtrarDatos)
        {
            checked
            {
                bool result;
                try
                {
                    int totalMuestras = 2016;
                    // Short lists are padded with zeros on the caller's own list, so every index
                    // read below exists. A list of 8000 gets 66 zeros and ends at 8066.
                    if (DatosEnsayo.Count < totalMuestras * 4)
                    {
                        int faltan = totalMuestras * 4 - DatosEnsayo.Count + 1;
                        for (int relleno = 0; relleno <= faltan; relleno++)
                        {
                            DatosEnsayo.Add(0);
                        }
                    }
                    int tiempo = select_tiempo(ensayo);
                    Ic_Max = -1000f;
                    Io_Max = -1000f;
                    Ic_Min = 1000f;
                    Io_Min = 1000f;
                    int posicion = 0;
                    int ultimo = totalMuestras - 1;
                    for (int indice = 0; indice <= ultimo; indice++)
                    {
                        DatoAn[indice] = new DatoAnalogico();
                        // Only the first 1999 samples are decoded, reading bytes up to 3997 and
                        // 7997. Entries 1999 to 2015 stay as freshly constructed objects.
                        if (indice < 1999)
                        {
                            // Byte order is reversed from ProcesaDatos: byte posicion + 1 supplies
                            // the count × 4, and the top two bits of byte posicion add 0 to 3.
                            DatoAn[indice].Ic = DatosEnsayo[posicion + 4000 + 1] * 4 + ((float)(DatosEnsayo[posicion + 4000] & 192) / 64f);
                            DatoAn[indice].Ic = (float)(((double)DatoAn[indice].Ic * V_REF * (double)G_V_REF / 1024.0 - (double)ensayo.OffsetClose) / (GAIN_CLOSE * (double)GI_CLOSE));
                            if (filtrarDatos && DatoAn[indice].Ic < 0f)
                            {
                                DatoAn[indice].Ic = 0f;
                            }
                            DatoAn[indice].Io = DatosEnsayo[posicion + 1] * 4 + ((float)(DatosEnsayo[posicion] & 192) / 64f);
                            DatoAn[indice].Io = (float)(((double)DatoAn[indice].Io * V_REF * (double)G_V_REF / 1024.0 - (double)ensayo.OffsetTrip) / (GAIN_TRIP * (double)GI_TRIP));
                            if (filtrarDatos && DatoAn[indice].Io < 0f)
                            {
                                DatoAn[indice].Io = 0f;
                            }
                            posicion += 2;
                        }
                    }
                    // With filtering, FiltradoAn runs over all 2016 entries, including the
                    // undecoded tail.
                    if (ISFiltered)
                    {
                        FiltradoAn(DatoAn);
                        // Extremes come from indices below tiempo − 1. For the longest window that
                        // is 0 to 1998, exactly the decoded range.
                        for (int indice = 0; indice <= ultimo; indice++)
                        {
                            if (indice < tiempo - 1)
                            {
                                if (filtrarDatos && DatoAn[indice].IcFilt < 0f)
                                {
                                    DatoAn[indice].IcFilt = 0f;
                                }
                                Ic_Max = System.Math.Max(Ic_Max, DatoAn[indice].IcFilt);
                                Ic_Min = Math.Min(Ic_Min, DatoAn[indice].IcFilt);
                                if (filtrarDatos && DatoAn[indice].IoFilt < 0f)
                                {
                                    DatoAn[indice].IoFilt = 0f;
                                }
                                Io_Max = Math.Max(Io_Max, DatoAn[indice].IoFilt);
                                Io_Min = Math.Min(Io_Min, DatoAn[indice].IoFilt);
                            }
                        }
                    }
                    else
                    {
                        // Without filtering, only in-window entries get IcFilt and IoFilt; entries
                        // outside the window keep their defaults.
                        for (int indice = 0; indice <= ultimo; indice++)
                        {
                            if (indice < tiempo - 1)
                            {
                                if (filtrarDatos)
                                {
                                    DatoAn[indice].IcFilt = DatoAn[indice].Ic;
                                    if (DatoAn[indice].IcFilt < 0f)
                                    {
                                        DatoAn[indice].IcFilt = 0f;
                                    }
                                }
                                else
                                {
                                    DatoAn[indice].IcFilt = DatoAn[indice].Ic;
                                }
                                Ic_Max = Math.Max(Ic_Max, DatoAn[indice].IcFilt);
                                Ic_Min = Math.Min(Ic_Min, DatoAn[indice].IcFilt);
                                if (filtrarDatos)
                                {
                                    DatoAn[indice].IoFilt = DatoAn[indice].Io;
                                    if (DatoAn[indice].IoFilt < 0f)
                                    {
                                        DatoAn[indice].IoFilt = 0f;
                                    }
                                }
                                else
                                {
                                    DatoAn[indice].IoFilt = DatoAn[indice].Io;
                                }
                                Io_Max = Math.Max(Io_Max, DatoAn[indice].IoFilt);
                                Io_Min = Math.Min(Io_Min, DatoAn[indice].IoFilt);
                            }
                        }
                    }
                    result = true;
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    result = false;
                    ProjectData.ClearProjectError();
                }
                return result;
            }
        }

        /// <summary>
        /// Computes 100 &amp; 192 = 64 → 1.0, 192 × 4 = 768 and their sum 769 in locals, then
        /// discards them; it changes no state.
        /// </summary>
        public void TEST()
        {
            checked
            {
                int muestra = 100;
                byte valor = 192;
                double fraccion = (muestra & (int)valor) / 64.0;
                int escalado = valor * 4;
                float suma = (float)(fraccion + (double)escalado);
            }
        }

        /// <summary>
        /// Runs the same third-order recursive filter over Ic into IcFilt and over Io into IoFilt:
        /// y[i] = 0.0181x[i] + 0.0543x[i−1] + 0.0543x[i−2] + 0.0181x[i−3] + 1.76y[i−1] −
        /// 1.1829y[i−2] + 0.2781y[i−3]. The feed-forward taps and the denominator each sum to
        /// 0.1448, so a steady input passes at gain 1. The array needs at least 2016 non-null
        /// entries.
        /// </summary>
        public void FiltradoAn(DatoAnalogico[] DatoAn)
        {
            checked
            {
                // History slots 1 to 3 carry weight, slot 4 has zero weight and slot 0 is unused;
                // slot 1 is the newest.
                float[] salidas = new float[5];
                float[] entradas = new float[5];
                // Seeding the history with the first sample starts the filter at steady state. For
                // a constant input c, the first output is 0.1448c + (1.76 − 1.1829 + 0.2781)c = c,
                // so there is no start-up ramp.
                for (short k = 1; k <= 4; k = (short)(k + 1))
                {
                    salidas[k] = DatoAn[0].Ic;
                    entradas[k] = DatoAn[0].Ic;
                }
                short ultimo = (short)(2016 - 1);
                for (short i = 0; i <= ultimo; i = (short)(i + 1))
                {
                    DatoAn[i].IcFilt = (0.0181f * DatoAn[i].Ic + 0.0543f * entradas[1] + 0.0543f * entradas[2] + 0.0181f * entradas[3] + 0f * entradas[4] - -1.76f * salidas[1] - 1.1829f * salidas[2] - -0.2781f * salidas[3] - 0f * salidas[4]) / 1f;
                    // Shifting from the oldest slot downward, before storing the newest, moves
                    // each value before it can be overwritten.
                    for (short j = 4; j >= 2; j = (short)(j + -1))
                    {
                        salidas[j] = salidas[j - 1];
                        entradas[j] = entradas[j - 1];
                    }
                    // Each output is also copied two samples earlier, advancing the filtered curve
                    // by two; the last two entries keep their own outputs. The recursion reads
                    // past outputs from salidas, so this overwrite does not feed back into the
                    // filter.
                    if (i > 1)
                    {
                        DatoAn[i - 2].IcFilt = DatoAn[i].IcFilt;
                    }
                    salidas[1] = DatoAn[i].IcFilt;
                    entradas[1] = DatoAn[i].Ic;
                }
                // The history is reseeded from the first Io sample, so nothing from the Ic pass
                // carries over.
                for (short k = 1; k <= 4; k = (short)(k + 1))
                {
                    salidas[k] = DatoAn[0].Io;
                    entradas[k] = DatoAn[0].Io;
                }
                for (short i = 0; i <= ultimo; i = (short)(i + 1))
                {
                    DatoAn[i].IoFilt = (0.0181f * DatoAn[i].Io + 0.0543f * entradas[1] + 0.0543f * entradas[2] + 0.0181f * entradas[3] + 0f * entradas[4] - -1.76f * salidas[1] - 1.1829f * salidas[2] - -0.2781f * salidas[3] - 0f * salidas[4]) / 1f;
                    for (short j = 4; j >= 2; j = (short)(j + -1))
                    {
                        salidas[j] = salidas[j - 1];
                        entradas[j] = entradas[j - 1];
                    }
                    if (i > 1)
                    {
                        DatoAn[i - 2].IoFilt = DatoAn[i].IoFilt;
                    }
                    salidas[1] = DatoAn[i].IoFilt;
                    entradas[1] = DatoAn[i].Io;
                }
            }
        }

        /// <summary>
        /// Blanks test Indice of the given sector in place. It zeroes the DatosBin bytes without
        /// changing their length, resets every listed field to zero, empty or false, and clears
        /// both Fat entries for that index. Indice is passed by reference but never changed, and a
        /// null DatosBin throws from Array.Clear.
        /// </summary>
        public void Anula(ref short Indice, HAD_CON_GEN.Sector SectorRen)
        {
            Array.Clear(SectorRen.Ensayo[Indice].DatosBin, 0, SectorRen.Ensayo[Indice].DatosBin.Length);
            SectorRen.Ensayo[Indice].Debounce = 0;
            SectorRen.Ensayo[Indice].DurClose = 0;
            SectorRen.Ensayo[Indice].DurOpen = 0;
            SectorRen.Ensayo[Indice].Fabricante = "";
            SectorRen.Ensayo[Indice].Fecha = "";
            SectorRen.Ensayo[Indice].Hora = "";
            SectorRen.Ensayo[Indice].ID_Operador = "";
            SectorRen.Ensayo[Indice].Interval1 = 0;
            SectorRen.Ensayo[Indice].Interval2 = 0;
            SectorRen.Ensayo[Indice].Modelo = "";
            SectorRen.Ensayo[Indice].Modo_Aux1 = 0;
            SectorRen.Ensayo[Indice].Modo_Aux2 = 0;
            SectorRen.Ensayo[Indice].NombreCircuito = "";
            SectorRen.Ensayo[Indice].NombreEstacion = "";
            SectorRen.Ensayo[Indice].NumFabricacion = 0.0;
            SectorRen.Ensayo[Indice].OffsetClose = 0.0f;
            SectorRen.Ensayo[Indice].OffsetTrip = 0.0f;
            SectorRen.Ensayo[Indice].Operacion = 0;
            SectorRen.Ensayo[Indice].Rcnt1 = "";
            SectorRen.Ensayo[Indice].Rcnt2 = "";
            SectorRen.Ensayo[Indice].Rcnt3 = "";
            SectorRen.Ensayo[Indice].RecLength = 0;
            SectorRen.Ensayo[Indice].RefInterrtptor = "";
            SectorRen.Ensayo[Indice].Trigger = 0;
            SectorRen.Ensayo[Indice].IdTestDelayed = false;
            SectorRen.Ensayo[Indice].SourceCapRetardada = 0;
            SectorRen.Ensayo[Indice].VarDelayCap = 0.0f;
            SectorRen.Ensayo[Indice].CountTiemposRetardo = 0;
            SectorRen.Fat[Indice, 0] = 0;
            SectorRen.Fat[Indice, 1] = 0;
        }

        /// <summary>
        /// Expands a packed test record into a flat 32256-byte buffer (252 blocks of 128) and
        /// returns it through CadCompr with result 1. Null input returns 0 and leaves CadCompr
        /// null. A decode that throws, such as on input that runs out, returns 0 with CadCompr
        /// replaced by a zeroed array of the input's length. Bytes after the last analog block stay
        /// zero.
        /// </summary>
        public int CompressToBytes(ref byte[] CadCompr)
        {
            checked
            {
                int result;
                byte[] salida = new byte[32256];
                int posSalida = 0;
                if (CadCompr == null)
                {
                    result = 0;
                }
                else
                {
                    result = 1;
                    try
                    {
                        // The header holds the number of leading filler blocks, the last digital
                        // block, the first analog block and the last analog block. Two unused
                        // bytes and the scale exponent follow, and packed data starts at byte 7.
                        byte bloquesInicio = CadCompr[0];
                        byte finDigital = CadCompr[1];
                        byte inicioAnalogico = CadCompr[2];
                        byte finAnalogico = CadCompr[3];
                        _ = CadCompr[4];
                        _ = CadCompr[5];
                        byte escala = CadCompr[6];
                        short lectura = 7;
                        // Samples per analog channel are 2^scale × 100, with anything above 1600
                        // set to 2000. Scale 3 gives 800, 4 gives 1600, and 5 would give 3200 but
                        // becomes 2000 — the same values select_tiempo uses.
                        short muestras = (short)Math.Round(Math.Pow(2.0, escala) * 100);
                        if (muestras > 1600)
                        {
                            muestras = 2000;
                        }
                        short bloque = 0;
                        short contadorDigital = 0;
                        string texto = new string(HAD_CON_GEN.Chr(255), 128);
                        // Each block before bloquesInicio is filled with 128 bytes of 255.
                        while (bloque < bloquesInicio)
                        {
                            bloque = (short)(bloque + 1);
                            int k = 0;
                            do
                            {
                                salida[posSalida + k] = 255;
                                k++;
                            }
                            while (k <= 127);
                            posSalida += 128;
                        }
                        short bytesBloque = 0;
                        byte valor = 0;
                        short repeticiones = 0;
                        texto = "";
                        while (bloque <= finDigital)
                        {
                            // Each triple is a byte value followed by a little-endian repeat
                            // count, so value 7 with bytes 44, 1 writes 300 copies. Runs are
                            // copied until ten bytes per analog sample have been produced.
                            if (contadorDigital < muestras * 10)
                            {
                                valor = CadCompr[lectura];
                                repeticiones = (short)(CadCompr[lectura + 1] + CadCompr[lectura + 2] * 256);
                                lectura = (short)(lectura + 3);
                                texto += new string(HAD_CON_GEN.Chr(valor), repeticiones);
                                for (int k = 0; k <= repeticiones - 1; k++)
                                {
                                    salida[posSalida + k] = valor;
                                }
                                posSalida += repeticiones;
                                bytesBloque = (short)unchecked(bytesBloque + repeticiones);
                                contadorDigital = (short)unchecked(contadorDigital + repeticiones);
                                // bytesBloque counts bytes into the current 128-byte block. Each
                                // completed block advances bloque, which ends the loop after
                                // finDigital.
                                while (bytesBloque >= 128)
                                {
                                    bytesBloque = (short)(bytesBloque - 128);
                                    HAD_CON_GEN.Left(texto, 128);
                                    texto = HAD_CON_GEN.Right(texto, texto.Length - 128);
                                    bloque = (short)(bloque + 1);
                                }
                            }
                            else
                            {
                                // Once the digital samples are complete, the rest of the block is
                                // filled with 63. Since texto is then emptied, each later block up
                                // to finDigital gets a full 128 bytes of 63.
                                short relleno = (short)(128 - texto.Length);
                                if (relleno == 0)
                                {
                                    relleno = 128;
                                }
                                contadorDigital = (short)unchecked(contadorDigital + relleno);
                                texto += new string(HAD_CON_GEN.Chr(63), relleno);
                                for (int k = 0; k <= relleno - 1; k++)
                                {
                                    salida[posSalida + k] = 63;
                                }
                                posSalida += relleno;
                                texto = "";
                                bloque = (short)(bloque + 1);
                            }
                        }
                        texto = new string(HAD_CON_GEN.Chr(255), 128);
                        // Gap blocks between the digital end and inicioAnalogico are filled with
                        // 255.
                        while (bloque < inicioAnalogico)
                        {
                            bloque = (short)(bloque + 1);
                            int k = 0;
                            do
                            {
                                salida[posSalida + k] = 255;
                                k++;
                            }
                            while (k <= 127);
                            posSalida += 128;
                        }
                        bytesBloque = 0;
                        short dato = 0;
                        contadorDigital = 0;
                        // One 13-slot ring per analog channel, using rows 0 and 1. A ring is empty
                        // when its read and write indices are equal.
                        short[,] bufferCanal = new short[3, 14];
                        byte[] lecturaBuffer = new byte[3];
                        byte[] escrituraBuffer = new byte[3];
                        lecturaBuffer[0] = 0;
                        lecturaBuffer[1] = 0;
                        escrituraBuffer[0] = 0;
                        escrituraBuffer[1] = 0;
                        int combinado;
                        string hex;
                        while (bloque <= finAnalogico)
                        {
                            if (contadorDigital < muestras)
                            {
                                // Words are read until both rings hold a value, so that one sample
                                // per channel can be written in each step.
                                while ((lecturaBuffer[0] == escrituraBuffer[0]) | (lecturaBuffer[1] == escrituraBuffer[1]))
                                {
                                    // Each word is two little-endian bytes, turned into a signed
                                    // 16-bit value.
                                    combinado = (int)Math.Round(CadCompr[lectura] + CadCompr[lectura + 1] * 256.0);
                                    if (combinado >= 32768)
                                    {
                                        dato = (short)(combinado - 65536);
                                    }
                                    else
                                    {
                                        dato = (short)combinado;
                                    }
                                    lectura = (short)(lectura + 2);
                                    // Bits 8–10 give how many copies to store (0 to 7) and bit 11
                                    // selects the channel; the stored value keeps all other bits.
                                    // Example: bytes 0x80, 0x42 form 0x4280, which stores two
                                    // copies of 0x4080 for channel 0.
                                    short copias = (short)Math.Round((short)(dato & 1792) / 256.0);
                                    byte canal = (byte)Math.Round((short)(dato & 2048) / 2048.0);
                                    short ultimaCopia = (short)(copias - 1);
                                    for (short copia = 0; copia <= ultimaCopia; copia = (short)(copia + 1))
                                    {
                                        bufferCanal[canal, escrituraBuffer[canal]] = (short)(dato & -3841);
                                        escrituraBuffer[canal] = (byte)(escrituraBuffer[canal] + 1);
                                        if (escrituraBuffer[canal] == 13)
                                        {
                                            escrituraBuffer[canal] = 0;
                                        }
                                    }
                                }
                                // Channel 0 is written before channel 1, each as two bytes taken
                                // from its four-digit hex text, last two digits first. So 0x4080
                                // becomes 0x80, 0x40, which ProcesaDatos reads as 513.
                                combinado = bufferCanal[0, lecturaBuffer[0]];
                                hex = HAD_CON_GEN.Right("0000" + HAD_CON_GEN.Hex(combinado), 4);
                                salida[posSalida] = (byte)Math.Round(HAD_CON_GEN.Val("&H" + HAD_CON_GEN.Mid(hex, 3, 2)));
                                salida[posSalida + 1] = (byte)Math.Round(HAD_CON_GEN.Val("&H" + HAD_CON_GEN.Mid(hex, 1, 2)));
                                posSalida += 2;
                                lecturaBuffer[0] = (byte)(lecturaBuffer[0] + 1);
                                if (lecturaBuffer[0] == 13)
                                {
                                    lecturaBuffer[0] = 0;
                                }
                                combinado = bufferCanal[1, lecturaBuffer[1]];
                                hex = HAD_CON_GEN.Right("0000" + HAD_CON_GEN.Hex(combinado), 4);
                                salida[posSalida] = (byte)Math.Round(HAD_CON_GEN.Val("&H" + HAD_CON_GEN.Mid(hex, 3, 2)));
                                salida[posSalida + 1] = (byte)Math.Round(HAD_CON_GEN.Val("&H" + HAD_CON_GEN.Mid(hex, 1, 2)));
                                posSalida += 2;
                                lecturaBuffer[1] = (byte)(lecturaBuffer[1] + 1);
                                if (lecturaBuffer[1] == 13)
                                {
                                    lecturaBuffer[1] = 0;
                                }
                            }
                            else
                            {
                                // Past the sample count, each step writes four zero bytes until
                                // finAnalogico is reached.
                                dato = 0;
                                salida[posSalida] = 0;
                                posSalida++;
                                salida[posSalida] = 0;
                                posSalida++;
                                salida[posSalida] = 0;
                                posSalida++;
                                salida[posSalida] = 0;
                                posSalida++;
                            }
                            // contadorDigital now counts analog steps; at four bytes per step, a
                            // new block begins every 32 steps.
                            contadorDigital = (short)(contadorDigital + 1);
                            bytesBloque = (short)(bytesBloque + 4);
                            if (bytesBloque == 128)
                            {
                                bytesBloque = 0;
                                bloque = (short)(bloque + 1);
                            }
                        }
                        // The caller's array is replaced with the expanded buffer here, and only
                        // when no exception occurred.
                        CadCompr = salida;
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        result = 0;
                        CadCompr = new byte[CadCompr.Length - 1 + 1];
                        ProjectData.ClearProjectError();
                    }
                }
                return result;
            }
        }
    }
}
