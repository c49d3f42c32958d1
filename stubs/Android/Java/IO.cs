// Stand-in for Java.IO.File (Mono.Android): works on the host's real folders.
using System;
using System.Linq;
using Android.Runtime;

namespace Java.IO
{
    public interface IFileFilter : IJavaObject
    {
        bool Accept(File pathname);
    }

    public class File : Java.Lang.Object
    {
        readonly string path;

        /// <summary>
        /// A null pathname becomes an empty path here, whereas the Java.IO.File constructor throws
        /// a NullPointerException.
        /// </summary>
        public File(string pathname) { path = Trim(pathname ?? ""); }
        public File(File parent, string child) : this(parent == null ? child : System.IO.Path.Combine(parent.Path, child ?? "")) { }

        static string Trim(string p) => p.Length > 1 ? p.TrimEnd('/') : p;

        public string Path => path;
        public string AbsolutePath => System.IO.Path.GetFullPath(path.Length == 0 ? "." : path);
        public string Name => System.IO.Path.GetFileName(path);
        /// <summary>
        /// Parent is taken from the absolute path in this stub, so a bare name such as "a" yields
        /// its folder; Java's getParent returns null for a path without a separator.
        /// </summary>
        public string Parent => System.IO.Path.GetDirectoryName(AbsolutePath);
        public File ParentFile => Parent == null ? null : new File(Parent);
        public bool IsDirectory => System.IO.Directory.Exists(path);

        public bool Exists() => IsDirectory || System.IO.File.Exists(path);
        public bool CanRead()
        {
            try {
                if (IsDirectory) { System.IO.Directory.EnumerateFileSystemEntries(path).Any(); return true; }
                if (System.IO.File.Exists(path)) { using (System.IO.File.OpenRead(path)) { } return true; }
            } catch (Exception) { }
            return false;
        }
        public long LastModified() => Exists() ? new DateTimeOffset(System.IO.File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds() : 0;

        public File[] ListFiles()
        {
            if (!IsDirectory) return null;
            try { return System.IO.Directory.GetFileSystemEntries(path).Select(p => new File(p)).ToArray(); }
            catch (Exception) { return null; }
        }

        public override string ToString() => path;
    }
}
