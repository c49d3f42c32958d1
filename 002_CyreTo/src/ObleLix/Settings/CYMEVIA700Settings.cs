/*
 * Device settings object that gathers test, user, hardware and encoder settings and persists
 * itself as XML in the settings folder. Init must be called before Save or Load, because both
 * return false otherwise. Load deserializes a fresh instance and installs it as the core device's
 * settings instead of filling this object. UpdateUserTestSettings pushes the global header strings
 * into testSettings.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Seltetec;
using static Seltetec.Componentes.CYMEVIA700Core;
using CoreNETStandard.clases;
using LANDABEX.classes.Settings;
using CyreTo;


namespace ObleLix.Settings
{
	public class CYMEVIA700Settings : DeviceSettings
	{
		#region miembros

        /// <summary>
        /// A const is static, so XmlSerializer never writes it, whatever these attributes say.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public const string
            FILE = "DeviceSettings.xml";

		#endregion

		#region Metodos

        /// <summary>
        /// Copies the _Global strings into testSettings, so call it after those are edited and
        /// before testSettings is used.
        /// </summary>
        public void UpdateUserTestSettings()
        {
            testSettings.NombreEstacion = this.NombreEstacion_Global;
            testSettings.NombreCircuito = this.NombreCircuito_Global;
            testSettings.Modelo = this.Modelo_Global;
            testSettings.RefInterrtptor = this.RefInterrtptor_Global;
            testSettings.ID_Operador = this.ID_Operador_Global;
            testSettings.Fabricante = this.Fabricante_Global;
            testSettings.NumFabricacion = Convert.ToUInt32(Versiones_software.SerialNumber);
        }

		#endregion

        #region members

        public TestSettings testSettings
        {
            get;
            set;
        }

        public UserSettings userSettings
        {
            get; set;
        }


		public HardwareStatus hardwareStatus
		{
			get;
			set;
		}
		
		public Seltetec.CoreSettings.EncoderSettings encoderSettings
		{
            get;
            set;
		}

		public bool IsSendMeasuresEnabled
		{
			get;
			set;
		}
	
		public string NombreEstacion_Global
		{
			get;
			set;
		} = string.Empty;

		public string RefInterrtptor_Global
		{
			get;
			set;
		} = string.Empty;

		public string NombreCircuito_Global
		{
			get;
			set;
		} = string.Empty;

		public string Modelo_Global
		{
			get;
			set;
		} = string.Empty;

		public string ID_Operador_Global
		{
			get;
			set;
		} = string.Empty;

		public string Fabricante_Global
		{
			get;
			set;
		} = string.Empty;
		#endregion

		#region constructor

		/// <summary>
		/// Creates each nested settings object here, so none of them is null right after
		/// construction.
		/// </summary>
		internal CYMEVIA700Settings()
		{
			testSettings = new TestSettings();
			userSettings = new UserSettings();
			hardwareStatus = new HardwareStatus();
			encoderSettings = new Seltetec.CoreSettings.EncoderSettings();
		}

		#endregion

		#region Miembros heredados
		public override int IndexOfLanguage { get; set; }

		#endregion


		#region Serialización y Recuperación de Datos

		public bool Init()
		{
			Initialized = true;
			return Initialized;
		}

		public bool Save()
		{
			if (!Initialized)
				return false;

			var bError = false;

			try
			{
				var serializer = new XmlSerializer(typeof(CYMEVIA700Settings));

				// Overwrites any existing file with the full object graph, including the nested
				// settings.
				using(var writer = new StreamWriter(Path.Combine(UtilPath.SettingsPath, CYMEVIA700Settings.FILE)))
				{
					serializer.Serialize(writer, this);
				}
			}
			catch(Exception exc)
			{
				bError = true;
				sError = "Error: " + exc.Message;
			}
			finally
			{
				if(bError)
				{
					// The log call sits in finally but runs only when the catch has set bError.
					TraceLog.Write(TraceLog.Flag.ERROR, sError);
				}
			}

			return !bError;
		}

        public bool Load()
		{
			if(!Initialized)
				return false;

			// bError holds the success result here: it starts true, becomes false only in the
			// catch, and Load returns it as is.
			bool bError = true;

			try
			{
				var serializer = new XmlSerializer(typeof(CYMEVIA700Settings));

				var strFileTarget = Path.Combine(UtilPath.SettingsPath, CYMEVIA700Settings.FILE);

                // When no file exists, Save writes the current values to create it; its result is
                // ignored and Load still reports success.
                if (File.Exists(strFileTarget)) 
				{
                    using (var reader = new StreamReader(strFileTarget))
					{
                        var stSettings = (CYMEVIA700Settings)serializer.Deserialize(reader);

						// The deserialized object replaces the device's settings while this
						// instance keeps its current values, so callers must read the new settings
						// from the device.
						Seltetec.Componentes.CYMEVIA700Core.Device.settings = stSettings;
					}
				}
                else
                    Save();
			}
			catch(Exception exc)
			{
				bError = false;
				TraceLog.Write(exc);
			}

			return bError;
		}

		#endregion
    }
}
