/*
 * Shows an Android file-picker dialog and reports the chosen path or paths through events. The
 * Show overloads fill in translated default labels and build DialogProperties from
 * IsMultipleSelectionAllowed and asDirs, rooted at parent_root. When the dialog returns a non-null
 * selection, OnSelectedFilePaths raises FireEventSelected with the first path in single mode, or
 * FireEventMultipleSelected with all paths in multiple mode. An empty selection raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;

using Developer.FilePicker;

using Java.IO;

using Developer.FilePicker.Models;

using LANDABEX;


namespace ScreenDetectDALBELIO.Alsaria_filemanager
{
    public class FileManager2
    {
        private IntPtr handle = IntPtr.Zero;


        // Use this delegate to return one file.
        public delegate void EventSelected(string _fileoDir);
        public event EventSelected FireEventSelected;


        // Use this delegate to return multiple selected files.
        public delegate void EventMultipleSelected(IEnumerable<string> files);
        public event EventMultipleSelected FireEventMultipleSelected;


        /// <summary>
        /// The header is a translated text ending in " (*.cfg):"; the select and cancel labels also
        /// come from translations.
        /// </summary>
        public void Show(string parent_root, bool asDirs)
        {
            Show(parent_root, asDirs, LANDABEX.clases.Traduccion.translate.get(477) + " (*.cfg):", LANDABEX.clases.Traduccion.translate.get(300), LANDABEX.clases.Traduccion.translate.getCancel());
        }


        /// <summary>
        /// Read both when the dialog is built and when its result arrives; if it changes in
        /// between, the later value decides which event is raised.
        /// </summary>
        public bool IsMultipleSelectionAllowed { get; set; }

        public void Show(string parent_root, bool asDirs, string HeaderTitle)
        {
            Show(parent_root, asDirs, HeaderTitle, LANDABEX.clases.Traduccion.translate.getOk(), LANDABEX.clases.Traduccion.translate.getCancel());
        }

        public void Show(string parent_root, bool asDirs, string HeaderTitle, string labelSelect, string labelCancel)
        {
            Developer.FilePicker.Models.DialogProperties properties = new DialogProperties();

            properties.SelectionMode = this.IsMultipleSelectionAllowed ? (int)SelectionMode.MultipleSelection : (int)SelectionMode.SingleSelection;
            properties.SelectionType = asDirs ? (int)SelectionType.DirectorySelect : (int)SelectionType.FileSelect;
            properties.Root = new Java.IO.File(parent_root);
            properties.ErrorDir = new Java.IO.File("/mnt");
            properties.Offset = new Java.IO.File("/mnt");


            Developer.FilePicker.Views.FilePickerDialog saveFileDialog = new Developer.FilePicker.Views.FilePickerDialog(LANDABEX.Droid.MainActivity.activity, properties);
            saveFileDialog.SetPositiveBtnName(labelSelect);
            saveFileDialog.SetNegativeBtnName(labelCancel);

            saveFileDialog.SetTitle(HeaderTitle);


            // Each Show call creates a new dialog and subscribes this instance, so every dialog
            // reports through the same events.
            saveFileDialog.FilePathSelectionEvent += Dialog_FilePathSelectionEvent;

            saveFileDialog.Show();
        }

        private void Dialog_FilePathSelectionEvent(object sender, Developer.FilePicker.Controllers.DialogSelectionEventArgs e)
        {
            if (e.Files != null)
            {
                this.OnSelectedFilePaths(e.Files);
            }
        }



        public void OnSelectedFilePaths(string[] files)
        {
            if (files.Count() > 0)
            {

                // Single mode passes only the first path, even if several arrive.
                if (!this.IsMultipleSelectionAllowed)
                {

                    string sFile = files.ElementAt(0);

                    this.FireEventSelected?.Invoke(sFile);


                }
                else
                {
                    this.FireEventMultipleSelected?.Invoke(files);

                }
            }
        }

        public void Dispose()
        {
        }


        /// <summary>
        /// Only a stored value; it stays IntPtr.Zero until it is set.
        /// </summary>
        public IntPtr Handle
        {
            get { return handle; }
            set { handle = value; }
        }


    }
}
