/*
 * Shows an Android dialog for browsing folders and picking either a file or a folder, depending on
 * MODE_SELECT. The constructor builds the header, list and footer views and starts at a fixed
 * subfolder of external storage. The list stays empty until setRootPath or another refresh fills
 * it, so callers normally call setRootPath and then showDialog. Each refresh rewrites currentPath
 * and refills the shared _list_. A click on a directory descends through refresh, and the chosen
 * file or folder is reported through FireEventSelected before the dialog closes.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.IO;
using Acr.UserDialogs;
using LANDABEX.Droid;

namespace PrilaFen.FileManager
{
    public class FileChooser 
    {
        private ListView list;
        private Dialog dialog;
        private Java.IO.File currentPath;
        /// <summary>
        /// Top of the browse tree: no '..' entry is offered while currentPath equals it.
        /// </summary>
        private Java.IO.File rootPath;

        /// <summary>
        /// Raised with the chosen file, or with currentPath when Ok is pressed; handlers run before
        /// the dialog is dismissed.
        /// </summary>
        public event EventSelected FireEventSelected;
        public delegate void EventSelected(Java.IO.File file);
        
        List<Data> _list_ = new List<Data>();

        MainActivity activity;
        /// <summary>
        /// Name of the synthetic first row that moves up one folder; getChosenFile treats a row
        /// with this name as a request for the parent.
        /// </summary>
        static String PARENT_DIR = "..";
        Header header;
        protected MODE_SELECT selectMode;
        Footer footer;
        public enum MODE_SELECT { FILES, DIRECTORIES }

        public FileChooser(MainActivity _activity, MODE_SELECT _select)
        {
            // selectMode must be set before create(), because the header text there reads
            // IsFileSelected.
            this.selectMode = _select;
            this.activity = _activity;
            dialog = new Dialog(activity);
            ViewGroup.LayoutParams lp = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            dialog.SetContentView(create(), lp);


            dialog.Window.SetLayout(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.MatchParent);

            currentPath = new Java.IO.File(System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path,"PriviVo"));
            rootPath = new Java.IO.File(System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.Path, "PriviVo"));
            dialog.SetTitle(currentPath.Path);
            // This adapter wraps a still-empty list; entries appear only after refresh runs.
            list.Adapter = new DataAdapter(activity, _list_);

        }

        public void setHeaderText(String _text)
        {
            header.UpdateVal1(_text);
        }

        /// <summary>
        /// Stacks the header, list and footer vertically with weights 0.6, 15 and 0.6, so the list
        /// takes nearly all the free height. The Click handlers for the footer's three buttons are
        /// wired here.
        /// </summary>
        protected Android.Views.View create()
        {
            list = new ListView(activity);
            list.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 50);
            list.LayoutParameters.Height = 150;
            list.ItemClick +=List_ItemClick;
            
            header = new Header(activity); 
            header.SetMinimumHeight(70);
            header.UpdateVal1(IsFileSelected  ? "Select File:" : "Select directory:");
            LinearLayout loLayout = new LinearLayout(activity);
            loLayout.Orientation = Orientation.Vertical;
            loLayout.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent);
            
            LinearLayout.LayoutParams lp = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            lp.Weight = 0.6f;
            loLayout.AddView(header,lp);

            LinearLayout.LayoutParams lp2 = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            lp2.Weight = 15;
            loLayout.AddView(list,lp2);

            footer = new Footer(activity);
            footer.SetMinimumHeight(70);
            footer.selectDir.Click += SelectDir_Click;
            footer.cancel.Click += Cancel_Click;
            footer.createDir.Click += CreateDir_Click;
            LinearLayout.LayoutParams lp3 = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            lp3.Weight = 0.6f;
            loLayout.AddView(footer,lp3);
            
            
            

            return loLayout;
        }
        
        private async void List_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var current = _list_[e.Position];
            Java.IO.File finalFile = getChosenFile(current.Name);
            if (finalFile.IsDirectory)
            {
                refresh(finalFile);
            }
            else
            {
                if (this.IsFileSelected)
                {
                    this.FireEventSelected?.Invoke(finalFile);
                    await System.Threading.Tasks.Task.Delay(100);
                    dialog.Dismiss();
                }
                
            }
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            dialog.Dismiss();
        }

        private async void CreateDir_Click(object sender, EventArgs e)
        {
            
            var resul = await UserDialogs.Instance.PromptAsync(new PromptConfig()
            {
                InputType = InputType.Name,
                OkText = "Create",
                Title = "Create Folder",
                
            });
            if (resul.Ok && !string.IsNullOrWhiteSpace(resul.Text))
            {
                Directory.CreateDirectory(System.IO.Path.Combine(this.currentPath.AbsolutePath, resul.Text));
                refresh(this.currentPath);
            }
            
        }

        bool IsFileSelected
        {
            get
            {
                return this.selectMode == MODE_SELECT.FILES;
            }
        }
        
        /// <summary>
        /// Reports currentPath and closes the dialog; when currentPath does not exist on disk,
        /// nothing happens and the dialog stays open.
        /// </summary>
        private void SelectDir_Click(object sender, EventArgs e)
        {
            // Confirms the folder being browsed, not the selected row; no row needs to be
            // selected for the check to pass.
            if (currentPath.Exists())
            {
                this.FireEventSelected?.Invoke(currentPath);
                dialog.Dismiss();
            }
            
        }

        /// <summary>
        /// Directory rows, including '..', navigate in place. A file row in FILES mode raises
        /// FireEventSelected, waits 100 ms and then dismisses. In DIRECTORIES mode file rows are
        /// never listed, and neither are unreadable directories, because refresh groups them with
        /// the files.
        /// </summary>
        private async void List_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var current = _list_[e.Position];
            Java.IO.File finalFile = getChosenFile(current.Name);
            if (finalFile.IsDirectory)
            {
                refresh(finalFile);
            }
            else
            {
                if (this.IsFileSelected)
                {
                    this.FireEventSelected?.Invoke(finalFile);
                    await System.Threading.Tasks.Task.Delay(100);
                    dialog.Dismiss();
                }
            }
        }
        
        /// <summary>
        /// Resets both the root and the current folder to the same path and lists it, so the new
        /// root shows no '..' row.
        /// </summary>
        public void setRootPath(string _path)
        {
            rootPath = new Java.IO.File(_path);
            currentPath = new Java.IO.File(_path);
            refresh(currentPath);
        }
     

        /// <summary>
        /// '..' maps to the parent of currentPath; any other name is resolved relative to
        /// currentPath.
        /// </summary>
        Java.IO.File getChosenFile(String fileChosen)
        {
            if (fileChosen.Equals(PARENT_DIR))
            {
                return currentPath.ParentFile;
            }
            else
            {
                return new Java.IO.File(currentPath, fileChosen);
            }
        }

        /// <summary>
        /// Lists path as an optional '..' row, then readable directories, then (in FILES mode only)
        /// everything else, each group in the order ListFiles returns. Example: below the root with
        /// 3 readable directories and 2 files, FILES mode sizes the array 3 + 2 + 1 = 6 ('..' at 0,
        /// directories at 1–3, files at 4–5), while DIRECTORIES mode sizes it 3 + 0 + 1 = 4. A path
        /// that does not exist still becomes currentPath and the header name, but the list and
        /// title keep showing the previous folder.
        /// </summary>
        void refresh(Java.IO.File path)
        {
            this.currentPath = path;
            this.header.UpdateVal2(System.IO.Path.GetFileName(this.currentPath.Name));
            if (path.Exists())
            {
                List<Java.IO.File> dirs = new List<Java.IO.File>();
                List<Java.IO.File> fils = new List<Java.IO.File>();
                // ListFiles returns null when the folder cannot be read; the empty array then
                // yields only the '..' row, or nothing at the root.
                Java.IO.File[] files=path.ListFiles() ?? new Java.IO.File[0];
                foreach (Java.IO.File file in files)
                {
                    // Unreadable directories go into the file group, so they appear only in FILES
                    // mode and are placed after the readable ones.
                    if (file.IsDirectory && file.CanRead())
                    {
                        dirs.Add(file);
                    }
                    else
                    {
                        fils.Add(file);
                    }
                }
                int index = 0;
                int files_count = (this.IsFileSelected ? fils.Count : 0);
                Data [] data ;
                if (currentPath.AbsolutePath.Equals(rootPath.AbsolutePath))
                    data = new Data[dirs.Count + files_count];
                else
                {
                    data = new Data[dirs.Count + files_count + 1]; // one more for ".." element
                    data[index] = new Data();
                    data[index].Name = PARENT_DIR;
                    data[index].IsDir = true;
                    // The '..' row stores the current folder, not its parent; navigation resolves
                    // it by Name in getChosenFile instead.
                    data[index].fullPath = currentPath.AbsolutePath;
                    index = index + 1;
                }
                
                foreach (var item in dirs)
                {
                  	
                    data[index] = new Data();
                    data[index].Name =item.Name;
                    data[index].fullPath = item.AbsolutePath;
                    data[index].IsDir = item.IsDirectory;
                    index = index + 1;
                  
                }
                if (this.IsFileSelected)
                {
                    foreach (var item in fils)
                    {
                        data[index] = new Data();
                        data[index].Name = item.Name;
                        data[index].fullPath = item.AbsolutePath;
                        data[index].IsDir = item.IsDirectory;
                        index = index + 1;
                        
                    }
                }
               
                dialog.SetTitle(currentPath.Path);
                this._list_.Clear();
                this._list_.AddRange(data);
                // A new adapter over the refilled _list_ makes the ListView redraw every row.
                list.Adapter = new DataAdapter(MainActivity.activity, _list_);
            }
        }

        public void showDialog()
        {
            dialog.Show();
        }

        /// <summary>
        /// Hiding also removes the Ok button from the footer; a later call with true only sets
        /// Visibility and does not add the button back.
        /// </summary>
        public void setOkButtonVisible(bool visible)
        {
            this.footer.selectDir.Visibility = visible ? ViewStates.Visible : ViewStates.Invisible;
            if (!visible)
                this.footer.RemoveView(this.footer.selectDir);
        }
        

    }
    
   

}
