/*
 * Keeps one target dispatcher per origin byte in a shared static Hashtable and forwards
 * registrations and incoming objects to it. Add and AddSync create the dispatcher for an unseen
 * origin on first use. Set routes a received object by origin and code.
 */
using System;
using System.Collections;

namespace BreakerTester.funciones
{
    public class EventoSyncDispatch
    {
        protected static Hashtable tablaEvtSyncTargets= new Hashtable();
        public static bool Add(byte retCode, Action<bool, object> _listenerFunc, byte target_origen,byte numToSync=1)
        {
            if (!tablaEvtSyncTargets.ContainsKey(target_origen))
            {
                EventoSyncTargetDispatcher tmp = new EventoSyncTargetDispatcher();
                tablaEvtSyncTargets.Add(target_origen, tmp);
                tmp.Add(_listenerFunc, retCode, numToSync);
            }
            else
                ((EventoSyncTargetDispatcher)tablaEvtSyncTargets[target_origen]).Add(_listenerFunc, retCode, numToSync);
            // Returns true even when the dispatcher refused a duplicate code.
            return true;
        }

		public static	EventoSincronizacion AddSync(byte retCode, Action<bool, object> _listenerFunc, byte target_origen, byte numToSync = 1) {
			if (!tablaEvtSyncTargets.ContainsKey(target_origen)) {
				EventoSyncTargetDispatcher tmp = new EventoSyncTargetDispatcher();
				tablaEvtSyncTargets.Add(target_origen, tmp);
				return tmp.AddSync(_listenerFunc, retCode, numToSync);
				
			}
            // Blocks until the wait ends, so the Set for this code has to come from another
            // thread.
            return ((EventoSyncTargetDispatcher)tablaEvtSyncTargets[target_origen]).AddSync(_listenerFunc, retCode, numToSync);
		}


		public static bool Set(byte target_origen, byte _code, Object _o) {
            try{
			    if(tablaEvtSyncTargets.ContainsKey(target_origen)) {
				    EventoSyncTargetDispatcher tmp = (EventoSyncTargetDispatcher)tablaEvtSyncTargets[target_origen];
				    if(tmp.IsPending) {
					    tmp.Set(_code, _o);
				    }
				    // Returns true whenever the origin is known, even if nothing was pending or
				    // the code had no waiter.
				    return true;
			    }
			    return false;
            }catch{
                return false;
            }

        }
    }
}
