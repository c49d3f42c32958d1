/*
 * Holds the configuration of the installed encoder and turns it into display text. It records
 * whether the encoder is digital or analog, what an analog channel measures, whether the
 * transducer is linear or angular, the input range, the sensitivity, the stroke and a
 * primary/secondary ratio. The Is* properties compare the stored fields with the enum members and
 * constants. GetUnit, GetMeasureType and GetUnitVelocity branch on those properties to pick unit
 * and label strings. K_ANALOG and K_ANALOG_ENCODER are static, so all instances share them.
 */
using System;
using Seltetec.Libreria;

namespace Seltetec.CoreSettings
{
    /// <summary>
    ///  Configuracion del encoder seleccionado y su sensibilidad.
    /// </summary>
    public class EncoderSettings
    {
        public const UInt16 DEFAULT_SENSITIVITY = 512;
        public const UInt16 DEFAULT_STROKE = 1000;

        public const byte TYPE_LINEAR = 0;
        public const byte TYPE_ANGULAR = 1;

        public enum SELECT_ENCODERS
        {
            NONE = 0,
            TRAVELLING = 1,
            VOLTAGE = 2,
            CURRENT = 3
        }

        public enum SELECT_ENCODERS_DIGITAL_ANALOG
        {
            ANALOG = 1,
            DIGITAL = 2,
        }

        public enum SELECT_ENCODER_TYPE
        {
            LINEAR = TYPE_LINEAR,
            ANGULAR = TYPE_ANGULAR,
        }

        public enum SELECT_RANGE_ANALOG
        {
            LOW = 0,
            HIGH = 1
        }

        /// <summary>
        /// Determinar qué tipo de encoder tiene instalado el V700, si es Digital o Analógico
        /// </summary>
        public SELECT_ENCODERS_DIGITAL_ANALOG EncoderDigOrAnalog = SELECT_ENCODERS_DIGITAL_ANALOG.ANALOG;
        /// <summary>
        /// Stored as a byte rather than the enum, so any value other than 0 or 1 makes both
        /// IsAnalogRangeLow and IsAnalogRangeHigh false.
        /// </summary>
        public byte AnalogInputRange { get; set; } = (byte)SELECT_RANGE_ANALOG.HIGH;
        public double PrimarioRatioVoltajeCurrent { get; set; } = 1;
        public double SecundarioRatioVoltajeCurrent { get; set; } = 1;
        public const float _5VBUS_DEFUAULT = 5.3F;
        public const float K_ANALOG_DEFAULT = 5.3f;

        /// <summary>
        /// Static and writable, so a change here applies to every EncoderSettings instance; it
        /// starts at K_ANALOG_DEFAULT.
        /// </summary>
        public static float K_ANALOG = EncoderSettings.K_ANALOG_DEFAULT;
        public static float K_ANALOG_ENCODER = 4096.0f;

        /// <summary>
        /// Has no initializer, so a new instance starts at NONE (0), and GetUnit and GetMeasureType
        /// return an empty string until it is set.
        /// </summary>
        public EncoderSettings.SELECT_ENCODERS EncoderSelection { get; set;}
        public UInt16 ValorMovimientoParaIniciar { get; set; } = 1;
        public UInt16 Encoder_sensitivity { get; set; } = EncoderSettings.DEFAULT_SENSITIVITY;
        public UInt16 Encoder_carrera { get; set; } = EncoderSettings.DEFAULT_STROKE;
        /// <summary>
        /// Defaults to 0, which equals TYPE_LINEAR, so a new instance counts as linear.
        /// </summary>
        public byte TypeOfTransducer { get; set; }

        public EncoderSettings()
        {
        }


        public bool IsAnalogRangeLow { get { return AnalogInputRange == (byte)SELECT_RANGE_ANALOG.LOW; } }
        public bool IsAnalogRangeHigh { get { return AnalogInputRange == (byte)SELECT_RANGE_ANALOG.HIGH; } }

        public double RatioVoltajeCurrent
        {
            get
            {
                // A zero secondary returns 1 instead of dividing; otherwise primary 100 and
                // secondary 5 give 20.
                if(SecundarioRatioVoltajeCurrent == 0)
                {
                    return 1;
                }
                else
                {
                    return PrimarioRatioVoltajeCurrent / SecundarioRatioVoltajeCurrent;
                }
            }
        }

        public bool IsDigital { get { return EncoderDigOrAnalog == SELECT_ENCODERS_DIGITAL_ANALOG.DIGITAL; } }
        public bool IsAnalog { get { return EncoderDigOrAnalog == SELECT_ENCODERS_DIGITAL_ANALOG.ANALOG; } }
        public bool IsNotSelected { get { return EncoderSelection == SELECT_ENCODERS.NONE; } }
        public bool IsTravellingSelected { get { return EncoderSelection == SELECT_ENCODERS.TRAVELLING; } }
        public bool IsVoltageMeasureSelected { get { return EncoderSelection == SELECT_ENCODERS.VOLTAGE; } }
        public bool IsCurrentMeasureSelected { get { return EncoderSelection == SELECT_ENCODERS.CURRENT; } }
        public bool IsLinear { get { return TypeOfTransducer == TYPE_LINEAR; } }
        /// <summary>
        /// Defined as the negation of IsLinear, so any nonzero TypeOfTransducer counts as angular,
        /// not only TYPE_ANGULAR.
        /// </summary>
        public bool IsAngular { get { return !IsLinear; } }

        public string GetUnit()
        {
            if(IsNotSelected)
            {
                return "";
            }
            // For an analog encoder the unit follows what the channel measures; for a digital one
            // only the transducer type matters once something is selected.
            if (IsAnalog)
            {
                if(IsTravellingSelected)
                {
                    if (!IsAngular)
                        return "mm";
                    else
                        return "º";
                }
                else if (IsVoltageMeasureSelected) {
                    return "V";
                }
                else if (IsCurrentMeasureSelected) {
                    return "A";
                }
                else
                {
                    // Reached only when EncoderSelection holds a value outside the declared
                    // members.
                    return "";
                }
            }
            else
            {
                if(!IsAngular)
                    return "mm";
                else
                    return "º";
            }

        }

        /// <summary>
        /// Unlike GetUnit, this ignores whether the encoder is digital or analog, so the label
        /// follows EncoderSelection alone.
        /// </summary>
        public string GetMeasureType()
        {
            if(IsNotSelected)
            {
                return "";
            }

            if(IsTravellingSelected)
            {
                return "Trav.";
            }
            else if(IsVoltageMeasureSelected) {
                return "Volt";
            }
            else if(IsCurrentMeasureSelected) {
                return "Curr.";
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Depends only on the transducer type, so it returns a unit even when no encoder is
        /// selected.
        /// </summary>
        public string GetUnitVelocity()
        {
            if (!IsLinear)
                return "º/s";
            else
                return "mm/s";
         }
    }
}
