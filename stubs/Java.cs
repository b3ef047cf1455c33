// Stand-in for the Java runtime classes of Xamarin.Android (Java.Lang, Java.IO): only the members that
// the app calls, with Java.IO working on real files.
using System;
using System.IO;

namespace Java.Lang
{
    /// <summary>Base of every Java peer: a managed object that can be disposed.</summary>
    public class Object : IDisposable
    {
        public IntPtr Handle { get; private set; } = new IntPtr(1);

        public void Dispose()
        {
            Dispose(true);
            Handle = IntPtr.Zero;
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class Exception : System.Exception
    {
        public Exception(string message = null) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException(string message = null) : base(message) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message = null) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message = null) : base(message) { }
    }

    /// <summary>Text that a view shows; Html.FromHtml gives one.</summary>
    public interface ICharSequence
    {
    }
}

namespace Java.IO
{
    /// <summary>A path on the phone's storage; the file itself is a real one on this machine.</summary>
    public class File : Java.Lang.Object
    {
        public static readonly string Separator = "/";

        public File(string path)
        {
            Path = path;
        }

        public File(File parent, string name) : this(parent.Path + Separator + name)
        {
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        /// <summary>Creates this folder when its parent exists and it does not.</summary>
        public bool Mkdir()
        {
            if (Exists() || !Directory.Exists(System.IO.Path.GetDirectoryName(AbsolutePath)))
                return false;
            Directory.CreateDirectory(Path);
            return true;
        }

        public bool Delete()
        {
            if (!System.IO.File.Exists(Path))
                return false;
            System.IO.File.Delete(Path);
            return true;
        }

        public bool SetReadable(bool readable) => Exists();

        public override string ToString() => Path;
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly FileStream _stream;

        public FileOutputStream(File file)
        {
            _stream = new FileStream(file.Path, FileMode.Create);
        }

        public void Write(byte[] buffer) => _stream.Write(buffer, 0, buffer.Length);

        public void Flush() => _stream.Flush();

        public void Close() => _stream.Dispose();
    }

    /// <summary>An open file, as AssetManager hands it to MediaPlayer.</summary>
    public class FileDescriptor : Java.Lang.Object
    {
        internal FileDescriptor(string path)
        {
            Path = path;
        }

        internal string Path { get; }
    }
}
