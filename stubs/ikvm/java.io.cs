// Stand-in for the .NET port of the Java class library (java.io, java.nio.file): only the
// members the project calls, handing on to .NET's streams and files. Not the real library.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using java.lang;
using IO = System.IO;
using S = System;

namespace java.io
{
    public class IOException : java.lang.Exception
    {
        public IOException() { }
        public IOException(string m) : base(m) { }

        /// <summary>Runs a .NET stream or file call, giving its failures as Java's IOException.</summary>
        internal static T run<T>(S.Func<T> call)
        {
            try
            {
                return call();
            }
            catch (S.Exception e) when (e is IO.IOException || e is S.Net.Sockets.SocketException || e is S.ObjectDisposedException)
            {
                if (e is IO.EndOfStreamException) throw new EOFException(e.Message);
                throw e is IO.FileNotFoundException || e is IO.DirectoryNotFoundException ? new FileNotFoundException(e.Message) : new IOException(e.Message);
            }
            catch (S.UnauthorizedAccessException e)
            {
                throw new FileNotFoundException(e.Message);
            }
        }

        internal static void run(S.Action call) { run(() => { call(); return 0; }); }
    }

    public class FileNotFoundException : IOException { public FileNotFoundException() { } public FileNotFoundException(string m) : base(m) { } }
    public class EOFException : IOException { public EOFException() { } public EOFException(string m) : base(m) { } }
    public class UnsupportedEncodingException : IOException { public UnsupportedEncodingException() { } public UnsupportedEncodingException(string m) : base(m) { } }

    public struct Serializable
    {
        public interface __Interface { }
    }

    public abstract class OutputStream : java.lang.Object
    {
        internal IO.Stream stream;
        protected OutputStream() { }
        internal OutputStream(IO.Stream stream) { this.stream = stream; }
        internal static OutputStream of(IO.Stream stream) { return new FilterOutputStream(stream); }
        public virtual void write(byte[] b) { IOException.run(() => stream.Write(b, 0, b.Length)); }
        public virtual void flush() { IOException.run(() => stream.Flush()); }
        public virtual void close() { IOException.run(() => stream.Dispose()); }
    }

    public class FilterOutputStream : OutputStream
    {
        public FilterOutputStream() { }
        internal FilterOutputStream(OutputStream o) : base(o.stream) { }
        internal FilterOutputStream(IO.Stream stream) : base(stream) { }
    }

    public class FileOutputStream : OutputStream
    {
        public FileOutputStream(string name) : this(name, false) { }
        public FileOutputStream(string name, bool append)
            : base(IOException.run(() => new IO.FileStream(name, append ? IO.FileMode.Append : IO.FileMode.Create, IO.FileAccess.Write, IO.FileShare.ReadWrite)))
        {
        }
    }

    public class DataOutputStream : FilterOutputStream
    {
        public DataOutputStream(OutputStream o) : base(o) { }

        /// <summary>Writes the low byte of each char.</summary>
        public void writeBytes(string s)
        {
            byte[] b = new byte[s.Length];
            for (int i = 0; i < b.Length; i++) b[i] = (byte)s[i];
            write(b);
        }
    }

    /// <summary>Writes UTF-8 text and flushes at once.</summary>
    public class PrintStream : FilterOutputStream
    {
        public PrintStream(OutputStream o) : base(o) { }

        /// <summary>
        /// Every print flushes the stream, which Java's PrintStream(OutputStream), built without
        /// autoflush, does not do.
        /// </summary>
        public virtual void print(string s)
        {
            byte[] b = S.Text.Encoding.UTF8.GetBytes(s ?? "null");
            try
            {
                lock (this)
                {
                    write(b);
                    flush();
                }
            }
            catch (IOException)
            {
                // As in Java, a PrintStream never throws.
            }
        }

        /// <summary>
        /// The line always ends with \n, whereas Java uses the line.separator property.
        /// </summary>
        public virtual void println(string s) { print((s ?? "null") + "\n"); }
        public virtual void println(object o) { println(o == null ? "null" : o.ToString()); }
    }

    public abstract class InputStream : java.lang.Object
    {
        internal IO.Stream stream;
        protected InputStream() { }
        internal InputStream(IO.Stream stream) { this.stream = stream; }
        internal static InputStream of(IO.Stream stream) { return new StreamInput(stream); }
        private sealed class StreamInput : InputStream { internal StreamInput(IO.Stream s) : base(s) { } }
        public virtual void close() { IOException.run(() => stream.Dispose()); }
    }

    public class FileInputStream : InputStream
    {
        public FileInputStream(string name) : base(IOException.run(() => new IO.FileStream(name, IO.FileMode.Open, IO.FileAccess.Read, IO.FileShare.ReadWrite))) { }
    }

    public abstract class Reader : java.lang.Object
    {
        internal IO.TextReader reader;
        protected Reader() { }
        public virtual int read() { return IOException.run(() => reader.Read()); }
        public virtual void close() { IOException.run(() => reader.Dispose()); }
    }

    public class InputStreamReader : Reader
    {
        /// <summary>
        /// leaveOpen is true, so closing this reader leaves the byte stream open, whereas Java's
        /// InputStreamReader.close closes it too.
        /// </summary>
        public InputStreamReader(InputStream i) { reader = new IO.StreamReader(i.stream, new S.Text.UTF8Encoding(false), false, 1024, true); }
        internal InputStreamReader(IO.TextReader r) { reader = r; }
    }

    public class FileReader : InputStreamReader
    {
        public FileReader(string name) : base(IOException.run(() => new IO.StreamReader(name, S.Text.Encoding.UTF8))) { }
    }

    public class BufferedReader : Reader
    {
        public BufferedReader(Reader r) { reader = r.reader; }
        public virtual string readLine() { return IOException.run(() => reader.ReadLine()); }

        /// <summary>Never blocks: for a socket it tells whether data has arrived.</summary>
        public virtual bool ready()
        {
            return IOException.run(() => reader is IO.StreamReader sr && sr.BaseStream is S.Net.Sockets.NetworkStream ns ? ns.DataAvailable : reader.Peek() >= 0);
        }
    }

    public abstract class Writer : java.lang.Object
    {
        internal IO.TextWriter writer;
        protected Writer() { }
        public virtual void write(int c) { IOException.run(() => writer.Write((char)c)); }
        public virtual void write(string s) { IOException.run(() => writer.Write(s)); }
        public virtual void write(string s, int off, int len) { IOException.run(() => writer.Write(s.Substring(off, len))); }
        public virtual void close() { IOException.run(() => writer.Dispose()); }
    }

    public class OutputStreamWriter : Writer
    {
        public OutputStreamWriter() { }
        internal OutputStreamWriter(string path) { writer = IOException.run(() => new IO.StreamWriter(path, false, new S.Text.UTF8Encoding(false))); }
    }

    public class FileWriter : OutputStreamWriter
    {
        public FileWriter(string name) : base(name) { }
        public FileWriter(File file) : base(file.getPath()) { }
    }

    public class File : java.lang.Object
    {
        public static readonly string separator = IO.Path.DirectorySeparatorChar.ToString();
        private readonly string path;
        public File(string path) { this.path = path; }
        internal string getPath() { return path; }

        public virtual bool exists() { return IO.File.Exists(path) || IO.Directory.Exists(path); }
        public virtual bool isDirectory() { return IO.Directory.Exists(path); }
        public virtual string getName() { return IO.Path.GetFileName(path.TrimEnd('/')); }
        public virtual long lastModified() { return exists() ? new S.DateTimeOffset(IO.File.GetLastWriteTimeUtc(path)).ToUnixTimeMilliseconds() : 0L; }

        public virtual File[] listFiles()
        {
            if (!isDirectory()) return null;
            List<File> files = new List<File>();
            foreach (string entry in IO.Directory.GetFileSystemEntries(path)) files.Add(new File(IO.Path.Combine(path, IO.Path.GetFileName(entry))));
            return files.ToArray();
        }

        /// <summary>
        /// Any failure, such as a missing parent folder, gives false here, whereas Java's
        /// createNewFile throws IOException.
        /// </summary>
        public virtual bool createNewFile()
        {
            try
            {
                if (exists()) return false;
                IO.File.Create(path).Dispose();
                return true;
            }
            catch (S.Exception)
            {
                return false;
            }
        }

        public virtual bool delete()
        {
            try
            {
                if (IO.Directory.Exists(path)) IO.Directory.Delete(path);
                else if (IO.File.Exists(path)) IO.File.Delete(path);
                else return false;
                return true;
            }
            catch (S.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Only files are moved, and an existing dest is replaced. A directory makes File.Move
        /// throw and so gives false, whereas Java's renameTo can rename a directory.
        /// </summary>
        public virtual bool renameTo(File dest)
        {
            try
            {
                IO.File.Move(path, dest.path, true);
                return true;
            }
            catch (S.Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Object streams in a format of this stand-in's own: strings, boxed numbers, dates, maps,
    /// lists and ISerializable objects (through their SerializationInfo).
    /// </summary>
    public class ObjectOutputStream : OutputStream
    {
        internal const string MAGIC = "JOBJ";
        private readonly IO.BinaryWriter w;

        public ObjectOutputStream(OutputStream o) : base(o.stream)
        {
            w = new IO.BinaryWriter(stream, S.Text.Encoding.UTF8, true);
            IOException.run(() => { w.Write(MAGIC); w.Flush(); });
        }

        public void writeObject(object obj) { IOException.run(() => { writeValue(obj); w.Flush(); }); }

        private void writeValue(object v)
        {
            switch (v)
            {
                case null: w.Write((byte)0); break;
                case string s: w.Write((byte)1); w.Write(s); break;
                case int i: w.Write((byte)2); w.Write(i); break;
                case long l: w.Write((byte)3); w.Write(l); break;
                case bool b: w.Write((byte)4); w.Write(b); break;
                case java.lang.Integer i: w.Write((byte)5); w.Write(i.intValue()); break;
                case java.lang.Long l: w.Write((byte)6); w.Write(l.longValue()); break;
                case java.lang.Double d: w.Write((byte)7); w.Write(d.doubleValue()); break;
                case java.lang.Boolean b: w.Write((byte)8); w.Write(b.booleanValue()); break;
                case java.util.Date d: w.Write((byte)9); w.Write(d.getTime()); break;
                case java.util.HashMap m:
                    w.Write((byte)10); w.Write(v.GetType().AssemblyQualifiedName); w.Write(m.size());
                    for (java.util.Iterator it = m.entrySet().iterator(); it.hasNext();)
                    {
                        java.util.Map.Entry e = (java.util.Map.Entry)it.next();
                        writeValue(e.getKey());
                        writeValue(e.getValue());
                    }
                    break;
                case java.util.ArrayList a:
                    w.Write((byte)11); w.Write(v.GetType().AssemblyQualifiedName); w.Write(a.size());
                    foreach (object o in a.toArray()) writeValue(o);
                    break;
                case ISerializable s:
                    SerializationInfo info = new SerializationInfo(v.GetType(), new FormatterConverter());
                    s.GetObjectData(info, new StreamingContext(StreamingContextStates.File));
                    w.Write((byte)12); w.Write(v.GetType().AssemblyQualifiedName); w.Write(info.MemberCount);
                    foreach (SerializationEntry e in info)
                    {
                        w.Write(e.Name);
                        writeValue(e.Value);
                    }
                    break;
                default: throw new IOException("java.io.NotSerializableException: " + v.GetType().FullName);
            }
        }
    }

    public class ObjectInputStream : InputStream
    {
        private readonly IO.BinaryReader r;

        public ObjectInputStream(InputStream i) : base(i.stream)
        {
            r = new IO.BinaryReader(stream, S.Text.Encoding.UTF8, true);
            string magic = IOException.run(() => r.ReadString());
            if (magic != ObjectOutputStream.MAGIC) throw new IOException("invalid stream header");
        }

        public object readObject()
        {
            try
            {
                return read();
            }
            catch (IO.EndOfStreamException)
            {
                throw new EOFException();
            }
        }

        private object read()
        {
            byte tag = IOException.run(() => r.ReadByte());
            switch (tag)
            {
                case 0: return null;
                case 1: return r.ReadString();
                case 2: return r.ReadInt32();
                case 3: return r.ReadInt64();
                case 4: return r.ReadBoolean();
                case 5: return java.lang.Integer.valueOf(r.ReadInt32());
                case 6: return java.lang.Long.valueOf(r.ReadInt64());
                case 7: return java.lang.Double.valueOf(r.ReadDouble());
                case 8: return java.lang.Boolean.valueOf(r.ReadBoolean());
                case 9: java.util.Date d = new java.util.Date(); d.setTime(r.ReadInt64()); return d;
                case 10:
                    java.util.HashMap m = (java.util.HashMap)S.Activator.CreateInstance(type());
                    for (int n = r.ReadInt32(); n > 0; n--) m.put(read(), read());
                    return m;
                case 11:
                    java.util.ArrayList a = (java.util.ArrayList)S.Activator.CreateInstance(type());
                    for (int n = r.ReadInt32(); n > 0; n--) a.add(read());
                    return a;
                case 12:
                    S.Type t = type();
                    SerializationInfo info = new SerializationInfo(t, new FormatterConverter());
                    for (int n = r.ReadInt32(); n > 0; n--) info.AddValue(r.ReadString(), read());
                    ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                        new S.Type[] { typeof(SerializationInfo), typeof(StreamingContext) }, null);
                    return c.Invoke(new object[] { info, new StreamingContext(StreamingContextStates.File) });
                default: throw new IOException("invalid type code: " + tag);
            }
        }

        private S.Type type()
        {
            string name = r.ReadString();
            S.Type t = S.Type.GetType(name);
            if (t == null) throw new ClassNotFoundException(name);
            return t;
        }
    }
}

namespace java.nio.file
{
    public interface Path { }

    public sealed class Paths : java.lang.Object
    {
        /// <summary>
        /// Path.Combine drops the parts before an absolute one: "a" then "/b" gives "/b" here,
        /// whereas Java's Paths.get gives "a/b".
        /// </summary>
        public static Path get(string first, string[] more) { return new FilePath(IO.Path.Combine(first, IO.Path.Combine(more))); }
    }

    internal sealed class FilePath : java.lang.Object, Path
    {
        internal readonly string path;
        internal FilePath(string path) { this.path = path; }
        public override string toString() { return path; }
    }

    public sealed class Files : java.lang.Object
    {
        public static byte[] readAllBytes(Path path) { return java.io.IOException.run(() => IO.File.ReadAllBytes(((FilePath)path).path)); }
    }
}
