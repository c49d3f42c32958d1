/*
 * Waits for a counted number of objects to arrive for one code, then reports them. A caller
 * registers a listener through WaitForObject, which waits in the background, or
 * WaitForObjectBLocking, which blocks the caller. Each Set call appends an object and decrements
 * SyncCounter, and when the counter reaches zero the AutoResetEvent is signalled. Either wait path
 * then calls the listener with true on signal or false on timeout, plus the collected list. It
 * then asks the owning dispatcher to remove this code.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BreakerTester.funciones
{
    public class EventoSincronizacion
    {
        protected internal Action<bool, object> functionListener;

        /// <summary>
        /// Shared by every instance and read when each wait starts, so setTimeout changes every
        /// later wait.
        /// </summary>
        private static int TIMEOUT = TIMEOUT_DEFAULT;
        private byte syncCode;
        private List<Object> sync_object = null;
        private AutoResetEvent evento = new AutoResetEvent(false);
        private const int TIMEOUT_DEFAULT = 1000;
        private const byte DEFAULT_SYNC_NUMBER = 1;
        private EventoSyncTargetDispatcher pool;
        
        /// <summary>
        /// Only the constructors set this value; Reset leaves it as it is.
        /// </summary>
        protected short SyncCounter = DEFAULT_SYNC_NUMBER;
        public static void setTimeout(int _timeout) { TIMEOUT = _timeout; }
        public static void setDefaultTimeout() { TIMEOUT = TIMEOUT_DEFAULT; }

	internal EventoSincronizacion(byte _code, EventoSyncTargetDispatcher _pool)
        {
            syncCode = _code;
            sync_object = new List<Object>();
            SyncCounter = DEFAULT_SYNC_NUMBER;
            Reset();
			pool = _pool;
        }

		internal EventoSincronizacion(byte _code, EventoSyncTargetDispatcher _pool, byte _syncCounter) {
			syncCode = _code;
			sync_object = new List<Object>();
			SyncCounter = _syncCounter;
			Reset();
			pool = _pool;
		}

		protected void Reset()
        {
            evento.Reset();
            functionListener = null;
            sync_object.Clear();
        }
		/// <summary>
		/// Returns to the caller at the await; the listener and Desync run only after the
		/// background WaitOne ends.
		/// </summary>
		protected async void Wait() {
			bool ret = await Task.Run( () => {
              return evento.WaitOne(TIMEOUT);
			});

			if (functionListener != null)
				functionListener(ret, sync_object);
			pool.Desync(syncCode);
		}


		protected bool WaitBLocking()
		{
			bool ret = false;
            Thread t = new Thread(() =>
            {
                ret = evento.WaitOne(TIMEOUT);
            });
            t.Start();
            t.Join();

			if (functionListener != null)
				functionListener(ret, sync_object);
			pool.Desync(syncCode);
            return ret;
        }

		protected internal void Set(Object _o)
        {
			sync_object.Add(_o);
            // With a counter of 3, the third Set signals the event; the first two only collect
            // objects.
            SyncCounter--;
            if (SyncCounter <= 0)
                evento.Set();
        }

        protected internal void WaitForObject(Action<bool,object> _listener)
        {
            // Reset clears the listener, so the listener must be assigned after this call.
            Reset();
            functionListener = _listener;
            Wait();
        }

        protected internal bool WaitForObjectBLocking(Action<bool, object> _listener)
        {
            Reset();
            functionListener = _listener;
            return WaitBLocking();
        }

        public bool IsSet { get { return sync_object != null; } }
        public Object SyncObject { get { return sync_object; } }
    }
}
