using System;
using System.IO;
using System.Xml.Serialization;
using CyreTo;
using ObleLix.Settings;
using static ObleLix.MVC;

namespace LANDABEX.Controladores.Settings
{
    /// <summary>
    /// The app's own settings (AppSettings.xml in the settings folder): the database the user
    /// works with. Save keeps the current one (empty after a close); Load, at start, reopens it
    /// when its file is still there.
    /// </summary>
    public class ControladorAppSettings
    {
        public DeviceSettings settings = new DeviceSettings();

        private string FilePath
        {
            get { return Path.Combine(UtilPath.SettingsPath, DeviceSettings.FILE); }
        }

        public bool Save(string _dbFileName)
        {
            settings.DBfilename = _dbFileName ?? string.Empty;
            try
            {
                var serializer = new XmlSerializer(typeof(DeviceSettings));
                using (var writer = new StreamWriter(FilePath))
                {
                    serializer.Serialize(writer, settings);
                }
                return true;
            }
            catch (Exception e)
            {
                TraceLog.Write(e);
                return false;
            }
        }

        public void Load()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    var serializer = new XmlSerializer(typeof(DeviceSettings));
                    using (var reader = new StreamReader(FilePath))
                    {
                        settings = (DeviceSettings)serializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception e)
            {
                TraceLog.Write(e);
            }

            if (settings.IsDBAvailable() && controladorDB.OpenDB(settings.DBfilename))
            {
                controladorDB.FuncLoadModelDBAsync().Wait();
            }
        }
    }
}
