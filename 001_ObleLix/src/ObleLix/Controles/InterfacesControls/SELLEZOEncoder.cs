/*
 * Passes encoder steps from any thread to the UI. Incrementar, Decrementar and SetValue push the
 * codes 1, -1 and -100 into a queue, and a background loop started by Start pops them and posts
 * the matching Threaded action to the Android main looper. Steps go to ActiveControl and set
 * requests to EditableControl. The target is checked when the code is pushed and again when the
 * posted action runs, since it may have changed in between. A selectable control passes the step
 * to its getSelectable() target along with its Tipo.
 */
using Android.OS;
using Seltetec.Componentes;
using CyreTo;
using System.Threading.Tasks;
using LANDABEX;
using ObleLix.clases;

namespace ObleLix.controles.InterfacesControls
{
    public class SELLEZOEncoder
    {
        static volatile bool Nuevos_datos_encoder;
        static double Datos_de_encoder;
        static SELLEZOQueue<short> pila;
        public static IEncoder ActiveControl;
        public static IEncoder EditableControl;

        public static void Start()
        {
            pila = new SELLEZOQueue<short>();
            Task.Factory.StartNew(Funcion_hilo_encoder);
        }

        static void ThreadedSetValue()
        {
            if (EditableControl != null)
            {
                if (EditableControl.IsSelectable())
                {
                    EditableControl.getSelectable().SetValue(EditableControl.Tipo);
                }
            }
        }
        
            

        protected static void Funcion_hilo_encoder()
        {
            // CYMEVIADevice must exist when Start runs. If the app is already closing, the loop never
            // starts.
            if ( Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion) return;

            // The three delegates are built once and reused for every post.
            System.Action Incrementar = new System.Action(ThreadedIncrementar);
            System.Action Decrementar = new System.Action(ThreadedDecrementar);
            System.Action Set = new System.Action(ThreadedSetValue);
            // The handler is bound to the main looper, so posted actions touch controls on the UI
            // thread.
            Handler handler = new Handler(Looper.MainLooper);

            short dato = 0;
            while (!Seltetec.Componentes.CYMEVIA700Core.CYMEVIADevice.status.CerrandoAplicacion)
            {
                if (pila.Count > 0)
                {
                    dato = pila.popData();
                    // Any other popped code is dropped.
                    if (dato == 1)
                    {
                        handler.Post(Incrementar);
                    }
                    else if (dato == -1)
                    {
                        handler.Post(Decrementar);
                    }
                    else if ( dato == -100)
                    {
                        handler.Post(Set);
                    }

                }
                // One code is handled per pass with a 2 ms pause, so the queue drains at most
                // about 500 codes per second.
                System.Threading.Thread.Sleep(2);
            }
        }


        /// <summary>
        /// Clears the previous active control, setting its Activo to false, before storing the new
        /// one. It then asks the control's page to show the wheel. SetActiveFromWheel does the same
        /// without showing the wheel.
        /// </summary>
        public static void SetActive(IEncoder _newControl)
        {
            _setActiveControlToNull();
            ActiveControl = _newControl;
            SELLEZOEncoderListener.ShowWheel(ActiveControl);
        }

        /// <summary>
        /// Only one control is editable at a time; the previous one gets Editable set to false.
        /// </summary>
        public static void SetEditable(IEncoder _newControl)
        {
            _setEditableControlToNull();
            EditableControl = _newControl;
        }

        public static void DisposeWheelDLG()
        {
            SELLEZOEncoderListener.Dispose();
        }
        public static void SetActiveFromWheel(IEncoder _newControl)
        {
            _setActiveControlToNull();
            ActiveControl = _newControl;
        }

        protected static void _setActiveControlToNull()
        {
            if( ActiveControl != null) ActiveControl.Activo = false;
            ActiveControl = null;
        }

        protected static void _setEditableControlToNull()
        {
            if (EditableControl != null) EditableControl.Editable = false;
            EditableControl = null;
        }

        public static void SetActiveControlToNull()
        {
            _setActiveControlToNull();
        }

        public static void SetEditableControlToNull()
        {
            _setEditableControlToNull();
        }

        public static void Incrementar()
        {
            if (ActiveControl != null)
            {
                pila.pushData((short)1);
            }
        }

        public static void ThreadedIncrementar()
        {
            if (ActiveControl != null)
            {
                if (ActiveControl.IsSelectable())
                {
                    ActiveControl.getSelectable().Aumentar(ActiveControl.Tipo);
                }
                else
                {
                    ActiveControl.Aumentar();
                }
            }
        }

        public static void Decrementar()
        {
            if (ActiveControl != null)
            {
                pila.pushData((short)-1);
            }
        }

        public static void SetValue()
        {
            if (EditableControl != null)
            {
                pila.pushData((short)-100);
            }
        }

        public static void ThreadedDecrementar()
        {
            if (ActiveControl != null)
            {
                if (ActiveControl.IsSelectable())
                {
                    ActiveControl.getSelectable().Disminuir(ActiveControl.Tipo);
                }
                else
                {
                    ActiveControl.Disminuir();
                }
            }


        }
    }
}
