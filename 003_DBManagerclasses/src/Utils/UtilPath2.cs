/*
 * Builds the application's folder layout under a root directory and returns subfolder paths. The
 * default root is the local application data folder plus a fixed relative subfolder. DevicePath
 * creates the root on each read if it is missing. Each other property joins a fixed name onto that
 * root and also creates the folder, except ReportsPath, which only builds the path. Both root
 * fields are static, so setPathRoot changes the root for every later read in the process.
 */
using System;
using System.IO;

namespace Utils
{
    public class UtilPath2
    {
        /// <summary>
        /// Every path below is built from pathROOT, not from this field; setbasePathRoot changes
        /// only this field.
        /// </summary>
        private static string basepathROOT = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        
        protected static string basePath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PriviVo/DBTest");
        }

        public static void setbasePathRoot(string _basepath)
        {
                basepathROOT = _basepath;
        }      
        /// <summary>
        /// Set from basePath() when the class is first used. setPathRoot replaces it without
        /// creating the folder; the folder is created on the next DevicePath read.
        /// </summary>
        private static string pathROOT = basePath();
        public static void setPathRoot(string _basepath)
        {     
                pathROOT = _basepath;
        }

        public static string DevicePath
        {
            get      
            {
                if (!System.IO.Directory.Exists(pathROOT))
                    System.IO.Directory.CreateDirectory(pathROOT);

                return pathROOT;
            }
        }

        public static string ReportsPath
        {
            get
            {
                // Unlike the other properties, this one does not create the Reports folder. The
                // trailing '/' makes the result end with a separator.
                return Path.Combine(DevicePath, "Reports/");
            }
        }

        public static string CatalogsPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "Catalogs/");

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }

        public static void crear_arbol_directorios(bool borrar_directorio_temporal)
        {
             
        }

        public static string StatesPath
        {
            get
            {
                // Nested path Settings/State2. A single CreateDirectory call also creates a
                // missing Settings folder.
                string path = Path.Combine(DevicePath, Path.Combine("Settings", "State2"));

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }

        public static string SettingsPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "Settings");

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }
        public static string AdvancedtoolsPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "AdvancedFunctions");

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }
        public static string COMTRADEsPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "Comtrades");

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }

        public static string FileManagerPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "FileManager");

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }
        public static string FlowPath
        {
            get
            {
                string path = Path.Combine(DevicePath, "Flows");

                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                return path;
            }
        }
    }
}
