/*
 * Collects the entries of the app's local file-manager folder into two lists of USBFileInfo, one
 * for files and one for subdirectories. loadInternalDir creates the folder when it is missing,
 * then replaces the contents of both lists; Clear empties them. Each entry carries its name and
 * its creation date and time as text; only files get a size.
 */
using CyreTo;
using Java.IO;
using FileManagerDALBELIO.clases;
using System;
using System.Collections.Generic;
using System.IO;

namespace filemanager.Droid.classes
{
    public class FileDirUtils
    {

        // ##############################################################
        // Listas locales - para introducir los archivos localmente 
        // ##############################################################

        List<USBFileInfo> listaFiles;
        /// <summary>
        /// The setter swaps in another list; later loads clear and fill whichever list is set at
        /// that time.
        /// </summary>
        internal List<USBFileInfo> ListaFiles
        {
            get { return listaFiles; }
            set { listaFiles = value; }
        }

        List<USBFileInfo> listaDirs;
        internal List<USBFileInfo> ListaDirs
        {
            get { return listaDirs; }
            set { listaDirs = value; }
        }


        /// <summary>
        /// Scratch reference that is reused for each entry; after a load it points at the last
        /// entry added.
        /// </summary>
        private USBFileInfo localinfo;

        public FileDirUtils()
        {
            listaFiles = new List<USBFileInfo>();
            listaDirs = new List<USBFileInfo>();
        }

        internal void Clear()
        {
            listaFiles.Clear();
            listaDirs.Clear();
        }

        // carpeta interna para aplicacion, esto es general imagino que habrá otro método para obtener el correcto, no depende de la placa
        internal void loadInternalDir()
        {
            string sLocal = UtilPath.FileManagerPath;

            if (!Directory.Exists(sLocal))
            {
                Directory.CreateDirectory(sLocal);
            }

            // Only the top level is read; subfolders are not entered.
            string[] dirs = System.IO.Directory.GetDirectories(sLocal);
            string[] files = System.IO.Directory.GetFiles(sLocal);

            loaddirs(dirs, sLocal);
            loadfiles(files, sLocal);
        }


        private void loadfiles(string[] files, string localdir_)
        {
            listaFiles.Clear();

            for (int i = 0; i < files.Length; i++)
            {
                FileInfo f1 = new FileInfo(System.IO.Path.Combine(localdir_, files[i]));

                localinfo = new USBFileInfo();
                // The date and time texts use the current culture's short-date and long-time
                // formats for the creation instant.
                localinfo.Date = f1.CreationTime.Date.ToShortDateString();
                localinfo.Time = f1.CreationTime.ToLongTimeString();
                localinfo.size = (UInt32)f1.Length;
                // 1 marks a file and 0 a directory, the same values used for listing entries
                // parsed from the device.
                localinfo.dirOrFile = 1;
                localinfo.name = f1.Name;
                listaFiles.Add(localinfo);
            }
        }

        private void loaddirs(string[] dirs, string localdir_)
        {
            listaDirs.Clear();

            for (int i = 0; i < dirs.Length; i++)
            {
                // Directories are read through FileInfo as well. Only the name and creation time
                // are taken, so size keeps its default value.
                FileInfo f1 = new FileInfo(System.IO.Path.Combine(localdir_, dirs[i]));

                localinfo = new USBFileInfo();
                localinfo.Date = f1.CreationTime.Date.ToShortDateString();
                localinfo.Time = f1.CreationTime.ToLongTimeString();
                localinfo.dirOrFile = 0;
                localinfo.name = f1.Name;
                listaDirs.Add(localinfo);
            }
        }


    }

}
