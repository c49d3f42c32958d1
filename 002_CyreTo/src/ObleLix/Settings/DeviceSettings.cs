using System;
using System.IO;
using System.Xml.Serialization;

using LANDABEX.classes.Settings;
using static Seltetec.Componentes.CYMEVIA700Core;

namespace ObleLix.Settings
{
    /// <summary>
    /// Application preferences stored as XML under the FILE name. XmlSerializer skips the const and
    /// static fields and the read-only properties.
    /// </summary>
    public class DeviceSettings
    {
        #region Definiciones
        public enum TYPE_CONTROL
        {
            PAD_CONTROL,
            WHEEL_CONTROL
        }

        #endregion

        #region Constantes publicas
        [NonSerialized]
        [XmlIgnore]
        public const string FILE = "AppSettings.xml";
        #endregion

        #region Variables publicas
        [NonSerialized]
        protected static string sError = string.Empty;

        [NonSerialized]
        public static bool Initialized = false;
        #endregion

        #region Propiedades
        public string DBfilename { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to PAD_CONTROL, the first enum value.
        /// </summary>
        public TYPE_CONTROL Type_NUM_CONTROL { get; set; }

        public bool IsWheelControl
        {
            get { return Type_NUM_CONTROL == TYPE_CONTROL.WHEEL_CONTROL; }
        }


        public bool IsPadControl
        {
            get { return Type_NUM_CONTROL == TYPE_CONTROL.PAD_CONTROL; }
        }

        /// <summary>
        /// Not held in this object: it reads and writes CYMEVIADevice.status.Idioma. Deserializing or
        /// CopyFrom therefore changes the shared language.
        /// </summary>
        public virtual int IndexOfLanguage
        {
            get { return CYMEVIADevice.status.Idioma; }
            set { CYMEVIADevice.status.Idioma = value; }
        }
        #endregion

        /// <summary>
        /// data must not be null. The language is copied into the shared device status, not into a
        /// field.
        /// </summary>
        public void CopyFrom(DeviceSettings data)
        {
            this.DBfilename = data.DBfilename;

            this.IndexOfLanguage = data.IndexOfLanguage;

            this.Type_NUM_CONTROL = data.Type_NUM_CONTROL;
        }

        // Ojo este método esta solo para la aplicacion específca
        // El objetivo es poder trabajar sin base de datos (BETA)
        public bool IsDBAvailable()
        {
            // Si no hay nombre 
            if (string.IsNullOrEmpty(this.DBfilename) || string.IsNullOrWhiteSpace(this.DBfilename))
                return false;

            // File.Exists also returns false, without throwing, for an invalid path or a denied
            // access.
            return System.IO.File.Exists(this.DBfilename);
        }
    }
}
