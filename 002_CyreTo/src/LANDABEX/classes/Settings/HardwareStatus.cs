/*
 * Holds the last-known device state decoded from reply bytes: three main contacts, two auxiliary
 * outputs with their configuration and polarity, the analog measurement and the battery readings.
 * setIndicatorStatus reads bytes 1 to 7 and setMeasures reads bytes 8 to 12 of the same status
 * buffer. The measurement conversion depends on the static ModeAnalogInputMeasure, on
 * AnalogInputRange and on calibration values from the shared CYMEVIADevice settings, so these
 * should be current when a frame is decoded. Aux configuration changes are reported through
 * FireEventStatusConfigChanged.
 */
using System;
using System.Xml.Serialization;

using Seltetec.clases.Utils;

using static VBDataStruct.HAD_CON_GEN;
using static LANDABEX.Targets.CONST;
using static Seltetec.Componentes.CYMEVIA700Core;


namespace LANDABEX.classes.Settings
{
    public class HardwareStatus
    {
        /// <summary>
        /// Raised by setConfigStatus with 1 for Aux1 or 2 for Aux2, only when that aux setting
        /// changes to a new value from 0 to 2. DisposeEvent clears it.
        /// </summary>
        public event EventStatusConfigChanged FireEventStatusConfigChanged; 
        public delegate void EventStatusConfigChanged(byte _indexAux);

        #region private constantes 
        
        // Put digitals only in POST700
        private const byte MAIN1_POS = 1;
        private const byte MAIN2_POS = 2;
        private const byte MAIN3_POS = 3;

        private const byte AUX1_POS = 4;
        private const byte AUX2_POS = 5;

        /// <summary>
        /// Offsets into the status buffer read by setIndicatorStatus; setMeasures additionally
        /// needs the buffer to reach index 12.
        /// </summary>
        private const byte AUX1_CONFIG_POS = 6;
        private const byte AUX2_CONFIG_POS = 7;

        /// <summary>
        /// Byte 8 holds flags: bit 0 enabled, bit 4 saturated, and bit 5 saturated by level.
        /// </summary>
        private const byte IS_MEASURE_ENABLED = 8;
        private const byte MEASURE_1_L = 9;
        private const byte MEASURE_1_H = 10;

        private const byte MEASURE_2_L = 11;
        private const byte MEASURE_2_H = 12;

        // Considerado como hiloop
        private const byte POSITIVE_POLARITY = 0;
        /// <summary>
        /// setConfigStatus accepts only these two values from the high nibble of a config byte and
        /// ignores others.
        /// </summary>
        private const byte NEGATIVE_POLARITY = 1;

        private const byte MEASURE_ENABLED = 1;
        private const byte MEASURE_DISABLED = 0;

        private const byte MEASURE_SATURATED = 1;
        private const byte MEASURE_NO_SATURATED = 0;

        // Diseño Hardware
        public const float GAIN_TEORICA_RL = 0.0005995896f;
        public const float OFFSET_TEORICA_RL = 1.22131908f;

        public const float GAIN_TEORICA_RH = 0.002786402f;
        public const float OFFSET_TEORICA_RH = 5.675694f;

        public const float GAIN_TEORICA_VoC_RH = 0.002786402f;
        public const float OFFSET_TEORICA_VoC_RH = 5.675694f;

        // Modos de medidas de input
        public const byte MODE_NORMAL_VOLTAGE = 0; /*MFX_INPUTS_RATIO1 / MFX_INPUTS_RATIO2 */
        public const byte MODE_ADJUST_CUENTAS = 1; /*MFX_CAL_GAIN_A0..3 / MFX_CAL_OFFSET_B0..3*/

        /// <summary>
        /// Used in both count-to-voltage formulas in setMeasures and, through the constants it
        /// yields, in CalcularGainVRef.
        /// </summary>
        public const float VREF_LOC = 2.512f;

        // OPEN = NOT CONNECTED...
        // INDICADORES DE ESTADO (Cortocircuitos, ESTADO APERTURA CIERRE Y PREINYECCION)
        public const byte OPEN = 0;
        /// <summary>
        /// Contacts store the raw device byte, so a value other than these three is kept as is and
        /// matches none of the IsMain checks.
        /// </summary>
        public const byte CLOSED = 1;
        public const byte PREINJECTION = 2;

        // Bateria
        protected const byte BATTERY_LOADING_POSITION = 8;
        /// <summary>
        /// setBatteryValues rejects buffers shorter than this: two four-byte floats plus the
        /// loading byte.
        /// </summary>
        protected const ushort MAX_BYTES_INFO_BATTERY = 9;

        public const byte NO_LOADING = 0;
        public const byte LOADING = 1;
        #endregion


        #region Propiedades
        public byte Aux1 { get; set; } = OPEN;
        public byte Aux2 { get; set; } = OPEN;
        public byte Aux1Setting { get; set; } = OPEN;
        public byte Aux2Setting { get; set; } = OPEN;
        public byte Aux1Polarity { get; set; } = OPEN;
        public byte Aux2Polarity { get; set; } = OPEN;
        public byte Contact1 { get; set; } = OPEN;
        public byte Contact2 { get; set; } = OPEN;
        public byte Contact3 { get; set; } = OPEN;
        public bool IsMeasureEnabled { get; set; } = false;
        public bool IsMeasureSaturated { get; set; } = false;
        public bool IsMeasureSaturatedByLevel { get; set; } = false;

        /// <summary>
        /// True if either saturation flag from byte 8 is set; both are forced false while
        /// measurement is disabled.
        /// </summary>
        public bool IsSaturated
        {
            get
            {
                return IsMeasureSaturated || IsMeasureSaturatedByLevel;  
            }
        }

        public ushort Measure1 { get; set; } = 0;

        public ushort Measure2 { get; set; } = 0;

        /// <summary>
        /// Set only in adjust mode. Normal-mode decoding leaves the previous value, and disabled
        /// measurement zeroes it.
        /// </summary>
        public float MeasureCuentas { get; set; } = 0f;

        public double MeasureAsVoltage { get; set; } = 0f;


        /// <summary>
        /// Computed in setMeasures as MeasureAsVoltage times GainAnalog for both decoding modes.
        /// </summary>
        public double MeasureFinal { get; set; } = 0f;

        // Setting de la entrada - modo digital / modo voltaje
        public byte InputMode { get; set; } = 1;


        // Setting del factor de conversion de digital
        public double InputDigitalRatio1 { get; set; } = 1.0;

        public double InputDigitalRatio2 { get; set; } = 1.0;

        // Unidades de la entrada
        public string InputDigitalUnit { get; set; } = INPUT_CONFIG.UNITS_DIGITAL[0];

        public string InputAnalogUnit { get; set; } = INPUT_CONFIG.UNITS[0];


        // Tipo de escala AN_IN_RANGE_LOW - 0
        public byte AnalogInputRange { get; set; } = 0;

        // Factor de conversion de tension
        protected float GainVref
        {
            get
            {
                return Seltetec.Componentes.CYMEVIA700Core.Device.settings.testSettings.CalibracionVRef;
            }
        }

        /// <summary>
        /// Static, so changing the mode on one instance changes how every HardwareStatus decodes
        /// measurements and what ModeAnalogInput reports.
        /// </summary>
        public static byte ModeAnalogInputMeasure { get; set; } = HardwareStatus.MODE_NORMAL_VOLTAGE;

        protected bool IsInputInModenormal
        {
            get { return ModeAnalogInputMeasure == HardwareStatus.MODE_NORMAL_VOLTAGE; }
        }

        protected bool IsInputInModeAdjust
        {
            get { return ModeAnalogInputMeasure == HardwareStatus.MODE_ADJUST_CUENTAS; }
        }


        /// <summary>
        /// 0 in normal mode, and 1 for any other mode value. The write commands shift it into bit 4
        /// of RAM variable 42.
        /// </summary>
        public byte ModeAnalogInput
        {
            get
            {
                return (byte)((IsInputInModenormal==true) ? 0 : 1);
            }
        }

        /// <summary>
        /// setMeasures uses the low-range formula only for 0, and any other value, not just 1,
        /// takes the high-range formula.
        /// </summary>
        public bool IsAnalogRangeLow
        {
            get
            {
                return this.AnalogInputRange == 0;
            }
        }

        public bool IsAnalogRangeHigh
        {
            get
            {
                return this.AnalogInputRange == 1;
            }
        }

        /// <summary>
        /// InputMode 2 is digital and 1 is analog, and the default 1 is analog. Any other value
        /// makes both checks false.
        /// </summary>
        public bool IsDigitalInput
        {
            get
            {
                return InputMode == 2;
            }
        }

        public bool IsAnalogInput
        {
            get
            {
                return InputMode == 1;
            }
        }

        /// <summary>
        /// Ratio of the first analog pair, e.g. P1_1 = 10 and P1_2 = 2 give 5. A zero divisor falls
        /// back to 1 instead of dividing by zero. The P2 pair is not read here.
        /// </summary>
        public double GainAnalog { 
            get
            {
                if (InputAnalogRatioP1_2 != 0f)
                    return (InputAnalogRatioP1_1 / InputAnalogRatioP1_2);

                return 1.0f; // Valor no nulo
            }
        }

        public double OffsetAnalog {
            get; set;
        }


        // Setting del factor de conversion de analogico
        public double InputAnalogRatioP1_1 { get; set; } = 1.0;

        public double InputAnalogRatioP1_2 { get; set; } = 1.0;

        public double InputAnalogRatioP2_1 { get; set; } = 1.0;

        public double InputAnalogRatioP2_2 { get; set; } = 1.0;


        // Bit de control de señal - medida AC - DC
        [XmlIgnore]
        public byte Input_ACDC_Measure { get; set; } = 0;

        public void Reset_input_ACDC_Measure()
        {
            Input_ACDC_Measure = 0;
        }

        /// <summary>
        /// Input_ACDC_Measure 1 means AC and 0 means DC; any other value is neither. XmlIgnore
        /// keeps the value out of XML serialization.
        /// </summary>
        public bool IsACMeasure
        {
            get
            {
                return Input_ACDC_Measure == 1;
            }
        }

        public bool IsDCMeasure
        {
            get
            {
                return Input_ACDC_Measure == 0;
            }
        }

        public bool IsValueACMeasure(Int16 _value)
        {
            return _value == 1;
        }

        public bool IsValueDCMeasure(Int16 _value)
        {
            return _value == 0;
        }

        // Tension interna
        public float BatteryValue1 { get; set; } = 0;

        public float BatteryValue2 { get; set; } = 0;

        public byte BatteryLoading { get; set; } = 0;

        public bool IsBatteryLoading
        {
            get
            {
                // Equivalent to BatteryLoading == LOADING; any other byte reads as not loading.
                return (byte)((BatteryLoading == LOADING) ? 1 : 0) == 1 ;
            }
        }


        public byte StatusDCOk { get; set; } = 0;
        #endregion


        #region Constructor

        internal HardwareStatus()
        {
        }

        /// <summary>
        /// Setting the event to null drops all subscribers at once.
        /// </summary>
        public void DisposeEvent()
        {

            if (FireEventStatusConfigChanged != null)
                FireEventStatusConfigChanged = null;
        }
        #endregion


        #region BasicMethods
        /// <summary>
        /// Any nonzero byte counts as active, so aux states collapse to OPEN or CLOSED.
        /// </summary>
        protected bool IsActive(byte _data)
        {
            return _data > OPEN;
        }


        #region Check Open-Close Posiciones
        public bool IsAux1Closed()
        {
            return Aux1 == CLOSED;
        }

        public bool IsAux2Closed()
        {
            return Aux2 == CLOSED;
        }

        public bool IsMain1Closed()
        {
            return Contact1 == CLOSED;
        }

        public bool IsMain2Closed()
        {
            return Contact2 == CLOSED;
        }

        public bool IsMain3Closed()
        {
            return Contact3 == CLOSED;
        }

        public bool IsMain1Open()
        {
            return Contact1 == OPEN;
        }

        public bool IsMain2Open()
        {
            return Contact2 == OPEN;
        }

        public bool IsMain3Open()
        {
            return Contact3 == OPEN;
        }


        // Posicion para señalización en modo preinyección
        public bool IsMain1Preinjection()
        {
            return Contact1 == PREINJECTION;
        }

        public bool IsMain2Preinjection()
        {
            return Contact2 == PREINJECTION;
        }

        public bool IsMain3Preinjection()
        {
            return Contact3 == PREINJECTION;
        }
        #endregion

        #region Set Methods

        /// <summary>
        /// Expects at least 8 bytes; offset 0 is not read. Main contacts keep the raw byte (0 open,
        /// 1 closed, 2 preinjection). Aux states become CLOSED for any nonzero byte. The aux config
        /// bytes go through setConfigStatus, which may raise the event.
        /// </summary>
        internal void setIndicatorStatus(ref byte[] data)
        {
            setMainStatus(MAIN1_POS, data[MAIN1_POS]);
            setMainStatus(MAIN2_POS, data[MAIN2_POS]);
            setMainStatus(MAIN3_POS, data[MAIN3_POS]);

            setStatus(AUX1_POS, IsActive(data[AUX1_POS]));
            setStatus(AUX2_POS, IsActive(data[AUX2_POS]));

           setConfigStatus(AUX1_CONFIG_POS, data[AUX1_CONFIG_POS]);
           setConfigStatus(AUX2_CONFIG_POS, data[AUX2_CONFIG_POS]);
        }

        /// <summary>
        /// Needs at least 13 bytes. When bit 0 of byte 8 is clear, all measurement values and
        /// saturation flags are zeroed and bytes 9 to 12 are ignored.
        /// </summary>
        internal void setMeasures(ref byte[] data)
        {
            IsMeasureEnabled = ((data[IS_MEASURE_ENABLED]&MEASURE_ENABLED)>0);
            if ( (IsMeasureEnabled))
            {
                IsMeasureSaturated = ((data[IS_MEASURE_ENABLED] & 0x10) > 0);
                IsMeasureSaturatedByLevel = ((data[IS_MEASURE_ENABLED] & 0x20) > 0);
            }
            else
            {
                IsMeasureSaturated = false;
                IsMeasureSaturatedByLevel = false;
            }

            if ( (IsMeasureEnabled))
            {
                // Raw 16-bit values with the low byte first in the buffer, so byte 9 = 0x34 and
                // byte 10 = 0x12 give Measure1 = 0x1234.
                Measure1 = (ushort)((data[MEASURE_1_H] << 8) + (data[MEASURE_1_L]));
                Measure2 = (ushort)((data[MEASURE_2_H] << 8) + (data[MEASURE_2_L]));

                // Read before the branch and applied to either decoding path when MeasureFinal is
                // computed.
                double Gain = this.GainAnalog;

                // Despues de leer la medida no se debe poner el InputMode a modo Voltage
                if (IsInputInModeAdjust)
                {
                    // In adjust mode the same four bytes, 9, 10, 11 and 12 in that order, are
                    // reinterpreted as a float in BitConverter's host byte order and treated as
                    // counts.
                    byte[] valorConFloat = new byte[4] { data[MEASURE_1_L], data[MEASURE_1_H], data[MEASURE_2_L], data[MEASURE_2_H] };
                    MeasureCuentas = BitConverter.ToSingle(valorConFloat, 0);

                    float MAX_RANGE_RH = Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.testSettings.CalibracionGananciaRangoHAnalogInputFromDevice;
                    float MAX_RANGE_RL = Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.testSettings.CalibracionGananciaRangoLAnalogInputFromDevice;
                    float OFFSET_RH = Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.testSettings.CalibracionOffsetRangoHAnalogInputFromDevice;
                    float OFFSET_RL = Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.testSettings.CalibracionOffsetRangoLAnalogInputFromDevice;

                    // Each count is scaled by VREF_LOC * GainVref / 4096, divided by a range
                    // constant and multiplied by the device range gain, and then the range offset
                    // term is subtracted. For example, 4096 counts with GainVref 1 give 2.512
                    // before the range constant.
                    if (IsAnalogRangeLow)
                        MeasureAsVoltage = (MeasureCuentas * (VREF_LOC * GainVref / 4096f) / 1.0220871f * MAX_RANGE_RL - (VREF_LOC * GainVref * 0.48968408f + OFFSET_RL));
                    else
                        MeasureAsVoltage = (MeasureCuentas * (VREF_LOC * GainVref / 4096f) / 0.2199316f * MAX_RANGE_RH - (VREF_LOC * GainVref * 2.2757065f + OFFSET_RH));
                }
                else
                {
                    // Normal mode passes the same four bytes in the same order to
                    // fnc_Math.Array2FloatConverter and uses the result directly as the voltage.
                    byte[] valorConFloat = new byte[4];
                    valorConFloat[0] = 0;
                    valorConFloat[3] = data[MEASURE_2_H];
                    valorConFloat[2] = data[MEASURE_2_L];
                    valorConFloat[1] = data[MEASURE_1_H];
                    valorConFloat[0] = data[MEASURE_1_L];

                    double fValue = (double)(fnc_Math.Array2FloatConverter(valorConFloat));
                    MeasureAsVoltage = fValue;
                }

                // Para todos los casos
                MeasureFinal = MeasureAsVoltage * Gain; // COEFICIENTES:: Ahora podemos definir los gain...
            }
            else
            {
                this.Measure1 = 0;
                this.Measure2 = 0;
                this.MeasureCuentas = 0;
                this.MeasureAsVoltage = 0;
                this.MeasureFinal = 0;
            }
        }

        // CASO muy especial
        public float CalcularGainVRef(float _MeasureCuentas, float _MeasureAsVoltage)
        {
            // Inverts the high-range formula of setMeasures to solve for GainVref. Here
            // 0.00061328127 equals VREF_LOC / 4096 and 5.716575 equals VREF_LOC * 2.2757065, both
            // taken with GainVref = 1. So V = G * (ValorCuentainVRef100 - 5.716575) - OFFSET_RH
            // rearranges to the returned value. A zero denominator gives infinity or NaN in float
            // arithmetic rather than an exception.
            float MAX_RANGE_RH = Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.testSettings.CalibracionGananciaRangoHAnalogInputFromDevice;
            float MAX_RANGE_RL = Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.testSettings.CalibracionGananciaRangoLAnalogInputFromDevice;
            float OFFSET_RH = Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.testSettings.CalibracionOffsetRangoHAnalogInputFromDevice;
            float OFFSET_RL = Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.settings.testSettings.CalibracionOffsetRangoLAnalogInputFromDevice;

            float ValorCuentainVRef100 = (_MeasureCuentas * 0.00061328127f / 0.2199316f * MAX_RANGE_RH);

            float Offset_for_8_6 = 5.716575f;

            return ( ( _MeasureAsVoltage + OFFSET_RH) / ( ValorCuentainVRef100 - Offset_for_8_6));
        }

       

        /// <summary>
        /// Indexes other than AUX1_POS and AUX2_POS are ignored.
        /// </summary>
        protected void setStatus(byte index_, bool active_)
        {
            switch(index_)
            {
                case AUX1_POS:
                    Aux1 = active_ ? CLOSED : OPEN;
                    break;

                case AUX2_POS:
                    Aux2 = active_ ? CLOSED : OPEN;
                    break;
            }
        }

        protected void setMainStatus(byte index_, byte active_)
        {
            switch (index_)
            {
                case MAIN1_POS:
                    Contact1 = (active_);
                    break;

                case MAIN2_POS:
                    Contact2 = (active_);
                    break;

                case MAIN3_POS:
                    Contact3 = (active_);
                    break;
            }
        }


        /// <summary>
        /// For example, 0x12 gives config 2 and polarity 1. A config above 2 is ignored, and an
        /// equal value is neither stored nor reported, so the event marks only real changes.
        /// Polarity nibbles other than 0 or 1 leave the stored polarity unchanged.
        /// </summary>
        protected void setConfigStatus(byte index_, byte value_)
        {
            // Lower 4bits are indication, high 4bits are polarity
            byte ConfigValue = (byte)(value_ & 0x0F);   // Indicator configuration
            byte PolarityValue = (byte)((value_ >> 4) & 0x0F);

            switch (index_)
            {
                case AUX1_CONFIG_POS:
                    if ((ConfigValue >= 0) && (ConfigValue <= 2) && (ConfigValue != this.Aux1Setting))
                    {
                        this.Aux1Setting = ConfigValue;
                        FireEventStatusConfigChanged?.Invoke(1);
                    }

                    if ((PolarityValue == POSITIVE_POLARITY) || (PolarityValue == NEGATIVE_POLARITY))
                        Aux1Polarity = PolarityValue;
                    break;

                case AUX2_CONFIG_POS:
                    if ((ConfigValue >= 0) && (ConfigValue <= 2) && (ConfigValue != this.Aux2Setting))
                    {
                        this.Aux2Setting = ConfigValue;
                        FireEventStatusConfigChanged?.Invoke(2);
                        
                    }
                    if ((PolarityValue == POSITIVE_POLARITY) || (PolarityValue == NEGATIVE_POLARITY))
                        Aux2Polarity = PolarityValue;
                    break;
            }
        }

        /// <summary>
        /// Needs 9 or more bytes: two floats read at offsets 0 and 4 by UtilsLibrary.BytesToSingle,
        /// and the loading flag at byte 8. A null or short array sets code -2 and leaves the
        /// previous values in place. Exceptions are captured in err, and the method returns
        /// err.IsOk.
        /// </summary>
        internal bool setBatteryValues(byte[] datos_)
        {
            Seltetec.clases.Error err = new Seltetec.clases.Error();

            try
            {
                if ((datos_ != null) && (datos_.Length >= MAX_BYTES_INFO_BATTERY))
                {
                    BatteryValue1 = (float)Seltetec.UtilsLibrary.BytesToSingle(ref datos_, 0);
                    BatteryValue2 = (float)Seltetec.UtilsLibrary.BytesToSingle(ref datos_, 4);

                    BatteryLoading = datos_[8];
                }
                else
                    err.setErrorCode(-2);

            }catch (Exception ex)
            {
                err.setError(ex);
            }
           

            return err.IsOk;
        }

        #endregion


        #endregion
    }
}
