using System.Collections.Generic;
using ObleLix;
using ObleLix.Settings;
using Seltetec.CoreSettings;
using LANDABEX.classes.IOChannel;
using LANDABEX.classes.Settings;
using static Seltetec.Componentes.CYMEVIA700Core;

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// Makes the encoder curve of a time test (Ensayo_extended.DatoEnc) from the analog input
    /// buffers: buffer 1 holds the input sampled on its high range (ANAH), buffer 2 on its low range
    /// (ANAL), one sample per ms, each a 12-bit count in a 16-bit little-endian word (a digital
    /// encoder leaves its pulse count there). Counts become volts with the range's gain and offset
    /// and the calibration of the settings; volts become travel (the transducer fed from the
    /// K_ANALOG supply spans the stroke), or a voltage or current through the transducer ratio.
    /// Without settings it takes the instrument's.
    /// </summary>
    public class ControladorEncoderReceived
    {
        TestSettings settings;
        EncoderSettings encoder;

        public ControladorEncoderReceived() : this(Device.settings.testSettings, Device.settings.encoderSettings)
        {
        }

        public ControladorEncoderReceived(TestSettings _settings, EncoderSettings _encoder)
        {
            settings = _settings;
            encoder = _encoder;
        }

        public bool GetData(Ensayo_extended _ensayo)
        {
            return GetData(_ensayo, settings);
        }

        /// <summary>
        /// Travel: mm (or degrees) from the analog transducer, or from the pulses of a digital
        /// encoder (Encoder_sensitivity pulses per stroke or turn).
        /// </summary>
        public bool GetData(Ensayo_extended _ensayo, TestSettings _settings)
        {
            if (encoder.IsDigital)
            {
                float[] pulsos = Cuentas(_ensayo.TestResults[ReceivedBuffer.BUFFER_ENCODER_A_ANAH]);
                if (pulsos == null) return false;
                float recorrido = encoder.IsAngular ? 360f : encoder.Encoder_carrera;
                for (int i = 0; i < pulsos.Length; i++)
                    pulsos[i] = pulsos[i] * recorrido / encoder.Encoder_sensitivity;
                _ensayo.DatoEnc = pulsos;
                return true;
            }
            float[] v = Voltios(_ensayo, _settings, encoder);
            if (v == null) return false;
            for (int i = 0; i < v.Length; i++)
                v[i] = v[i] / EncoderSettings.K_ANALOG * encoder.Encoder_carrera;
            _ensayo.DatoEnc = v;
            return true;
        }

        public bool GetDataForVoltageMeasure(Ensayo_extended _ensayo)
        {
            return GetDataForVoltageMeasure(_ensayo, settings, encoder);
        }

        public bool GetDataForVoltageMeasure(Ensayo_extended _ensayo, TestSettings _settings, EncoderSettings _encoder)
        {
            return PorRelacion(_ensayo, Voltios(_ensayo, _settings, _encoder), _encoder);
        }

        public bool GetDataForCurrentMeasure(Ensayo_extended _ensayo)
        {
            return GetDataForCurrentMeasure(_ensayo, settings, encoder);
        }

        public bool GetDataForCurrentMeasure(Ensayo_extended _ensayo, TestSettings _settings, EncoderSettings _encoder)
        {
            return PorRelacion(_ensayo, Voltios(_ensayo, _settings, _encoder), _encoder);
        }

        static bool PorRelacion(Ensayo_extended _ensayo, float[] _v, EncoderSettings _encoder)
        {
            if (_v == null) return false;
            float ratio = (float)_encoder.RatioVoltajeCurrent;
            for (int i = 0; i < _v.Length; i++)
                _v[i] *= ratio;
            _ensayo.DatoEnc = _v;
            return true;
        }

        /// <summary>
        /// The input in volts from the buffer of the range the encoder settings use.
        /// </summary>
        static float[] Voltios(Ensayo_extended _ensayo, TestSettings _settings, EncoderSettings _encoder)
        {
            bool bajo = _encoder.IsAnalogRangeLow;
            float[] c = Cuentas(_ensayo.TestResults[bajo ? ReceivedBuffer.BUFFER_ENCODER_B_ANAL : ReceivedBuffer.BUFFER_ENCODER_A_ANAH]);
            if (c == null) return null;
            float ganancia = bajo ? HardwareStatus.GAIN_TEORICA_RL * _settings.CalibracionGananciaRangoLAnalogInput
                                  : HardwareStatus.GAIN_TEORICA_RH * _settings.CalibracionGananciaRangoHAnalogInput;
            float offset = bajo ? HardwareStatus.OFFSET_TEORICA_RL + _settings.CalibracionOffsetRangoLAnalogInput
                                : HardwareStatus.OFFSET_TEORICA_RH + _settings.CalibracionOffsetRangoHAnalogInput;
            for (int i = 0; i < c.Length; i++)
                c[i] = c[i] * ganancia - offset;
            return c;
        }

        static float[] Cuentas(List<byte> _buffer)
        {
            int n = _buffer.Count / 2;
            if (n == 0) return null;
            float[] c = new float[n];
            for (int i = 0; i < n; i++)
                c[i] = (ushort)(_buffer[2 * i] | (_buffer[2 * i + 1] << 8));
            return c;
        }
    }
}
