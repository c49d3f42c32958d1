/*
 * Holds the runtime state of the device and application as settable flags and values, with no
 * logic beyond two derived checks on Referencia. The static members are shared by the whole
 * process rather than held per instance. Virtual_SerialPort reads RemoteIP from the shared device
 * instance's status to choose where to connect.
 */
using System;
 

namespace CyreTo
{
    public class StatusDevice
    {

        public Boolean IsDevice { get; set; } = true;
        /// <summary>
        /// Computed on every read from Referencia. When Referencia holds neither PRIMARY nor
        /// SECONDARY, both this and IsPrimaryRef are false.
        /// </summary>
        public Boolean IsSecondaryRef { get { return  this.Referencia == TRANSFORMATION_REFERENCE.SECONDARY; } }

        public Boolean IsPrimaryRef { get { return this.Referencia == TRANSFORMATION_REFERENCE.PRIMARY; } }

        /// <summary>
        /// A public field with no initializer, so it keeps the enum's default value until it is
        /// set.
        /// </summary>
        public TRANSFORMATION_REFERENCE Referencia;

        /// <summary>
        /// Defaults to 1f. Nothing in this class limits its range.
        /// </summary>
        public float Limitador_Potencia=1f;
        
        // Control para saber si se está cargando de fichero o no

        public Boolean ModoPrueba { get; set; } 

        public Boolean ModoInactivo { get; set; } 


        // -------------------------     FIN    -------------------
        

        // ESTADO CONTROL LOCAL O CONTROL REMOTO(CARGA DE FICHERO)

        // Indica si el control está operando o no sobre el control Remoto(carga de fichero)
        private Boolean m_bControlRemote_Activo = false;

        public Boolean Control_Remoto_Activo
        {
            get { return m_bControlRemote_Activo; }
            set { m_bControlRemote_Activo = value; }
        }



        // ----------------------- FIN ----------

        private Int32 m_bModo_Trabajo = 1; // 1 LOC, 2 ECO, 3 DEM ...

        public Int32 Modo_Trabajo
        {
            get { return m_bModo_Trabajo; }
            set { m_bModo_Trabajo = value; }
        }

        public Boolean IsToDeviceAllowed
        {
            get { return isToDeviceAllowed; }
            set { isToDeviceAllowed = value; }
        }

        /// <summary>
        /// Backs IsToDeviceAllowed and starts as true.
        /// </summary>
        private Boolean isToDeviceAllowed = true; // Si está operativo lo pone a verdadero

        /// <summary>
        /// This public field and the Modo_Funcion property read and write the same value.
        /// </summary>
        public Boolean modo_Funcion = false;

        public Boolean Modo_Funcion
        {
            get { return modo_Funcion; }
            set { modo_Funcion = value; }
        }



        protected Boolean habilitar_encoder = true;
        public Boolean Habilitar_Encoder
        {
            get { return habilitar_encoder; }
            set { habilitar_encoder = value; }
        }
        /// <summary>
        /// Nothing here checks that the value is a valid address. Virtual_SerialPort.Connect
        /// rejects null, empty or blank values.
        /// </summary>
        public String RemoteIP { get; set; }

        public Boolean IniciandoPrograma;
        public Boolean CerrandoAplicacion;

        public Boolean Visible_registrador { get; set; } = false;

        public Boolean IsEnableECONopsManagement { get; set; } = false;

        /// <summary>
        /// The static flags below have one value for the whole process, whatever StatusDevice
        /// instance is used to reach them.
        /// </summary>
        public static Boolean IsPCApplication { get; set; } = false;

        public static Boolean IsSettingConsoleApplication { get; set; } = false;

        public static Boolean EnableLoadTableDevicesForLocked { get; set; } = true;

        public Int32 Idioma { get; set; }
        public static Boolean DisablecheckLockDataToServer = false;
    }

   
}
