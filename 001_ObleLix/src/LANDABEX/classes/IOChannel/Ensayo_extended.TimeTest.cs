using System;
using System.Collections.Generic;
using ObleLix;
using ObleLix.Settings;

namespace LANDABEX.classes.IOChannel
{
    /// <summary>
    /// What a time test adds: the encoder / analog input curve and the coil-current offsets the
    /// instrument measured.
    /// </summary>
    public partial class Ensayo_extended
    {
        /// <summary>
        /// The encoder curve of a time test, one value per ms in the unit of the encoder settings
        /// (ControladorEncoderReceived fills it).
        /// </summary>
        public float[] DatoEnc;

        /// <summary>
        /// The result variables of a time test (buffer 4): the zero-current level of the trip and of
        /// the close coil channel, two floats in volts. They go into the settings the currents are
        /// decoded with; without them the settings keep theirs.
        /// </summary>
        internal void LeeOffsetsCorriente(TestSettings _settings)
        {
            List<byte> datos = TestResults[ReceivedBuffer.BUFFER_RESULT_VARIABLES];
            if (datos.Count < 8)
                return;
            byte[] b = datos.GetRange(0, 8).ToArray();
            _settings.OffsetTrip = BitConverter.ToSingle(b, 0);
            _settings.OffsetClose = BitConverter.ToSingle(b, 4);
        }
    }
}
