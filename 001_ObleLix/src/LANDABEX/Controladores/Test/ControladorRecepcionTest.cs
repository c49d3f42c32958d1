using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ObleLix;
using Seltetec.clases;
using LANDABEX.classes.Conexiones;
using LANDABEX.classes.interfaces;

namespace LANDABEX.Controladores.Test
{
    /// <summary>
    /// Receives a test's buffers over the data pipe (TCP 1662): startCMD opens the pipe session,
    /// ReceiveData waits until the expected number of frames has come, stopCMD ends the session.
    /// Each frame carries in its byte 4 the buffer it belongs to (ReceivedBuffer 0-4).
    /// </summary>
    public class ControladorRecepcionTest : IListenerCMD
    {
        protected const int TIMEOUT_DEFAULT = 5000;
        const int ERROR_NO_DATA = -1;

        protected int TIMEOUT = TIMEOUT_DEFAULT;
        internal PipeTCP gestorCommandos;
        protected ReceivedBuffer BufferData { get; set; }

        // True: frames of one buffer are appended to it (the three contact records of the
        // resistance test); false: each frame replaces its buffer.
        bool acumular;

        public bool datosRecibidos { get; set; }

        public ControladorRecepcionTest()
        {
            gestorCommandos = new PipeTCP();
            gestorCommandos.setListener(this);
        }

        /// <summary>
        /// No frame is handed over until the caller says how many it expects.
        /// </summary>
        internal virtual bool startCMD()
        {
            datosRecibidos = false;
            gestorCommandos.NUMOfBuffersToReceive = 0;
            return gestorCommandos.Start();
        }

        internal void stopCMD()
        {
            gestorCommandos.Stop();
        }

        internal Task<Error> ReceiveData(ReceivedBuffer _buffer, int _numBuffers, bool _acumular)
        {
            BufferData = _buffer;
            acumular = _acumular;
            gestorCommandos.NUMOfBuffersToReceive = _numBuffers;
            return ReceiveData(_buffer);
        }

        /// <summary>
        /// Waits up to TIMEOUT ms for the frames; fewer than expected is an error.
        /// </summary>
        internal async Task<Error> ReceiveData(ReceivedBuffer _buffer)
        {
            Error errors = new Error();
            BufferData = _buffer;

            int t1 = Environment.TickCount;
            while (!datosRecibidos && Environment.TickCount - t1 < TIMEOUT)
            {
                await Task.Delay(20);
            }
            if (!datosRecibidos)
                errors.setErrorCode(ERROR_NO_DATA);
            return errors;
        }

        /// <summary>
        /// A frame is the 5-byte header and its payload; the payload goes to the buffer named in
        /// byte 4, whose size is then set.
        /// </summary>
        public virtual bool getDataAsync(List<byte> _data)
        {
            if (BufferData == null || _data.Count < ReceivedBuffer.TAM_HEADER_BUFFER)
                return false;

            byte type = _data[ReceivedBuffer.TYPE_POSITION_IN_ARRAY];
            if (!acumular)
                BufferData[type].Clear();
            BufferData[type].AddRange(_data.GetRange(ReceivedBuffer.TAM_HEADER_BUFFER, _data.Count - ReceivedBuffer.TAM_HEADER_BUFFER));
            BufferData.setSizeOfBuffer(type, (uint)BufferData[type].Count);
            return true;
        }

        /// <summary>
        /// Test data comes only as binary frames.
        /// </summary>
        public virtual bool getDataAsync(string data)
        {
            return false;
        }

        public virtual void sendDataAsync()
        {
        }
    }
}
