// Stand-in for Mono.Android's Java.IO.File: a path on the machine's own file system, handled
// through System.IO.
using System.IO;

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        static readonly object tempLock = new object();
        static int counter = System.Environment.ProcessId;

        public File(string pathname)
        {
            AbsolutePath = Path.GetFullPath(pathname);
        }

        public string AbsolutePath { get; }

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

        /// <summary>Deletes the file, or the directory when it is empty; false when nothing was deleted.</summary>
        public bool Delete()
        {
            try
            {
                if (System.IO.File.Exists(AbsolutePath))
                    System.IO.File.Delete(AbsolutePath);
                else if (Directory.Exists(AbsolutePath))
                    Directory.Delete(AbsolutePath);
                else
                    return false;
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>Makes a new empty file named prefix + a unique number + suffix (".tmp" when null) in the directory.</summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            var dir = directory?.AbsolutePath ?? Path.GetTempPath();
            lock (tempLock)
            {
                while (true)
                {
                    var path = Path.Combine(dir, prefix + unchecked(counter++) + (suffix ?? ".tmp"));
                    try
                    {
                        using (new FileStream(path, FileMode.CreateNew))
                            return new File(path);
                    }
                    catch (IOException) when (System.IO.File.Exists(path))
                    {
                    }
                }
            }
        }
    }
}
