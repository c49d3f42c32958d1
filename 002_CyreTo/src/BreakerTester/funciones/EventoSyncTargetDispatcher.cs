/*
 * Holds the pending waits of one origin, keyed by return code, with at most one wait per code. Add
 * and AddSync create a wait and start it, and Set forwards an object to the wait for its code.
 * Each wait calls Desync on itself once it ends, which removes it from the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BreakerTester.funciones
{
    class EventoSyncTargetDispatcher
    {
        private Hashtable table;
        /// <summary>
        /// False once every wait has ended and removed itself, which makes EventoSyncDispatch.Set
        /// skip delivery.
        /// </summary>
        protected internal bool IsPending { get { return table.Count > 0; } }

        protected internal EventoSyncTargetDispatcher()
        {
            table = new Hashtable ();
            Reset();
        }
        protected internal void Reset()
        {
            table.Clear();
        }
        protected internal bool Add(Action<bool, object> _listenerFunc, byte retCode,byte numToSync=1)
        {
            if (!table.ContainsKey(retCode))
            {
                EventoSincronizacion tmp = new EventoSincronizacion(retCode, this, numToSync);
                table.Add(retCode, tmp);
                tmp.WaitForObject(_listenerFunc);
                return true;
            }
            // A duplicate code leaves the running wait untouched.
            return false;
        }
		protected internal EventoSincronizacion AddSync(Action<bool, object> _listenerFunc, byte retCode, byte numToSync = 1) {
			if (!table.ContainsKey(retCode)) {
				EventoSincronizacion tmp = new EventoSincronizacion(retCode, this, numToSync);
				table.Add(retCode, tmp);
				// Returns only after the wait has ended, by which time Desync has already removed
				// this entry.
				tmp.WaitForObjectBLocking(_listenerFunc);
	            return tmp;
			}
            return null;
		}

        protected internal EventoSincronizacion Get(byte retCode)
        {
            if (table.ContainsKey(retCode))
            {
                return table[retCode] as EventoSincronizacion; 
            }
            return null;
        }

		protected internal void Set(byte _code, Object _o) {
			EventoSincronizacion evt = Get(_code);
			// Objects for codes with no running wait are dropped.
			if (evt != null)
				evt.Set(_o);
		}

        protected internal void Desync(byte retCode)
        {
            if (table.ContainsKey(retCode))
                table.Remove(retCode);
        }

    }
}
