/*
 * Builds the application's data folder paths under a root that defaults to LocalApplicationData
 * combined with PriviVo/Device and can be replaced with setPathRoot. Each getter combines its
 * subfolder with DevicePath on every access, so a root changed later applies to all later calls.
 * Most getters create their folder if it is missing; ReportsPath, GeneralTmpPath and
 * ApplicationPath create nothing beyond the root.
 */
using System;
using System.IO;

namespace CyreTo
{
    public class UtilPath
    {
        /// <summary>
        /// The forward slash inside the segment is kept as written; Path.Combine only adds a
        /// separator between its arguments.
        /// </summary>
        protected static string basePath()
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "PriviVo/Device");  
        }

        public static void setbasePathRoot(string _basepath)
        {
            basepathROOT = _basepath;
        }

        private static string basepathROOT = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        public static string ApplicationPath
        {
            get {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
        }

        /// <summary>
        /// Computed once when the class is first used; setPathRoot replaces it.
        /// </summary>
        private static string pathROOT = basePath();

        public static void setPathRoot(string _basepath)
        {
            pathROOT= _basepath;
        }

        /// <summary>
        /// Creates the root on access if needed, so the derived getters can rely on it; an
        /// exception from CreateDirectory propagates.
        /// </summary>
        public static string DevicePath
        {
            get
            {
                if (!Directory.Exists(pathROOT)) Directory.CreateDirectory(pathROOT);
                return pathROOT;
            }
        }

        /// <summary>
        /// Only the root is created here, so the Reports folder itself may not exist; the returned
        /// string keeps its trailing slash.
        /// </summary>
        public static string ReportsPath
        {
            get
            {
                return Path.Combine(DevicePath, "Reports/");
            }
        }

        /// <summary>
        /// The returned path ends in a separator, unlike most other getters.
        /// </summary>
        public static string CatalogsPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "Catalogs/");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;                
            }
        }

        public static void crear_arbol_directorios(bool borrar_directorio_temporal)
        {
        }

        /// <summary>
        /// Nested Settings/State2; CreateDirectory also creates Settings when it is missing.
        /// </summary>
        public static string StatesPath
        {
            get
            {
                string path = Path.Combine(DevicePath,Path.Combine("Settings", "State2"));
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;                   
            }
        }

        public static string DBPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "Database");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;                       
            }
        }

        public static string TmpPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "Tmp");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;                       
            }
        }

        /// <summary>
        /// System temp folder, independent of the root.
        /// </summary>
        public static string GeneralTmpPath
        {
            get
            {
                string path = Path.GetTempPath();
                return path;
            }
        }

        public static string SettingsPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "Settings");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;                       
            }
        }

        public static string AdvancedtoolsPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "AdvancedFunctions");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;                    
            }
        }

        public static string COMTRADEsPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "Comtrades");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;                       
            }
        }

        public static string FileManagerPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "FileManager");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;                       
            }
        }

        public static string FlowPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "Flows");
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                return path;                       
            }
        }

        /// <summary>
        /// Only the subfolder creation is guarded, with a fall back to the root; a failure creating
        /// the root inside DevicePath still throws, because that call sits outside the try.
        /// </summary>
        public static string LockDataPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "LckDataQuasar");
                try
                {
                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                    //si hay un error al crear la carpeta en el directorio de aplicación, la creamos en el directorio base.
                    path = DevicePath;
                }
                return path;                       
            }
        }
    }
}
