// Stand-in for the .NET port of the Java class library (java.util, java.util.function,
// java.util.stream, java.text): only the members the project calls, handing on to .NET's own
// collections and dates. Not the real library.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using java.lang;
using S = System;

namespace java.util
{
    public interface Iterator
    {
        bool hasNext();
        object next();
        void remove();
    }

    public interface ListIterator : Iterator { }
    public interface Spliterator { }

    public interface Collection : Iterable
    {
        bool add(object obj);
        object[] toArray(object[] a);
        new Iterator iterator();
        new Spliterator spliterator();
        int size();
        bool isEmpty();
        bool contains(object o);
        object[] toArray();
        bool remove(object o);
        bool containsAll(Collection c);
        bool addAll(Collection c);
        bool removeAll(Collection c);
        bool removeIf(java.util.function.Predicate filter);
        bool retainAll(Collection c);
        void clear();
        bool equals(object o);
        int hashCode();
        java.util.stream.Stream stream();
        java.util.stream.Stream parallelStream();
    }

    public interface List : Collection, Iterable
    {
        new bool add(object obj);
        new Iterator iterator();
        new bool remove(object o);
        new int size();
        new object[] toArray(object[] a);
        new object[] toArray();
        object get(int index);
        object remove(int index);
        new void clear();
        void add(int index, object element);
        new bool isEmpty();
        new bool equals(object o);
        new bool removeAll(Collection c);
        new bool addAll(Collection c);
        new bool contains(object o);
        List subList(int from, int to);
        int indexOf(object o);
        new int hashCode();
        object set(int index, object element);
        ListIterator listIterator();
        new bool containsAll(Collection c);
        bool addAll(int index, Collection c);
        new bool retainAll(Collection c);
        void replaceAll(java.util.function.UnaryOperator op);
        void sort(Comparator c);
        int lastIndexOf(object o);
        ListIterator listIterator(int index);
        new Spliterator spliterator();
    }

    public interface Set : Collection, Iterable { }

    public interface Map
    {
        public interface Entry
        {
            object getKey();
            object getValue();
        }
    }

    public interface Comparator
    {
        int compare(object o1, object o2);
        bool equals(object obj);

        /// <summary>Java's default methods; the project only hands them on, so none is served.</summary>
        public static class __DefaultMethods
        {
            public static Comparator reversed(Comparator self) { throw new UnsupportedOperationException(); }
            public static Comparator thenComparing(Comparator self, Comparator other) { throw new UnsupportedOperationException(); }
            public static Comparator thenComparing(Comparator self, java.util.function.Function keyExtractor, Comparator keyComparator) { throw new UnsupportedOperationException(); }
            public static Comparator thenComparing(Comparator self, java.util.function.Function keyExtractor) { throw new UnsupportedOperationException(); }
            public static Comparator thenComparingInt(Comparator self, java.util.function.ToIntFunction keyExtractor) { throw new UnsupportedOperationException(); }
            public static Comparator thenComparingLong(Comparator self, java.util.function.ToLongFunction keyExtractor) { throw new UnsupportedOperationException(); }
            public static Comparator thenComparingDouble(Comparator self, java.util.function.ToDoubleFunction keyExtractor) { throw new UnsupportedOperationException(); }
        }
    }

    /// <summary>An iterator over a snapshot whose remove() hands on to its owner.</summary>
    internal sealed class SnapshotIterator : java.lang.Object, ListIterator
    {
        private readonly object[] items;
        private readonly S.Action<object> onRemove;
        private int index = -1;
        internal SnapshotIterator(object[] items, S.Action<object> onRemove) { this.items = items; this.onRemove = onRemove; }
        public bool hasNext() { return index + 1 < items.Length; }
        public object next()
        {
            if (!hasNext()) throw new NoSuchElementException();
            return items[++index];
        }
        public void remove()
        {
            if (index < 0) throw new IllegalStateException();
            // Unlike Java, a second remove() after one next() does not throw but hands the same
            // element on again. Changes made to the owner during the walk go unseen instead of
            // causing ConcurrentModificationException.
            onRemove(items[index]);
        }
    }

    public class NoSuchElementException : RuntimeException { public NoSuchElementException() { } }
    public class IllegalStateException : RuntimeException { public IllegalStateException() { } }

    [S.Serializable]
    public class ArrayList : java.lang.Object, List, Collection, Iterable
    {
        private readonly List<object> list = new List<object>();
        public ArrayList() { }
        protected ArrayList(SerializationInfo info, StreamingContext context) { }

        public virtual bool add(object obj) { list.Add(obj); return true; }
        public virtual void add(int index, object element) { list.Insert(index, element); }
        public virtual Iterator iterator()
        {
            List<object> l = list;
            // Removal drops the first element equal to the current one, which with duplicates can
            // be an earlier element than the one Java's iterator would remove.
            return new SnapshotIterator(list.ToArray(), o => l.Remove(o));
        }
        public virtual bool remove(object o) { int i = indexOf(o); if (i < 0) return false; list.RemoveAt(i); return true; }
        public virtual object remove(int index) { object o = list[index]; list.RemoveAt(index); return o; }
        public virtual int size() { return list.Count; }
        public virtual object[] toArray() { return list.ToArray(); }
        public virtual object[] toArray(object[] a)
        {
            // A new array is always made, even when a is long enough. In that case Java fills a
            // itself and sets the slot after the last element to null.
            object[] r = (object[])S.Array.CreateInstance(a.GetType().GetElementType(), list.Count);
            for (int i = 0; i < r.Length; i++) r[i] = list[i];
            return r;
        }
        public virtual object get(int index) { return list[index]; }
        public virtual object set(int index, object element) { object o = list[index]; list[index] = element; return o; }
        public virtual void clear() { list.Clear(); }
        public virtual bool isEmpty() { return list.Count == 0; }
        public virtual int indexOf(object o) { return list.FindIndex(x => o == null ? x == null : o.Equals(x)); }
        public virtual int lastIndexOf(object o) { return list.FindLastIndex(x => o == null ? x == null : o.Equals(x)); }
        public virtual bool contains(object o) { return indexOf(o) >= 0; }
        public virtual bool containsAll(Collection c) { return c.toArray().All(contains); }
        public virtual bool addAll(Collection c) { list.AddRange(c.toArray()); return c.size() > 0; }
        public virtual bool addAll(int index, Collection c) { list.InsertRange(index, c.toArray()); return c.size() > 0; }
        public virtual bool removeAll(Collection c) { return list.RemoveAll(x => c.contains(x)) > 0; }
        public virtual bool retainAll(Collection c) { return list.RemoveAll(x => !c.contains(x)) > 0; }
        /// <summary>
        /// These members throw UnsupportedOperationException here, while Java's ArrayList supports
        /// all of them.
        /// </summary>
        public virtual List subList(int from, int to) { throw new UnsupportedOperationException(); }
        public virtual ListIterator listIterator() { throw new UnsupportedOperationException(); }
        public virtual ListIterator listIterator(int index) { throw new UnsupportedOperationException(); }
        public virtual void replaceAll(java.util.function.UnaryOperator op) { throw new UnsupportedOperationException(); }
        public virtual void sort(Comparator c) { throw new UnsupportedOperationException(); }
        public virtual Spliterator spliterator() { throw new UnsupportedOperationException(); }
        public virtual bool removeIf(java.util.function.Predicate filter) { throw new UnsupportedOperationException(); }
        public virtual java.util.stream.Stream stream() { throw new UnsupportedOperationException(); }
        public virtual java.util.stream.Stream parallelStream() { throw new UnsupportedOperationException(); }
        public virtual void forEach(java.util.function.Consumer action) { throw new UnsupportedOperationException(); }
        public override bool equals(object o)
        {
            // Only another ArrayList can be equal here, whereas Java's list equality takes any
            // List with the same elements in order.
            return o is ArrayList other && other.list.Count == list.Count && list.Zip(other.list, (a, b) => a == null ? b == null : a.Equals(b)).All(x => x);
        }
        public override int hashCode()
        {
            int h = 1;
            foreach (object o in list) h = 31 * h + (o == null ? 0 : o.GetHashCode());
            return h;
        }
    }

    public abstract class AbstractMap : java.lang.Object
    {
        protected AbstractMap() { }
        public virtual object put(object key, object value) { throw new UnsupportedOperationException(); }
    }

    /// <summary>Keys compare by Equals/GetHashCode; every call takes the map's lock.</summary>
    public class HashMap : AbstractMap, Map
    {
        /// <summary>
        /// Dictionary throws on a null key, so put, get, containsKey and remove with null fail
        /// here, whereas Java's HashMap allows one null key.
        /// </summary>
        private readonly Dictionary<object, object> map = new Dictionary<object, object>();
        public HashMap() { }

        public override object put(object key, object value)
        {
            lock (map)
            {
                map.TryGetValue(key, out object old);
                map[key] = value;
                return old;
            }
        }
        public virtual object get(object key) { lock (map) return map.TryGetValue(key, out object v) ? v : null; }
        public virtual bool containsKey(object key) { lock (map) return map.ContainsKey(key); }
        public virtual object remove(object key)
        {
            lock (map)
            {
                if (!map.Remove(key, out object old)) return null;
                return old;
            }
        }
        public virtual int size() { lock (map) return map.Count; }
        public virtual Set entrySet() { return new EntrySet(this); }

        internal object[] entries() { lock (map) return map.Select(e => (object)new MapEntry(e.Key, e.Value)).ToArray(); }

        private sealed class MapEntry : java.lang.Object, Map.Entry
        {
            private readonly object key, value;
            internal MapEntry(object key, object value) { this.key = key; this.value = value; }
            public object getKey() { return key; }
            public object getValue() { return value; }
        }

        /// <summary>A view whose iterator removes from the map.</summary>
        private sealed class EntrySet : ArrayList, Set
        {
            private readonly HashMap owner;
            internal EntrySet(HashMap owner) { this.owner = owner; }
            /// <summary>
            /// Only iterator, size and toArray reach the map. The other inherited members see the
            /// empty inherited list, so contains is always false and isEmpty always true, unlike
            /// Java's entry set.
            /// </summary>
            public override Iterator iterator() { return new SnapshotIterator(owner.entries(), e => owner.remove(((Map.Entry)e).getKey())); }
            public override int size() { return owner.size(); }
            public override object[] toArray() { return owner.entries(); }
        }
    }

    public class Arrays : java.lang.Object
    {
        /// <summary>Stable, as Java's object sort.</summary>
        public static void sort(object[] a, Comparator c)
        {
            object[] sorted = a.OrderBy(x => x, Comparer<object>.Create(c.compare)).ToArray();
            S.Array.Copy(sorted, a, a.Length);
        }
    }

    public class Date : java.lang.Object
    {
        private long time;
        public Date() { time = S.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }
        public virtual long getTime() { return time; }
        public virtual void setTime(long time) { this.time = time; }

        /// <summary>Java's "EEE MMM dd HH:mm:ss zzz yyyy" in the local time zone.</summary>
        public override string toString()
        {
            S.DateTimeOffset t = S.DateTimeOffset.FromUnixTimeMilliseconds(time).ToLocalTime();
            return t.ToString("ddd MMM dd HH:mm:ss ", CultureInfo.InvariantCulture) + TimeZone.zoneName(t.Offset) + t.ToString(" yyyy", CultureInfo.InvariantCulture);
        }
    }

    public abstract class TimeZone : java.lang.Object
    {
        internal abstract S.TimeSpan offsetAt(S.DateTimeOffset utc);
        protected TimeZone() { }

        internal static string zoneName(S.TimeSpan offset)
        {
            if (offset == S.TimeSpan.Zero) return "UTC";
            // Java prints the zone's short name, such as CET, where this gives only UTC or an
            // offset: an offset of +05:30 gives GMT+05:30.
            return "GMT" + (offset < S.TimeSpan.Zero ? "-" : "+") + offset.ToString("hh\\:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>"GMT+hh:mm" ids and the system's zone ids; an unknown id gives GMT, as in Java.</summary>
        public static TimeZone getTimeZone(string id)
        {
            S.Text.RegularExpressions.Match m = S.Text.RegularExpressions.Regex.Match(id, "^GMT([+-])(\\d{1,2}):?(\\d{2})?$");
            if (m.Success)
            {
                S.TimeSpan off = new S.TimeSpan(int.Parse(m.Groups[2].Value), m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0, 0);
                return new Zone(m.Groups[1].Value == "-" ? off.Negate() : off, null);
            }
            S.TimeZoneInfo info;
            try
            {
                info = S.TimeZoneInfo.FindSystemTimeZoneById(id);
            }
            catch (S.Exception)
            {
                info = S.TimeZoneInfo.Utc;
            }
            return new Zone(S.TimeSpan.Zero, info);
        }

        private sealed class Zone : TimeZone
        {
            private readonly S.TimeSpan offset;
            private readonly S.TimeZoneInfo info;
            internal Zone(S.TimeSpan offset, S.TimeZoneInfo info) { this.offset = offset; this.info = info; }
            internal override S.TimeSpan offsetAt(S.DateTimeOffset utc) { return info == null ? offset : info.GetUtcOffset(utc); }
        }
    }

    public abstract class Calendar : java.lang.Object
    {
        private TimeZone zone;
        private long millis = S.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        protected Calendar() { }
        public static Calendar getInstance() { return new Gregorian(); }
        public virtual void setTimeZone(TimeZone zone) { this.zone = zone; }
        public virtual void setTimeInMillis(long millis) { this.millis = millis; }

        internal S.DateTimeOffset time()
        {
            S.DateTimeOffset utc = S.DateTimeOffset.FromUnixTimeMilliseconds(millis);
            return zone == null ? utc.ToLocalTime() : utc.ToOffset(zone.offsetAt(utc));
        }

        private sealed class Gregorian : Calendar { }
    }

    public class StringTokenizer : java.lang.Object
    {
        private readonly string[] tokens;
        private int index;
        public StringTokenizer(string str, string delim) { tokens = str.Split(delim.ToCharArray(), S.StringSplitOptions.RemoveEmptyEntries); }
        public virtual bool hasMoreTokens() { return index < tokens.Length; }
        public virtual string nextToken()
        {
            if (!hasMoreTokens()) throw new NoSuchElementException();
            return tokens[index++];
        }
    }
}

namespace java.util.function
{
    public interface Consumer { }
    public interface Function { }
    public interface Predicate { }
    public interface ToDoubleFunction { }
    public interface ToIntFunction { }
    public interface ToLongFunction { }
    public interface UnaryOperator { }
}

namespace java.util.stream
{
    public interface Stream { }
}

namespace java.text
{
    public abstract class Format : java.lang.Object
    {
        protected Format() { }
        public string format(object obj) { return formatObject(obj); }
        internal abstract string formatObject(object obj);
    }

    public abstract class DateFormat : Format { protected DateFormat() { } }

    /// <summary>Date patterns made of letters that Java and .NET read alike (yyyy MM dd HH mm ss).</summary>
    public class SimpleDateFormat : DateFormat
    {
        private readonly string pattern;
        public SimpleDateFormat(string pattern) { this.pattern = pattern; }

        internal override string formatObject(object obj)
        {
            S.DateTimeOffset t = S.DateTimeOffset.FromUnixTimeMilliseconds(((java.util.Date)obj).getTime()).ToLocalTime();
            return t.ToString(pattern, CultureInfo.InvariantCulture);
        }
    }
}
