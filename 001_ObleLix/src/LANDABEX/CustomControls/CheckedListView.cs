/*
 * Shows the contents of a folder as a tappable list and lets the user walk down and back up the
 * folder tree below a chosen root. setRootPath fixes the root and fills the list, and each tap on
 * a folder row calls refresh, which rebuilds the same ObservableCollection the view shows through
 * SELLEZOSwitchCell rows. Checking files is left to the cells, which read OneSelection from this
 * list and report changes through setFireEventChangedSelected to FireEventChangedSelected
 * subscribers.
 */
using Android.Content;
using Android.Runtime;
using ObleLix.clases.Utils;
using ObleLix.Controles;
using ObleLix.Forms;
using Java.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace LANDABEX.CustomControls
{
    public class CheckedListView : ListView
    {
        /// <summary>
        /// Display text of the extra first row that leads to the parent folder; getChosenFile
        /// recognises it by this exact text.
        /// </summary>
        private static string PARENT_DIR = "..";
        internal delegate void EventChangedSelected(SELLEZOSwitchCell _element);
        internal event EventChangedSelected FireEventChangedSelected;

        /// <summary>
        /// Bound as ItemsSource in the constructor, so refresh must clear and refill this same
        /// instance; assigning a new collection to the field would leave the view on the old rows.
        /// </summary>
        public ObservableCollection<DataFile> List;
        private Java.IO.File currentPath;
        private Java.IO.File rootPath;
        /// <summary>
        /// Not assigned in this class, so it keeps its default FILES and files are listed along
        /// with folders.
        /// </summary>
        protected MODE_SELECT selectMode;

        internal bool OneSelection;

        public CheckedListView()
        {
            List = new ObservableCollection<DataFile>();
            base.ItemsSource = List;
            base.ItemTemplate = new DataTemplate(typeof(SELLEZOSwitchCell));
            base.ItemTapped += CheckedListView_ItemTapped;
            base.IsPullToRefreshEnabled = true;
            base.RowHeight = 50;
        }

        /// <summary>
        /// Evento de Tocado
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckedListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            base.SelectedItem = null;
            if (e.ItemIndex >= 0)
            {
                var fileObject = List[e.ItemIndex];
                Java.IO.File chosenFile = getChosenFile(fileObject.filename);
                // Taps on files change nothing here because the cell toggles its own check box;
                // folders, the ".." row included, are opened, and listeners are then called with
                // null instead of a cell.
                if (chosenFile.IsDirectory) //Es un directorio que se debe navegar
                {
                    refresh(chosenFile);
                    setFireEventChangedSelected(null);
                }
            }
        }

        /// <summary>
        /// The ".." row maps to the parent of the folder being shown, and any other name is
        /// resolved inside that folder.
        /// </summary>
        private Java.IO.File getChosenFile(string fileChosen)
        {
            if (fileChosen.Equals(PARENT_DIR))
                return currentPath.ParentFile;

            return new Java.IO.File(currentPath, fileChosen);
        }

        /// <summary>
        /// Devuelve si las selecciones del modo debe seleccion files o Directorio.
        /// </summary>
        private bool IsFileSelected
        {
            get { return selectMode == MODE_SELECT.FILES; }
        }

        /// <summary>
        /// Root and current start at the same folder, so the first listing has no ".." row and the
        /// list gives no way to climb above this root.
        /// </summary>
        public void setRootPath(string _path)
        {
            rootPath = new Java.IO.File(_path);
            currentPath = new Java.IO.File(_path);
            refresh(currentPath);
        }

        /// <summary>
        /// Da vuelta todo el path para saber lo que esta en ese path y selvarlo en la lista.
        /// </summary>
        /// <param name="path"></param>
        private void refresh(Java.IO.File path)
        {
            // A folder that does not exist still becomes current, but the list keeps its previous
            // rows.
            currentPath = path;
            if (path.Exists())
            {

                List<Java.IO.File> innerList = new List<Java.IO.File>();
                List<Java.IO.File> dirList = new List<Java.IO.File>();
                // Java's ListFiles gives null when a folder can't be listed, and that case is
                // treated as an empty folder.
                var filesAndDirs = path.ListFiles() ?? new Java.IO.File[0];
                foreach (Java.IO.File file in filesAndDirs)
                {
                    // Unreadable folders match neither branch and are left out.
                    if (file.IsDirectory && file.CanRead())
                    {
                        dirList.Add(file);
                    }
                    else if (!file.IsDirectory)
                    {
                        innerList.Add(file);
                    }
                }
                int i = 0;
                int filesNum = IsFileSelected ? innerList.Count : 0;
                // For a sub-folder with 2 readable folders and 3 files in FILES mode, fileList2
                // has 6 slots: ".." at 0, folders at 1-2, files at 3-5. At the root, fileList1 has
                // 5 slots with the folders first.
                var fileList2 = new DataFile[dirList.Count + filesNum + 1];
                var fileList1 = new DataFile[dirList.Count + filesNum];
                DataFile[] fileList;

                // The ".." row is added only below the root and always at index 0, ahead of
                // folders and then files.
                if (currentPath.AbsolutePath.Equals(rootPath.AbsolutePath))
                {
                    fileList = fileList1;
                }
                else
                {
                    fileList = fileList2;
                    fileList[i] = new DataFile();
                    fileList[i].filename = PARENT_DIR;
                    fileList[i].IsDir = true;
                    fileList[i].fullpath = currentPath.AbsolutePath;
                    i++;
                }

                foreach (Java.IO.File dir in dirList)
                {
                    fileList[i] = new DataFile();
                    fileList[i].filename = dir.Name;
                    fileList[i].fullpath = dir.AbsolutePath;
                    fileList[i].IsDir = dir.IsDirectory;
                    i++;
                }

                if (IsFileSelected)
                {
                    foreach (Java.IO.File file in innerList)
                    {
                        fileList[i] = new DataFile();
                        fileList[i].filename = file.Name;
                        fileList[i].fullpath = file.AbsolutePath;
                        fileList[i].IsDir = file.IsDirectory;

                        i++;
                    }
                }

                List.Clear();
                foreach (DataFile item in fileList)// El Parent dir tiene que ser siempre el primero.
                {
                    List.Add(item);
                }
            }
        }

        internal void setFireEventChangedSelected(SELLEZOSwitchCell _element)
        {
            FireEventChangedSelected?.Invoke(_element);
        }



        internal void SetOneSelection(bool _set)
        {
            OneSelection = _set;
        }
        public enum MODE_SELECT
        {
            FILES,
            DIRECTORIES
        }
    }
}
