// Stand-in for Mono.Android's Java bindings: Java.Lang.Object (the disposable base of Android
// objects) and Java.IO.File (a path on the device's storage).
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            string path;
            do
            {
                path = System.IO.Path.Combine(directory.AbsolutePath, prefix + Random.Shared.Next() + suffix);
            }
            while (System.IO.File.Exists(path));

            System.IO.File.WriteAllBytes(path, Array.Empty<byte>());
            return new File(path);
        }
    }
}
