// Stand-in for the Java library that 004_DeveloperFilePicker binds (com.developer.filepicker:
// DialogProperties, FilePickerDialog with its list of files, MarkedItemList, ExtensionFilter and
// Utility.prepareFileListEntries), written in C# as Java-side classes of the Java VM stand-in.
// The dialog lists the real folder given as root and shows on the host's screen.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using StandIns;

namespace StandIns
{
    static class FilePickerLibrary
    {
        const string Props = "com/developer/filepicker/model/DialogProperties";
        const string Picker = "com/developer/filepicker/view/FilePickerDialog";
        // DialogConfigs
        const int SingleMode = 0, MultiMode = 1, FileSelect = 0, DirSelect = 1, FileAndDirSelect = 2;
        const string ParentDir = "...";

        class Item
        {
            public string Filename, Location;
            public bool Directory;
            public long Time;
        }

        /// <summary>MarkedItemList: the marked items, by location (static in the Java library).</summary>
        static readonly Dictionary<string, Item> marked = new Dictionary<string, Item>();

        public static void Register()
        {
            var props = new JavaClass(Props, "java/lang/Object");
            props.Constructors["()V"] = (self, a) => InitProperties(self);
            Jvm.DefineClass(props);

            var picker = new JavaClass(Picker, "android/app/Dialog");
            picker.Constructors["(Landroid/content/Context;)V"] = (self, a) => {
                var p = Jvm.Instance(Jvm.Allocate(Props));
                InitProperties(p);
                InitPicker(self, a[0], p);
            };
            picker.Constructors["(Landroid/content/Context;Lcom/developer/filepicker/model/DialogProperties;)V"] = (self, a) => InitPicker(self, a[0], a[1]);
            // The theme resource id in a[2] is ignored. The library's three-argument constructor
            // passes it to Dialog as the theme.
            picker.Constructors["(Landroid/content/Context;Lcom/developer/filepicker/model/DialogProperties;I)V"] = (self, a) => InitPicker(self, a[0], a[1]);
            picker.Methods["setPositiveBtnName.(Ljava/lang/CharSequence;)V"] = (self, a) => { self.Set("positiveBtnNameStr", a[0]?.ToString()); return null; };
            picker.Methods["setNegativeBtnName.(Ljava/lang/CharSequence;)V"] = (self, a) => { self.Set("negativeBtnNameStr", a[0]?.ToString()); return null; };
            picker.Methods["setTitle.(Ljava/lang/CharSequence;)V"] = (self, a) => { self.Set("titleStr", a[0]?.ToString()); UpdateTitle(self); return null; };
            picker.Methods["setDialogSelectionListener.(Lcom/developer/filepicker/controller/DialogSelectionListener;)V"] = (self, a) => { self.Set("callbacks", a[0]); return null; };
            picker.Methods["getProperties.()Lcom/developer/filepicker/model/DialogProperties;"] = (self, a) => self.Get("properties");
            picker.Methods["setProperties.(Lcom/developer/filepicker/model/DialogProperties;)V"] = (self, a) => { self.Set("properties", a[0]); self.Set("filter", null); return null; };
            picker.Methods["markFiles.(Ljava/util/List;)V"] = (self, a) => { self.Set("paths", (a[0] as IEnumerable<string>)?.ToList()); return null; };
            picker.Methods["show.()V"] = (self, a) => { Show(self); return null; };
            picker.Methods["dismiss.()V"] = (self, a) => { Dismiss(self); return null; };
            picker.Methods["onItemClick.(Landroid/widget/AdapterView;Landroid/view/View;IJ)V"] = (self, a) => { ItemClick(self, Convert.ToInt32(a[2])); return null; };
            Jvm.DefineClass(picker);
        }

        static void InitProperties(JavaInstance p)
        {
            p.Set("selection_mode.I", SingleMode);
            p.Set("selection_type.I", FileSelect);
            p.Set("root.Ljava/io/File;", new Java.IO.File("/mnt"));
            p.Set("error_dir.Ljava/io/File;", new Java.IO.File("/mnt"));
            p.Set("offset.Ljava/io/File;", new Java.IO.File("/mnt"));
            p.Set("extensions.[Ljava/lang/String;", null);
        }

        static void InitPicker(JavaInstance self, object context, object properties)
        {
            self.Set("context", context);
            self.Set("properties", properties);
            self.Set("internalList", new List<Item>());
        }

        static JavaInstance PropsOf(JavaInstance self)
        {
            var p = self.Get("properties");
            return p as JavaInstance ?? Jvm.Instance(((Java.Lang.Object)p).Handle);
        }

        static int Mode(JavaInstance self) => Convert.ToInt32(PropsOf(self).Get("selection_mode.I") ?? 0);
        static int Type(JavaInstance self) => Convert.ToInt32(PropsOf(self).Get("selection_type.I") ?? 0);
        static Java.IO.File Root(JavaInstance self) => PropsOf(self).Get<Java.IO.File>("root.Ljava/io/File;");

        static Android.App.Dialog Dialog(JavaInstance self) => (Android.App.Dialog)self.Peer;

        /// <summary>ExtensionFilter.accept.</summary>
        static bool Accept(JavaInstance self, Java.IO.File file)
        {
            if (file.IsDirectory && file.CanRead()) return true;
            if (Type(self) == DirSelect) return false;
            var exts = PropsOf(self).Get<string[]>("extensions.[Ljava/lang/String;") ?? new[] { "" };
            var name = file.Name.ToLowerInvariant();
            return exts.Any(e => name.EndsWith(e.ToLowerInvariant()));
        }

        /// <summary>Utility.prepareFileListEntries: readable accepted entries, directories first, then by name.</summary>
        static List<Item> Entries(JavaInstance self, List<Item> list, Java.IO.File dir)
        {
            var files = dir.ListFiles() ?? new Java.IO.File[0];
            var items = files.Where(f => f.CanRead() && Accept(self, f))
                .Select(f => new Item { Filename = f.Name, Location = f.AbsolutePath, Directory = f.IsDirectory, Time = f.LastModified() })
                .OrderBy(i => i.Directory ? 0 : 1).ThenBy(i => i.Filename, StringComparer.OrdinalIgnoreCase);
            list.AddRange(items);
            return list;
        }

        static bool CanMark(JavaInstance self, Item item)
        {
            if (item.Filename == ParentDir) return false;
            var t = Type(self);
            return item.Directory ? t != FileSelect : t != DirSelect;
        }

        static void Show(JavaInstance self)
        {
            var dialog = Dialog(self);
            var context = self.Get("context") as Android.Content.Context;
            // Utility.checkStorageAccessPermissions: without READ_EXTERNAL_STORAGE the dialog asks for it and stays closed.
            if (HostSettings.RefusePermissions) {
                (context as Android.App.Activity)?.RequestPermissions(new[] { Android.Manifest.Permission.ReadExternalStorage }, 112);
                return;
            }
            var ctx = context ?? Android.App.Application.Context;
            var rootView = new LinearLayout(ctx) { Orientation = Orientation.Vertical };
            var title = new TextView(ctx);
            var dname = new TextView(ctx);
            var path = new TextView(ctx);
            var list = new ListView(ctx);
            var footer = new LinearLayout(ctx) { Orientation = Orientation.Horizontal };
            var cancel = new Button(ctx) { Text = self.Get<string>("negativeBtnNameStr") ?? "Cancel" };
            var select = new Button(ctx) { Text = self.Get<string>("positiveBtnNameStr") ?? "Select" };
            rootView.AddView(title);
            rootView.AddView(dname);
            rootView.AddView(path);
            rootView.AddView(list);
            footer.AddView(cancel);
            footer.AddView(select);
            rootView.AddView(footer);
            self.Set("v.title", title);
            self.Set("v.dname", dname);
            self.Set("v.path", path);
            self.Set("v.list", list);
            self.Set("v.select", select);
            list.Adapter = new Adapter(self);
            list.OnItemClickListener = new ClickListener(self);
            cancel.Click += (s, e) => dialog.Cancel();
            select.Click += (s, e) => {
                var paths = marked.Keys.ToArray();
                var callbacks = self.Get("callbacks");
                if (callbacks != null) Jvm.CallListener(callbacks, "onSelectedFilePaths", "onSelectedFilePaths.([Ljava/lang/String;)V", new object[] { paths });
                dialog.Dismiss();
            };
            dialog.BaseSetContentView(rootView);

            // onStart: the offset when it lies under the root, else the root, else the error folder.
            var props = PropsOf(self);
            var root = Root(self);
            var offset = props.Get<Java.IO.File>("offset.Ljava/io/File;");
            var list0 = new List<Item>();
            Java.IO.File curr;
            if (offset != null && offset.IsDirectory && offset.AbsolutePath.Contains(root.AbsolutePath) && offset.AbsolutePath != root.AbsolutePath) {
                curr = offset;
                list0.Add(new Item { Filename = ParentDir, Directory = true, Location = offset.Parent, Time = offset.LastModified() });
            } else if (root.Exists() && root.IsDirectory) curr = root;
            else curr = props.Get<Java.IO.File>("error_dir.Ljava/io/File;");
            var preset = self.Get<List<string>>("paths");
            if (preset != null)
                foreach (var p in preset) {
                    var f = new Java.IO.File(p);
                    if (f.Exists()) marked[f.AbsolutePath] = new Item { Filename = f.Name, Location = f.AbsolutePath, Directory = f.IsDirectory };
                }
            Enter(self, curr, list0);
            UpdateSelect(self);
            dialog.BaseShow();
        }

        static void Enter(JavaInstance self, Java.IO.File dir, List<Item> start)
        {
            self.Set("internalList", dir == null || !dir.IsDirectory ? start : Entries(self, start, dir));
            self.Get<TextView>("v.dname").Text = dir?.Name;
            self.Get<TextView>("v.path").Text = dir?.AbsolutePath;
            UpdateTitle(self);
        }

        static void UpdateTitle(JavaInstance self)
        {
            var title = self.Get<TextView>("v.title");
            if (title == null) return;
            var t = self.Get<string>("titleStr");
            title.Text = !string.IsNullOrEmpty(t) ? t : Type(self) == FileSelect ? "Select a File" : "Select a Directory";
        }

        static void UpdateSelect(JavaInstance self)
        {
            var select = self.Get<Button>("v.select");
            if (select == null) return;
            var name = self.Get<string>("positiveBtnNameStr") ?? "Select";
            select.Enabled = marked.Count > 0;
            select.Text = marked.Count == 0 ? name : name + " (" + marked.Count + ") ";
        }

        static void ItemClick(JavaInstance self, int position)
        {
            var items = self.Get<List<Item>>("internalList");
            if (position < 0 || position >= items.Count) return;
            var item = items[position];
            if (item.Directory) {
                var curr = new Java.IO.File(item.Location);
                if (!curr.CanRead()) {
                    HostScreen.Toast("Directory cannot be accessed", 2);
                    return;
                }
                var start = new List<Item>();
                if (curr.Name != Root(self).Name)
                    start.Add(new Item { Filename = ParentDir, Directory = true, Location = curr.Parent, Time = curr.LastModified() });
                Enter(self, curr, start);
            } else Mark(self, item);
        }

        /// <summary>The check mark of a row: marks or unmarks it (one at a time in single mode).</summary>
        static void Mark(JavaInstance self, Item item)
        {
            if (!CanMark(self, item)) return;
            if (marked.ContainsKey(item.Location)) marked.Remove(item.Location);
            else {
                if (Mode(self) == SingleMode) marked.Clear();
                marked[item.Location] = item;
            }
            UpdateSelect(self);
        }

        static void Dismiss(JavaInstance self)
        {
            marked.Clear();
            self.Get<List<Item>>("internalList")?.Clear();
            Dialog(self).BaseDismiss();
        }

        class ClickListener : Java.Lang.Object, AdapterView.IOnItemClickListener
        {
            readonly JavaInstance self;
            public ClickListener(JavaInstance self) { this.self = self; }
            public void OnItemClick(AdapterView parent, View view, int position, long id) => ItemClick(self, position);
        }

        /// <summary>FileListAdapter: a row per entry with its name, kind and check mark.</summary>
        class Adapter : BaseAdapter
        {
            readonly JavaInstance self;
            public Adapter(JavaInstance self) { this.self = self; }
            List<Item> Items => self.Get<List<Item>>("internalList");
            public override int Count => Items.Count;
            /// <summary>
            /// This returns null, where the library's FileListAdapter returns the row's list item.
            /// </summary>
            public override Java.Lang.Object GetItem(int position) => null;
            public override long GetItemId(int position) => position;

            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                // convertView is ignored and a new row is built on every call. The library's
                // adapter reuses a row it is handed.
                var item = Items[position];
                var ctx = parent?.Context ?? Android.App.Application.Context;
                var row = new LinearLayout(ctx) { Orientation = Orientation.Horizontal };
                row.AddView(new TextView(ctx) { Text = item.Filename });
                row.AddView(new TextView(ctx) { Text = item.Filename == ParentDir ? "Parent Directory" : item.Directory ? "Folder" : "File" });
                if (CanMark(self, item)) {
                    var box = new CheckBox(ctx) { Checked = marked.ContainsKey(item.Location) };
                    box.Click += (s, e) => Mark(self, item);
                    row.AddView(box);
                }
                return row;
            }
        }
    }
}
