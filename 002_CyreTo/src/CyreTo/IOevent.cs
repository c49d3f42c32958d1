/*
 * Two static singletons pass replies from the agent's reader thread to the blocking request
 * methods. iovento serves ReadFile and '2' frames through a payload queue, and iovento_IOControl
 * serves DeviceIoControlWithResponse and '1' frames through sresponse. Each has an AutoResetEvent,
 * so every Set releases a single waiter.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CyreTo

{
    /// <summary>
    /// Resolvemos el tema del overlapped.
    /// </summary>
    public class IOevent
    {


        public static IOevent iovento = new IOevent();
        /// <summary>
        /// Evento que va lanzar a los distintos thread que estén escuchando para mandar la respuesta
        /// </summary>
        public AutoResetEvent evento;

        public int iocode = -1;
        public Queue<String> sList;
        public bool returned;
        public bool isPending;

        public bool IOCodeError;

        public SELLEZOCommand Cmd;



        public static IOevent iovento_IOControl = new IOevent();

        public String sresponse = String.Empty;
        public uint num_answer = 1;
        /// <summary>
        /// Replaces both singletons with new objects, so code holding the old references no longer
        /// sees replies.
        /// </summary>
        public static void Init()
        {



            iovento = new IOevent();
            iovento.Reset();


            iovento_IOControl = new IOevent();
            iovento_IOControl.Reset();


        }
        protected IOevent()
        {
            evento = new AutoResetEvent(false);

            this.sresponse = String.Empty;
            sList = new Queue<string>();
            num_answer = 1;
        }
        public void Reset()
        {
            evento.Reset();
            returned = false;
            isPending = false;
            IOCodeError = false;
            this.sresponse = String.Empty;
            this.sList.Clear();
            this.iocode = -1;
            this.num_answer = 1;
        }
        /// <summary>
        /// Unlike Reset, this keeps the queued payloads, iocode and num_answer.
        /// </summary>
        public void ResetForNewAnswer()
        {
            evento.Reset();
            returned = false;
            isPending = false;
            IOCodeError = false;
            this.sresponse = String.Empty;
            
        }
        /// <summary>
        /// Keeps the latest payload in sresponse as well as in the queue, then wakes the waiting
        /// request.
        /// </summary>
        public void addCommand(String scmd)
        {
        
            this.sList.Enqueue(scmd);
            this.sresponse = scmd;
            returned = true;
            evento.Set();
        }
        public String Get()
        {
          
            // Throws InvalidOperationException when the queue is empty, which is why callers check
            // hasCommand first.
            return this.sList.Dequeue();
        }

        public bool hasCommand
        {
            get { return this.sList.Count > 0; }
        }

        public int Count
        {
            get { return this.sList.Count; }
        }
    }
}
