// Stands in for Mono.Android's Java interop types: Java.Lang.Object (the managed peer of a Java
// object) and Java.IO.File (a path on the device).
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        /// <summary>There is no Java side here; the handle is only kept as given.</summary>
        public IntPtr Handle { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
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

        public string Path => AbsolutePath;

        public bool Exists() => System.IO.Directory.Exists(AbsolutePath) || System.IO.File.Exists(AbsolutePath);

        public bool Mkdirs() => System.IO.Directory.CreateDirectory(AbsolutePath).Exists;

        public override string ToString() => AbsolutePath;
    }
}
