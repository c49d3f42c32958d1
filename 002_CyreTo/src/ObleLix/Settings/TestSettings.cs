/*
 * Test parameter set that extends the compressed test record with contact resistances, calibration
 * factors received from the device, and helpers that convert between 0-based stored indexes and
 * 1-based codes. SetCalibrationValue routes a received variable into the matching calibration
 * property by its identifier. CopyFrom takes a record whose RecLength, Operacion, Trigger and
 * Debounce are 1-based and shifts them to 0-based, while CopyFromEDB copies every field as is. The
 * ByIdxOne properties and the Is...Selected checks read the stored 0-based values back as 1-based
 * codes.
 */
using System;
using Seltetec.clases;
using static Seltetec.Componentes.CYMEVIA700Core;
using Seltetec.Libreria;
using Seltetec.Targets;
using LANDABEX.Targets;
using CyreTo;
using static VBDataStruct.HAD_CON_GEN;

namespace ObleLix.Settings
{
    public class TestSettings : Ensayos_Comprimidos
    {
        #region members

        public const float OFFSET_BY_DEFAULT = 1.2795f;
        public float ResistenciaContacto1
        {
            get;
            set;
        }

        public float ResistenciaContacto2
        {
            get;
            set;
        }

        public float ResistenciaContacto3
        {
            get;
            set;
        }

        /// <summary>
        /// NonSerialized on the backing field keeps it out of field-based serialization;
        /// XmlSerializer works from public properties and does not consult this attribute.
        /// </summary>
        [field: NonSerialized]
        public float CalibracionVRef { get; set; } = 1.0f;

        [field: NonSerialized]
        public float CalibracionISense { get; set; } = 1.0f;

        [field: NonSerialized]
        public float CalibracionIClose { get; set; } = 1.0f;

        [field: NonSerialized]
        public float CalibracionITrip { get; set; } = 1.0f;

        /// <summary>
        /// Gains start at 1.0 and the offset properties below start at 0 until something assigns
        /// them.
        /// </summary>
        [field: NonSerialized]
        public float CalibracionGananciaRangoHAnalogInput { get; set; } = 1.0f;

        [field: NonSerialized]
        public float CalibracionGananciaRangoLAnalogInput { get; set; } = 1.0f;

        /// <summary>
        /// SetCalibrationValue fills these FromDevice pairs from received data; it never sets the
        /// plain gain and offset properties.
        /// </summary>
        [field: NonSerialized]
        public float CalibracionGananciaRangoHAnalogInputFromDevice { get; set; } = 1.0f;

        [field: NonSerialized]
        public float CalibracionGananciaRangoLAnalogInputFromDevice { get; set; } = 1.0f;

        [field: NonSerialized]
        public float CalibracionOffsetRangoHAnalogInput { get; set; }

        [field: NonSerialized]
        public float CalibracionOffsetRangoLAnalogInput { get; set; }

        [field: NonSerialized]
        public float CalibracionOffsetRangoHAnalogInputFromDevice { get; set; }

        [field: NonSerialized]
        public float CalibracionOffsetRangoLAnalogInputFromDevice { get; set; }

        [field: NonSerialized]
        public uint NEWVAR_CountTiempoRetardo { get; set; } = 0;

        //Variable para mostar/ocultar alarma para encoder pos+neg cuando es un test retardado
        [field: NonSerialized]
        public bool AlarmEncoderModoComunTestTIempo { get; set; }

        public string Company { get; set; } = "ExampleMaker";

        public string Contact { get; set; } = "www.examplemaker.example";
        #endregion

        #region methods

        public TestSettings() { }
        #endregion

        /// <summary>
        /// Metodo interno del SW. No acceder
        /// </summary>
        internal void Initialize()
        {
        }

        public void SetReadValue(object _data)
        {
            // The explicit cast throws InvalidCastException for any other type, while null passes
            // and makes ?. skip the read; the returned value is not stored.
            var id = (CMDRecvFromIRQ)_data;
            id?.GetValue();
        }


        public void SetCalibrationValue(object _data)
        {
            var _error = new Error();
            var id = (CMDRecvFromIRQ)_data;
            // A null argument is ignored silently; a value that cannot become a float is recorded
            // in _error, and nothing is assigned.
            if (id!=null)
            {
                float valor = 0.0f;
                try { valor = Convert.ToSingle(id.GetValue()); }
                catch(Exception ex) { _error.setError(ex); }

                if (_error.IsOk)
                {
                    // Range, mode and sample-rate identifiers return without storing anything; an
                    // identifier not listed here falls out of the switch with no effect.
                    switch ((CONST.IDENTIFIERS)id.variable_Id)
                    {
                        case CONST.IDENTIFIERS.byteSeleccionINPUTRange:
                            return;
                        case CONST.IDENTIFIERS.byteSeleccionInputFREERunningMode:
                            return;
                        case CONST.IDENTIFIERS.byteSeleccionRangeAnalog:
                            return;                            
                        case CONST.IDENTIFIERS.byteSampleRateMonitores:
                            return;
                        case CONST.IDENTIFIERS.byteSampleRateCorrientes:                            
                            return;
                        case CONST.IDENTIFIERS.byteSampleRateExternas:
                            return;

                        // The VRef, ISense, IClose and ITrip gains go straight into their
                        // Calibracion properties.
                        case CONST.IDENTIFIERS.byteGananciaVRef:
                            CalibracionVRef = Convert.ToSingle(valor);
                            break;
                        case CONST.IDENTIFIERS.byteGananciaISense:
                            CalibracionISense = Convert.ToSingle(valor);
                            break;
                        case CONST.IDENTIFIERS.byteGananciaIClose:
                            CalibracionIClose = Convert.ToSingle(valor);
                            break;
                        case CONST.IDENTIFIERS.byteGananciaITrip:
                            CalibracionITrip = Convert.ToSingle(valor);
                            break;

                        // Analog input gains and offsets land only in the FromDevice properties
                        // and leave the locally set pairs untouched.
                        case CONST.IDENTIFIERS.byteGananciaRangeHAnalogInput:
                            CalibracionGananciaRangoHAnalogInputFromDevice = Convert.ToSingle(valor);
                            break;
                        case CONST.IDENTIFIERS.byteGananciaRangeLAnalogInput:
                            CalibracionGananciaRangoLAnalogInputFromDevice = Convert.ToSingle(valor);
                            break;

                        case CONST.IDENTIFIERS.byteOffsetRangeHAnalogInput:
                            CalibracionOffsetRangoHAnalogInputFromDevice = Convert.ToSingle(valor);
                            break;
                        case CONST.IDENTIFIERS.byteOffsetRangeLAnalogInput:
                            CalibracionOffsetRangoLAnalogInputFromDevice = Convert.ToSingle(valor);
                            break;
                    }
                }
            }
        }

        public byte OperationByIdxOne
        {
            // The stored value is 0-based; adding one gives the 1-based code, and the byte cast
            // wraps 255 to 0.
            get { return (byte)(Operacion + 1); }
        }
        
        /// <summary>
        /// Maps the 0-based RecLength to a record length that doubles up to 1600 and caps at 2000:
        /// index 2 gives 800, and index 4 or any out-of-range value gives 2000.
        /// </summary>
        public int select_RecLength()
        {
            int result = 0;

            switch (RecLength)
            {
                case 0:
                    result = 200;
                    break;
                case 1:
                    result = 400;
                    break;
                case 2:
                    result = 800;
                    break;
                case 3:
                    result = 1600;
                    break;
                case 4:
                    result = 2000;
                    break;
                default:
                    result = 2000; //valor por defecto
                    break;
            }

            return result;
        }

        public byte TriggerByIdxOne
        {
            get { return (byte)(Trigger + 1); }
        }

        public byte DebounceByIdxOne
        {
            get { return (byte)(Debounce + 1); }
        }

        public byte SourceCapRetardadaByIdxOne
        {
            get { return (byte)(SourceCapRetardada + 1); }
        }

        public byte RecLengthByIdxOne
        {
            get { return (byte)(RecLength + 1); }
        }

        /// <summary>
        /// Use this for records that hold 1-based RecLength, Operacion, Trigger and Debounce;
        /// SourceCapRetardada is copied without the shift.
        /// </summary>
        public bool CopyFrom(Ensayos_Comprimidos _ensayo)
        {
            // Null leaves every field unchanged and returns false; otherwise every listed field is
            // overwritten and the result is true.
            if (null == _ensayo)
                return false;

            this.RecLength = GetValueFromIndex1ToIndex0(_ensayo.RecLength);
            this.SourceCapRetardada = _ensayo.SourceCapRetardada;
            this.Operacion = GetValueFromIndex1ToIndex0(_ensayo.Operacion);
            this.Trigger = GetValueFromIndex1ToIndex0(_ensayo.Trigger);
            this.Debounce = GetValueFromIndex1ToIndex0(_ensayo.Debounce);
            this.DurClose = _ensayo.DurClose;
            this.DurOpen = _ensayo.DurOpen;
            this.Interval1 = _ensayo.Interval1;
            this.Interval2 = _ensayo.Interval2;
            this.Rcnt1 = _ensayo.Rcnt1;
            this.Rcnt2 = _ensayo.Rcnt2;
            this.Rcnt3 = _ensayo.Rcnt3;
            this.Fecha = _ensayo.Fecha;
            this.Hora = _ensayo.Hora;
            this.OffsetTrip = _ensayo.OffsetTrip;
            this.OffsetClose = _ensayo.OffsetClose;
            this.NumFabricacion = _ensayo.NumFabricacion;
            this.IdTestDelayed = _ensayo.IdTestDelayed;
            this.VarDelayCap = _ensayo.VarDelayCap;
            this.CountTiemposRetardo = _ensayo.CountTiemposRetardo;
            this.NombreEstacion = _ensayo.NombreEstacion;
            this.NombreCircuito = _ensayo.NombreCircuito;
            this.RefInterrtptor = _ensayo.RefInterrtptor;
            this.Fabricante = _ensayo.Fabricante;
            this.Modelo = _ensayo.Modelo;
            this.ID_Operador = _ensayo.ID_Operador;
            
            return true;
        }

        /// <summary>
        /// Counterpart of CopyFrom for records that already hold 0-based values: every field,
        /// including the four index fields, is copied unchanged.
        /// </summary>
        public bool CopyFromEDB(Ensayos_Comprimidos _ensayo)
        {
            if (null == _ensayo)
                return false;

            this.RecLength = (_ensayo.RecLength);
            this.SourceCapRetardada = _ensayo.SourceCapRetardada;
            this.Operacion = _ensayo.Operacion;
            this.Trigger = _ensayo.Trigger;
            this.Debounce = _ensayo.Debounce;
            this.DurClose = _ensayo.DurClose;
            this.DurOpen = _ensayo.DurOpen;
            this.Interval1 = _ensayo.Interval1;
            this.Interval2 = _ensayo.Interval2;
            this.Rcnt1 = _ensayo.Rcnt1;
            this.Rcnt2 = _ensayo.Rcnt2;
            this.Rcnt3 = _ensayo.Rcnt3;
            this.Fecha = _ensayo.Fecha;
            this.Hora = _ensayo.Hora;
            this.OffsetTrip = _ensayo.OffsetTrip;
            this.OffsetClose = _ensayo.OffsetClose;
            this.NumFabricacion = _ensayo.NumFabricacion;
            this.IdTestDelayed = _ensayo.IdTestDelayed;
            this.VarDelayCap = _ensayo.VarDelayCap;
            this.CountTiemposRetardo = _ensayo.CountTiemposRetardo;
            this.NombreEstacion = _ensayo.NombreEstacion;
            this.NombreCircuito = _ensayo.NombreCircuito;
            this.RefInterrtptor = _ensayo.RefInterrtptor;
            this.Fabricante = _ensayo.Fabricante;
            this.Modelo = _ensayo.Modelo; ;
            this.ID_Operador = _ensayo.ID_Operador;

            return true;
        }

        protected byte GetValueFromIndex1ToIndex0(byte _value)
        {
            // Subtracts one with a floor of zero, computed in int so a byte 0 cannot underflow: 5
            // gives 4, 2 gives 1, and both 1 and 0 give 0. For a stored value t up to 254,
            // applying this to t+1 returns t, so it reverses the ByIdxOne properties.
            return (byte)(_value - 1 > 0 ? _value - 1 : 0);
        }

        internal bool IsMovementTriggerSelected
        {
            get
            {
                // Code 7 corresponds to stored Trigger 6.
                return 7 == TriggerByIdxOne;
            }
        }

        internal bool IsMovementDelayedSelected
        {
            get
            {
                // Code 5 corresponds to stored SourceCapRetardada 4.
                return 5 == SourceCapRetardadaByIdxOne;
            }
        }
        internal bool IsTriggerDelayedSelected
        {
            get
            {
                // Code 6 corresponds to stored Trigger 5, so this and IsMovementTriggerSelected
                // can never both be true.
                return 6 == TriggerByIdxOne;
            }
        }

        public bool IsMovementSelected
        {
            get
            {
                // True for trigger code 7 on its own, or for trigger code 6 together with delayed
                // source code 5.
                return IsMovementTriggerSelected || (IsTriggerDelayedSelected && IsMovementDelayedSelected);
            }
        }

        public bool IsTriggerOpertionSelected
        {
            get
            {
                // Code 1 corresponds to stored Trigger 0, which is also what CopyFrom stores for
                // an incoming 0 or 1.
                return 1 == TriggerByIdxOne;
            }
        }
    }//end class

}
