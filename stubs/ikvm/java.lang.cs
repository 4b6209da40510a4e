// Stand-in for the .NET port of the Java class library (java.lang, java.lang.reflect): only the
// members the project calls, handing on to .NET's own library. Not the real library.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using S = System;

namespace java.lang
{
    public class Object
    {
        public Object() { }
        public virtual string toString() { return getClass().getName() + "@" + hashCode().ToString("x"); }
        public virtual bool equals(object o) { return ReferenceEquals(this, o); }
        public virtual int hashCode() { return S.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public Class getClass() { return Class.of(GetType()); }
        public override string ToString() { return toString(); }
        public override bool Equals(object o) { return equals(o); }
        public override int GetHashCode() { return hashCode(); }

        public static bool instancehelper_equals(object self, object o)
        {
            if (self == null) throw new NullPointerException();
            return self.Equals(o);
        }

        public static string instancehelper_toString(object self)
        {
            if (self == null) throw new NullPointerException();
            return self.ToString();
        }

        public static Class instancehelper_getClass(object self)
        {
            if (self == null) throw new NullPointerException();
            return Class.of(self.GetType());
        }
    }

    public interface Runnable { void run(); }

    public interface Iterable
    {
        java.util.Iterator iterator();
        void forEach(java.util.function.Consumer action);
        java.util.Spliterator spliterator();
    }

    public class Throwable : S.Exception
    {
        private readonly string message;
        public Throwable() { }
        public Throwable(string message) : base(message) { this.message = message; }
        public Throwable(string message, S.Exception cause) : base(message, cause) { this.message = message; }
        public virtual string getMessage() { return message; }
        public override string Message { get { return getMessage() ?? ""; } }
        public virtual string toString()
        {
            string m = getMessage();
            string name = Class.of(GetType()).getName();
            return m == null ? name : name + ": " + m;
        }
        public override string ToString() { return toString(); }
        public static string instancehelper_getMessage(S.Exception t) { return t is Throwable j ? j.getMessage() : t.Message; }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string m) : base(m) { }
        public Exception(string m, S.Exception cause) : base(m, cause) { }
    }
    public class Error : Throwable { public Error() { } public Error(string m) : base(m) { } }
    public class LinkageError : Error { public LinkageError() { } public LinkageError(string m) : base(m) { } }
    public class UnsatisfiedLinkError : LinkageError { public UnsatisfiedLinkError() { } public UnsatisfiedLinkError(string m) : base(m) { } }
    public class VirtualMachineError : Error { public VirtualMachineError() { } public VirtualMachineError(string m) : base(m) { } }
    public class InternalError : VirtualMachineError { public InternalError() { } public InternalError(string m) : base(m) { } }
    public class RuntimeException : Exception { public RuntimeException() { } public RuntimeException(string m) : base(m) { } }
    public class ClassCastException : RuntimeException { public ClassCastException() { } public ClassCastException(string m) : base(m) { } }
    public class NullPointerException : RuntimeException { public NullPointerException() { } public NullPointerException(string m) : base(m) { } }
    public class IllegalArgumentException : RuntimeException { public IllegalArgumentException() { } public IllegalArgumentException(string m) : base(m) { } }
    public class NumberFormatException : IllegalArgumentException { public NumberFormatException() { } public NumberFormatException(string m) : base(m) { } }
    public class UnsupportedOperationException : RuntimeException { public UnsupportedOperationException() { } public UnsupportedOperationException(string m) : base(m) { } }
    public class InterruptedException : Exception { public InterruptedException() { } public InterruptedException(string m) : base(m) { } }
    public class ReflectiveOperationException : Exception { public ReflectiveOperationException() { } public ReflectiveOperationException(string m) : base(m) { } public ReflectiveOperationException(string m, S.Exception c) : base(m, c) { } }
    public class ClassNotFoundException : ReflectiveOperationException { public ClassNotFoundException() { } public ClassNotFoundException(string m) : base(m) { } }
    public class IllegalAccessException : ReflectiveOperationException { public IllegalAccessException() { } public IllegalAccessException(string m) : base(m) { } }
    public class InstantiationException : ReflectiveOperationException { public InstantiationException() { } public InstantiationException(string m) : base(m) { } }
    public class NoSuchMethodException : ReflectiveOperationException { public NoSuchMethodException() { } public NoSuchMethodException(string m) : base(m) { } }

    public sealed class Class : Object
    {
        private static readonly S.Collections.Concurrent.ConcurrentDictionary<S.Type, Class> classes = new S.Collections.Concurrent.ConcurrentDictionary<S.Type, Class>();
        internal readonly S.Type type;
        private Class(S.Type type) { this.type = type; }
        internal static Class of(S.Type type) { return classes.GetOrAdd(type, t => new Class(t)); }

        public string getName() { return type.FullName.Replace('+', '$'); }

        /// <summary>
        /// Only a file under the application's base folder is found, and a name with no leading
        /// slash is looked up there too. Java searches the class loader's path and resolves such a
        /// name against the class's package.
        /// </summary>
        public java.net.URL getResource(string name)
        {
            string path = S.IO.Path.Combine(S.AppContext.BaseDirectory, name.TrimStart('/'));
            return S.IO.File.Exists(path) ? new java.net.URL(new S.Uri(path).AbsoluteUri) : null;
        }

        public java.lang.reflect.Method[] getMethods(ikvm.@internal.CallerID callerID)
        {
            return type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Where(m => !m.IsSpecialName).Select(m => new java.lang.reflect.Method(m)).ToArray();
        }

        public java.lang.reflect.Constructor getConstructor(Class[] types, ikvm.@internal.CallerID callerID)
        {
            ConstructorInfo c = type.GetConstructor(types.Select(t => t.type).ToArray());
            if (c == null)
            {
                throw new NoSuchMethodException(getName() + ".<init>(" + string.Join(", ", types.Select(t => t.getName())) + ")");
            }
            return new java.lang.reflect.Constructor(c);
        }

        /// <summary>
        /// Unlike Java's forName, this does not run the class's static initializer.
        /// </summary>
        public static Class forName(string name, ikvm.@internal.CallerID callerID)
        {
            string netName = name.Replace('$', '+');
            foreach (Assembly a in S.AppDomain.CurrentDomain.GetAssemblies())
            {
                S.Type t = a.GetType(netName);
                if (t != null) return of(t);
            }
            throw new ClassNotFoundException(name);
        }
    }

    public abstract class Enum : Object
    {
        private readonly string name;
        private readonly int ord;
        protected Enum(string name, int ordinal) { this.name = name; this.ord = ordinal; }
        public int ordinal() { return ord; }
        public override string toString() { return name; }

        /// <summary>
        /// A null name finds no constant and throws IllegalArgumentException, whereas Java's
        /// Enum.valueOf throws NullPointerException.
        /// </summary>
        public static Enum valueOf(Class enumType, string name)
        {
            S.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(enumType.type.TypeHandle);
            foreach (FieldInfo f in enumType.type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (f.GetValue(null) is Enum e && e.GetType() == enumType.type && e.name == name) return e;
            }
            throw new IllegalArgumentException("No enum constant " + enumType.getName() + "." + name);
        }
    }

    public sealed class Integer : Object
    {
        private readonly int value;
        private Integer(int value) { this.value = value; }
        /// <summary>
        /// Each call makes a new object, so valueOf(5) == valueOf(5) is false, whereas Java caches
        /// values from -128 to 127 and gives the same instance.
        /// </summary>
        public static Integer valueOf(int i) { return new Integer(i); }
        public int intValue() { return value; }
        public static int parseInt(string s)
        {
            long l = Long.parseLong(s);
            if (l < int.MinValue || l > int.MaxValue) throw new NumberFormatException("For input string: \"" + s + "\"");
            return (int)l;
        }
        public override string toString() { return value.ToString(CultureInfo.InvariantCulture); }
        public override bool equals(object o) { return o is Integer i && i.value == value; }
        public override int hashCode() { return value; }
    }

    public sealed class Long : Object
    {
        private readonly long value;
        private Long(long value) { this.value = value; }
        /// <summary>
        /// Each call makes a new object, whereas Java's Long.valueOf returns a cached instance for
        /// values from -128 to 127.
        /// </summary>
        public static Long valueOf(long l) { return new Long(l); }
        public long longValue() { return value; }
        public int compareTo(Long other) { return value.CompareTo(other.value); }
        public static long parseLong(string s)
        {
            // Java accepts an optional sign and ASCII digits only, with no white space.
            if (s == null || !Regex.IsMatch(s, "^[+-]?[0-9]+$") || !long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long l))
            {
                throw new NumberFormatException(s == null ? "null" : "For input string: \"" + s + "\"");
            }
            return l;
        }
        public override string toString() { return value.ToString(CultureInfo.InvariantCulture); }
        public override bool equals(object o) { return o is Long l && l.value == value; }
        public override int hashCode() { return value.GetHashCode(); }
    }

    public sealed class Double : Object
    {
        private readonly double value;
        private Double(double value) { this.value = value; }
        public static Double valueOf(double d) { return new Double(d); }
        public double doubleValue() { return value; }
        public bool isInfinite() { return double.IsInfinity(value); }
        public bool isNaN() { return double.IsNaN(value); }
        public override string toString()
        {
            if (double.IsNaN(value)) return "NaN";
            if (double.IsInfinity(value)) return value > 0 ? "Infinity" : "-Infinity";
            double a = S.Math.Abs(value);
            if (a != 0 && (a < 1e-3 || a >= 1e7))
            {
                return value.ToString("0.0################E0", CultureInfo.InvariantCulture);
            }
            string s = value.ToString("R", CultureInfo.InvariantCulture);
            return s.Contains('.') ? s : s + ".0";
        }
        /// <summary>
        /// 0.0 and -0.0 are equal here, whereas Java's Double.equals tells them apart. hashCode
        /// also uses .NET's hash, not Java's formula on the value's bits.
        /// </summary>
        public override bool equals(object o) { return o is Double d && d.value.Equals(value); }
        public override int hashCode() { return value.GetHashCode(); }
    }

    public sealed class Boolean : Object
    {
        private readonly bool value;
        private Boolean(bool value) { this.value = value; }
        /// <summary>
        /// Each call makes a new object, whereas Java's Boolean.valueOf always returns Boolean.TRUE
        /// or Boolean.FALSE.
        /// </summary>
        public static Boolean valueOf(bool b) { return new Boolean(b); }
        public bool booleanValue() { return value; }
        public override string toString() { return value ? "true" : "false"; }
        public override bool equals(object o) { return o is Boolean b && b.value == value; }
        public override int hashCode() { return value ? 1231 : 1237; }
    }

    /// <summary>Java's String methods on System.String.</summary>
    public static class String
    {
        private static string notNull(string s) { if (s == null) throw new NullPointerException(); return s; }

        // .NET regular expressions have no \p{ASCII}.
        internal static Regex regex(string javaRegex) { return new Regex(javaRegex.Replace("\\p{ASCII}", "\\x00-\\x7F")); }

        public static string instancehelper_trim(string s)
        {
            int b = 0, e = notNull(s).Length;
            while (b < e && s[b] <= ' ') b++;
            while (e > b && s[e - 1] <= ' ') e--;
            return s.Substring(b, e - b);
        }
        public static int instancehelper_length(string s) { return notNull(s).Length; }
        /// <summary>
        /// Bad indexes throw .NET's ArgumentOutOfRangeException, whereas Java throws
        /// StringIndexOutOfBoundsException.
        /// </summary>
        public static string instancehelper_substring(string s, int b, int e) { return notNull(s).Substring(b, e - b); }
        public static bool instancehelper_startsWith(string s, string p) { return notNull(s).StartsWith(p, S.StringComparison.Ordinal); }
        public static bool instancehelper_endsWith(string s, string p) { return notNull(s).EndsWith(p, S.StringComparison.Ordinal); }
        public static bool instancehelper_equals(string s, object o) { return notNull(s).Equals(o as string, S.StringComparison.Ordinal); }
        public static int instancehelper_indexOf(string s, string str) { return notNull(s).IndexOf(str, S.StringComparison.Ordinal); }
        public static int instancehelper_indexOf(string s, string str, int from) { return notNull(s).IndexOf(str, S.Math.Min(S.Math.Max(from, 0), s.Length), S.StringComparison.Ordinal); }
        /// <summary>
        /// The replacement follows .NET's rules, in which a backslash is literal and $$ gives one
        /// dollar. In Java a backslash escapes the next character.
        /// </summary>
        public static string instancehelper_replaceAll(string s, string r, string repl) { return regex(r).Replace(notNull(s), repl); }
        public static string instancehelper_toString(string s) { return notNull(s); }
        public static string[] instancehelper_split(string s, string r) { return instancehelper_split(s, r, 0); }

        public static string[] instancehelper_split(string s, string r, int limit)
        {
            List<string> parts = new List<string>();
            int index = 0;
            foreach (Match m in regex(r).Matches(notNull(s)))
            {
                if (limit > 0 && parts.Count == limit - 1) break;
                if (m.Length == 0 && m.Index == 0) continue;
                parts.Add(s.Substring(index, m.Index - index));
                index = m.Index + m.Length;
            }
            if (parts.Count == 0) return new string[] { s };
            parts.Add(s.Substring(index));
            if (limit == 0)
            {
                while (parts.Count > 0 && parts[parts.Count - 1].Length == 0) parts.RemoveAt(parts.Count - 1);
            }
            return parts.ToArray();
        }

        public static string newhelper(byte[] b) { return S.Text.Encoding.UTF8.GetString(b); }
        public static string valueOf(int i) { return i.ToString(CultureInfo.InvariantCulture); }

        /// <summary>Java's %s, %d (%0Nd pads with zeros) and %tX conversions (with n$ argument indexes).</summary>
        public static string format(string fmt, object[] args)
        {
            int next = 0;
            return Regex.Replace(fmt, "%(?:(\\d+)\\$)?(t?)(?:0(\\d+))?([a-zA-Z%])", m =>
            {
                if (m.Groups[4].Value == "%") return "%";
                object arg = args[m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++];
                if (m.Groups[3].Success) return S.Convert.ToInt64(arg.ToString(), CultureInfo.InvariantCulture).ToString("D" + m.Groups[3].Value, CultureInfo.InvariantCulture);
                if (m.Groups[2].Value.Length == 0) return arg == null ? "null" : arg.ToString();
                S.DateTimeOffset t = arg is java.util.Calendar c ? c.time() : S.DateTimeOffset.FromUnixTimeMilliseconds(((java.util.Date)arg).getTime()).ToLocalTime();
                switch (m.Groups[4].Value)
                {
                    case "Y": return t.ToString("yyyy", CultureInfo.InvariantCulture);
                    case "m": return t.ToString("MM", CultureInfo.InvariantCulture);
                    case "d": return t.ToString("dd", CultureInfo.InvariantCulture);
                    case "H": return t.ToString("HH", CultureInfo.InvariantCulture);
                    case "M": return t.ToString("mm", CultureInfo.InvariantCulture);
                    case "S": return t.ToString("ss", CultureInfo.InvariantCulture);
                    default: throw new UnsupportedOperationException("%t" + m.Groups[4].Value);
                }
            });
        }
    }

    public sealed class StringBuilder : Object
    {
        private readonly S.Text.StringBuilder sb = new S.Text.StringBuilder();
        public StringBuilder() { }
        public StringBuilder append(string s) { sb.Append(s ?? "null"); return this; }
        public StringBuilder append(object o) { sb.Append(o == null ? "null" : o.ToString()); return this; }
        public StringBuilder append(int i) { sb.Append(i.ToString(CultureInfo.InvariantCulture)); return this; }
        public StringBuilder append(long l) { sb.Append(l.ToString(CultureInfo.InvariantCulture)); return this; }
        public override string toString() { return sb.ToString(); }
    }

    public sealed class StringBuffer : Object
    {
        private readonly S.Text.StringBuilder sb = new S.Text.StringBuilder();
        public StringBuffer() { }
        public StringBuffer append(string s) { lock (sb) sb.Append(s ?? "null"); return this; }
        public StringBuffer append(object o) { lock (sb) sb.Append(o == null ? "null" : o.ToString()); return this; }
        public StringBuffer append(char c) { lock (sb) sb.Append(c); return this; }
        public override string toString() { lock (sb) return sb.ToString(); }
    }

    public sealed class System : Object
    {
        public static java.io.PrintStream @out = new java.io.PrintStream(java.io.OutputStream.of(S.Console.OpenStandardOutput()));
        public static java.io.PrintStream err = new java.io.PrintStream(java.io.OutputStream.of(S.Console.OpenStandardError()));
        public static void setOut(java.io.PrintStream ps) { @out = ps; }
        public static void setErr(java.io.PrintStream ps) { err = ps; }
        public static void exit(int status) { S.Environment.Exit(status); }
        public static long currentTimeMillis() { return S.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

        /// <summary>Loads lib&lt;name&gt;.so from beside the assemblies, else from the system's paths.</summary>
        public static void loadLibrary(string name, ikvm.@internal.CallerID callerID)
        {
            string file = "lib" + name + ".so";
            if (!S.Runtime.InteropServices.NativeLibrary.TryLoad(S.IO.Path.Combine(S.AppContext.BaseDirectory, file), out _)
                && !S.Runtime.InteropServices.NativeLibrary.TryLoad(file, out _))
            {
                throw new UnsatisfiedLinkError("no " + name + " in java.library.path");
            }
        }
    }

    /// <summary>Threads started here run as background threads and are listed by name while alive.</summary>
    public class Thread : Object
    {
        private static readonly List<Thread> alive = new List<Thread>();
        private static int count;
        private readonly Runnable target;
        private readonly string name;

        public Thread(Runnable target) : this(target, "Thread-" + S.Threading.Interlocked.Increment(ref count)) { }
        public Thread(Runnable target, string name) { this.target = target; this.name = name; }
        public string getName() { return name; }

        public void start()
        {
            lock (alive) alive.Add(this);
            S.Threading.Thread t = new S.Threading.Thread(() =>
            {
                try
                {
                    target.run();
                }
                catch (S.Exception e)
                {
                    // As in Java, an uncaught exception ends this thread only.
                    System.err.println("Exception in thread \"" + name + "\" " + e);
                }
                finally
                {
                    lock (alive) alive.Remove(this);
                }
            });
            // Threads run in the background, so the process can end while they still run, whereas
            // a Java thread is not a daemon unless set so.
            t.IsBackground = true;
            t.Name = name;
            t.Start();
        }

        /// <summary>
        /// A negative count is not checked: -1 ms makes .NET sleep forever and other negatives
        /// throw ArgumentOutOfRangeException, whereas Java throws IllegalArgumentException.
        /// </summary>
        public static void sleep(long millis)
        {
            try
            {
                S.Threading.Thread.Sleep(S.TimeSpan.FromMilliseconds(millis));
            }
            catch (S.Threading.ThreadInterruptedException)
            {
                throw new InterruptedException("sleep interrupted");
            }
        }

        /// <summary>
        /// Only threads started here are counted, so the main thread never is, whereas Java counts
        /// the active threads of the current thread group.
        /// </summary>
        public static int activeCount() { lock (alive) return alive.Count; }

        public static int enumerate(Thread[] tarray)
        {
            lock (alive)
            {
                int n = S.Math.Min(tarray.Length, alive.Count);
                alive.CopyTo(0, tarray, 0, n);
                return n;
            }
        }
    }
}

namespace java.lang.reflect
{
    public class InvocationTargetException : ReflectiveOperationException
    {
        public InvocationTargetException() { }
        public InvocationTargetException(S.Exception target) : base(null, target) { }
    }

    public sealed class Method : Object
    {
        private readonly MethodInfo m;
        internal Method(MethodInfo m) { this.m = m; }
        public string getName() { return m.Name; }
        public int getModifiers() { return (m.IsPublic ? 1 : 0) | (m.IsStatic ? 8 : 0) | (m.IsFinal ? 16 : 0) | (m.IsAbstract ? 0x400 : 0); }
    }

    public sealed class Constructor : Object
    {
        private readonly ConstructorInfo c;
        internal Constructor(ConstructorInfo c) { this.c = c; }

        public object newInstance(object[] initargs, ikvm.@internal.CallerID callerID)
        {
            if (c.DeclaringType.IsAbstract) throw new InstantiationException(c.DeclaringType.FullName);
            try
            {
                return c.Invoke(initargs);
            }
            catch (TargetInvocationException e)
            {
                throw new InvocationTargetException(e.InnerException);
            }
        }
    }
}
