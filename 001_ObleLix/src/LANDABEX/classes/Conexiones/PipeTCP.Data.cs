using System;
using System.Collections.Generic;
using System.Threading;

namespace LANDABEX.classes.Conexiones
{
    /// <summary>
    /// Data mode of the pipe (modoBufferFile false): binary frames of test buffers for the
    /// listener. A frame starts with "###"; header byte 3 is not read; byte 4 names the buffer.
    /// Frames are handed over in arrival order, only as many as NUMOfBuffersToReceive asks for;
    /// later ones wait, so frames that come before the receiver is ready are not lost.
    /// </summary>
    internal partial class PipeTCP
    {
        // Length rule (the instrument stand-in follows it too): the 5-byte header is followed by the
        // payload length as 4 bytes little-endian, then the payload; the listener gets header + payload.
        const int TAM_LENGTH = 4;

        readonly Queue<List<byte>> framesRecibidos = new Queue<List<byte>>();
        int numBuffers;
        int entregados;

        /// <summary>
        /// Setting it starts a new count of frames handed over.
        /// </summary>
        internal int NUMOfBuffersToReceive
        {
            get { return numBuffers; }
            set
            {
                lock (framesRecibidos)
                {
                    numBuffers = value;
                    entregados = 0;
                }
            }
        }

        /// <summary>
        /// Moves what the port received into bufferRecieved while the session runs.
        /// </summary>
        internal override void GetReceivedData()
        {
            while (IsStarted)
            {
                if (port_comm.BytesToRead > 0)
                {
                    byte[] datos = port_comm.ReadAllBytes();
                    lock (bufferRecieved)
                        bufferRecieved.AddRange(datos);
                }
                else
                    Thread.Sleep(2);
            }
        }

        protected override void ProcessBufferedData()
        {
            lock (framesRecibidos)
                framesRecibidos.Clear();

            while (IsStarted)
            {
                ProcesarTexto();
                if (!modoBufferFile)
                {
                    ExtraerTramas();
                    EntregarTramas();
                }
                Thread.Sleep(2);
            }
        }

        /// <summary>
        /// Takes every whole frame out of bufferRecieved; bytes before a "###" are dropped.
        /// </summary>
        void ExtraerTramas()
        {
            lock (bufferRecieved)
            {
                while (bufferRecieved.Count >= 3 && !(bufferRecieved[0] == '#' && bufferRecieved[1] == '#' && bufferRecieved[2] == '#'))
                    bufferRecieved.RemoveAt(0);

                while (IsStartData(bufferRecieved) && bufferRecieved.Count >= ObleLix.ReceivedBuffer.TAM_HEADER_BUFFER + TAM_LENGTH)
                {
                    int header = ObleLix.ReceivedBuffer.TAM_HEADER_BUFFER;
                    int len = BitConverter.ToInt32(bufferRecieved.GetRange(header, TAM_LENGTH).ToArray(), 0);
                    if (bufferRecieved.Count < header + TAM_LENGTH + len)
                        break;

                    List<byte> trama = bufferRecieved.GetRange(0, header);
                    trama.AddRange(bufferRecieved.GetRange(header + TAM_LENGTH, len));
                    bufferRecieved.RemoveRange(0, header + TAM_LENGTH + len);
                    lock (framesRecibidos)
                        framesRecibidos.Enqueue(trama);
                }
            }
        }

        void EntregarTramas()
        {
            while (true)
            {
                List<byte> trama;
                lock (framesRecibidos)
                {
                    if (entregados >= numBuffers || framesRecibidos.Count == 0)
                        return;
                    trama = framesRecibidos.Dequeue();
                    entregados++;
                }
                listener?.getDataAsync(trama);
                lock (framesRecibidos)
                {
                    if (entregados == numBuffers && listener != null)
                        listener.datosRecibidos = true;
                }
            }
        }
    }
}
