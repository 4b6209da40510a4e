/*
 * Provides a Java-style list that renders its elements as JSON array text. Rendering takes two
 * paths. The static toJSONString(List) builds a string in a StringBuffer, and the static
 * writeJSONString(List, Writer) streams to a Writer. The instance methods pass this to those
 * static methods. On both paths null elements are written directly and every other element is
 * formatted by JSONValue. The explicit interface members route java.util.List, Collection and
 * Iterable calls to the public inherited methods, and the class keeps no state of its own beyond
 * the inherited list contents.
 */
using IKVM.Attributes;
using System;
using System.Runtime.CompilerServices;

namespace org.json.simple
{
    /// <summary>
    /// An ArrayList that prints itself as a JSON array. The explicit interface members below all
    /// forward to the public methods, so calls made through java.util.List, Collection or Iterable
    /// behave like direct calls, including any override in a subclass.
    /// </summary>
    [Implements(new string[] {
        "java.util.List",
        "org.json.simple.JSONAware",
        "org.json.simple.JSONStreamAware"}), Serializable]
    public class JSONArray : java.util.ArrayList, java.util.List, java.util.Collection, java.lang.Iterable, System.Collections.IEnumerable, JSONAware, JSONStreamAware
    {
        // Fixes the Java serialized form. Changing it makes previously serialized arrays fail to
        // deserialize.
        private const long serialVersionUID = 3957988303675231981L;

        // Lets C# foreach walk the array through its Java iterator, and hides this member from
        // Java callers.
        [HideFromJava]
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // A new enumerator is created for each foreach, wrapping this array as a Java
            // Iterable.
            return new ikvm.lang.IterableEnumerator(this);
        }

        // Where List and Collection declare the same member (add, size, toArray and others), both
        // forward to the same public method, so the two interfaces cannot give different results.
        bool java.util.List.add(object obj)
        {
            return this.add(obj);
        }

        java.util.Iterator java.util.List.iterator()
        {
            return this.iterator();
        }

        bool java.util.List.remove(object o)
        {
            return this.remove(o);
        }

        int java.util.List.size()
        {
            return this.size();
        }

        object[] java.util.List.toArray(object[] a)
        {
            return this.toArray(a);
        }

        object[] java.util.List.toArray()
        {
            return this.toArray();
        }

        object java.util.List.get(int index)
        {
            return this.get(index);
        }

        object java.util.List.remove(int index)
        {
            return this.remove(index);
        }

        void java.util.List.clear()
        {
            this.clear();
        }

        void java.util.List.add(int index, object element)
        {
            this.add(index, element);
        }

        bool java.util.List.isEmpty()
        {
            return this.isEmpty();
        }

        // equals comes from the inherited list, so a JSONArray equals any List holding equal
        // elements in the same order; the JSON text plays no part.
        bool java.util.List.equals(object o)
        {
            return this.equals(o);
        }

        bool java.util.List.removeAll(java.util.Collection c)
        {
            return this.removeAll(c);
        }

        bool java.util.List.addAll(java.util.Collection c)
        {
            return this.addAll(c);
        }

        bool java.util.List.contains(object o)
        {
            return this.contains(o);
        }

        java.util.List java.util.List.subList(int fromIndex, int toIndex)
        {
            return this.subList(fromIndex, toIndex);
        }

        int java.util.List.indexOf(object o)
        {
            return this.indexOf(o);
        }

        // hashCode is also the inherited list hash, which keeps it consistent with the forwarded
        // equals above.
        int java.util.List.hashCode()
        {
            return this.hashCode();
        }

        object java.util.List.set(int index, object element)
        {
            return this.set(index, element);
        }

        java.util.ListIterator java.util.List.listIterator()
        {
            return this.listIterator();
        }

        bool java.util.List.containsAll(java.util.Collection c)
        {
            return this.containsAll(c);
        }

        bool java.util.List.addAll(int index, java.util.Collection c)
        {
            return this.addAll(index, c);
        }

        bool java.util.List.retainAll(java.util.Collection c)
        {
            return this.retainAll(c);
        }

        // replaceAll and sort, like the indexed members get, set, subList and listIterator, are
        // forwarded only through List, because Collection does not declare them.
        void java.util.List.replaceAll(java.util.function.UnaryOperator op)
        {
            this.replaceAll(op);
        }

        void java.util.List.sort(java.util.Comparator c)
        {
            this.sort(c);
        }

        int java.util.List.lastIndexOf(object o)
        {
            return this.lastIndexOf(o);
        }

        java.util.ListIterator java.util.List.listIterator(int index)
        {
            return this.listIterator(index);
        }

        java.util.Spliterator java.util.List.spliterator()
        {
            return this.spliterator();
        }

        // Collection has no indexed members, so only element-wise operations are forwarded here;
        // removeIf, stream and parallelStream appear only in this group.
        bool java.util.Collection.add(object obj)
        {
            return this.add(obj);
        }

        object[] java.util.Collection.toArray(object[] a)
        {
            return this.toArray(a);
        }

        java.util.Iterator java.util.Collection.iterator()
        {
            return this.iterator();
        }

        java.util.Spliterator java.util.Collection.spliterator()
        {
            return this.spliterator();
        }

        int java.util.Collection.size()
        {
            return this.size();
        }

        bool java.util.Collection.isEmpty()
        {
            return this.isEmpty();
        }

        bool java.util.Collection.contains(object o)
        {
            return this.contains(o);
        }

        object[] java.util.Collection.toArray()
        {
            return this.toArray();
        }

        bool java.util.Collection.remove(object o)
        {
            return this.remove(o);
        }

        bool java.util.Collection.containsAll(java.util.Collection c)
        {
            return this.containsAll(c);
        }

        bool java.util.Collection.addAll(java.util.Collection c)
        {
            return this.addAll(c);
        }

        bool java.util.Collection.removeAll(java.util.Collection c)
        {
            return this.removeAll(c);
        }

        bool java.util.Collection.removeIf(java.util.function.Predicate filter)
        {
            return this.removeIf(filter);
        }

        bool java.util.Collection.retainAll(java.util.Collection c)
        {
            return this.retainAll(c);
        }

        void java.util.Collection.clear()
        {
            this.clear();
        }

        bool java.util.Collection.equals(object o)
        {
            return this.equals(o);
        }

        int java.util.Collection.hashCode()
        {
            return this.hashCode();
        }

        java.util.stream.Stream java.util.Collection.stream()
        {
            return this.stream();
        }

        java.util.stream.Stream java.util.Collection.parallelStream()
        {
            return this.parallelStream();
        }

        // forEach is forwarded only through Iterable; spliterator is forwarded through all three
        // interfaces.
        java.util.Iterator java.lang.Iterable.iterator()
        {
            return this.iterator();
        }

        void java.lang.Iterable.forEach(java.util.function.Consumer action)
        {
            this.forEach(action);
        }

        java.util.Spliterator java.lang.Iterable.spliterator()
        {
            return this.spliterator();
        }

        // Starts empty, so toJSONString on a new instance returns "[]".
        public JSONArray()
        {
        }

        // Returns JSON text, so string concatenation and logging give JSON rather than the default
        // ArrayList form.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string toString()
        {
            // On an empty array this returns "[]". Overriding toJSONString() in a subclass also
            // changes what toString returns.
            return this.toJSONString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string toJSONString()
        {
            // Hands this to the static overload, so the null branch there is never taken on this
            // path.
            return toJSONString(this);
        }

        // Streaming counterpart of toJSONString(List), and the two must produce the same text. A
        // null list writes the literal null, and an empty one writes "[]".
        [MethodImpl(MethodImplOptions.NoInlining), Throws(new string[] {
            "java.io.IOException"})]
        public static void writeJSONString(java.util.List list, java.io.Writer _out)
        {
            // The null check comes before any write, so a null list produces exactly the four
            // characters null and no brackets.
            if (list == null)
            {
                _out.write("null");
                return;
            }
            // flag stays true until the first element has been handled and is never set back, so
            // at most one element skips the comma.
            bool flag = true;
            // Walks the list with its iterator, so for an ArrayList, changing the list while it is
            // being written throws ConcurrentModificationException.
            java.util.Iterator iterator = list.iterator();
            // The opening bracket is written even for an empty list; the loop then never runs and
            // the output is "[]".
            _out.write('[');
            while (iterator.hasNext())
            {
                // The comma goes before every element but the first, so there is never a trailing
                // comma. Two null elements give "[null,null]".
                if (flag)
                {
                    flag = false;
                }
                else
                {
                    _out.write(',');
                }
                // If next or an element write throws, the text already written stays on the
                // writer. This method never flushes or closes _out.
                object obj = iterator.next();
                // Nulls are written directly and never passed to JSONValue; every other element is
                // formatted by JSONValue.
                if (obj == null)
                {
                    _out.write("null");
                }
                else
                {
                    // Any IOException raised while writing the element is not caught here and
                    // reaches the caller.
                    JSONValue.writeJSONString(obj, _out);
                }
            }
            // Reached only if every element was written, so the closing bracket is missing
            // whenever the loop throws.
            _out.write(']');
        }

        // Follows the same rules as writeJSONString but builds a string, so no IOException is
        // declared.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string toJSONString(java.util.List list)
        {
            // Returns the text "null", not a null reference, so callers can concatenate the result
            // directly.
            if (list == null)
            {
                return "null";
            }
            bool flag = true;
            // A new buffer is created for each call, so separate calls share no buffer.
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer();
            java.util.Iterator iterator = list.iterator();
            stringBuffer.append('[');
            while (iterator.hasNext())
            {
                if (flag)
                {
                    flag = false;
                }
                else
                {
                    stringBuffer.append(',');
                }
                object obj = iterator.next();
                if (obj == null)
                {
                    stringBuffer.append("null");
                }
                else
                {
                    // Uses JSONValue.toJSONString rather than the writer form, so the string and
                    // streaming outputs stay identical only while JSONValue's own two forms agree.
                    stringBuffer.append(JSONValue.toJSONString(obj));
                }
            }
            stringBuffer.append(']');
            // For an empty list the buffer holds only the two brackets, so the result is "[]".
            return stringBuffer.toString();
        }

        [MethodImpl(MethodImplOptions.NoInlining), Throws(new string[] {
            "java.io.IOException"})]
        public virtual void writeJSONString(java.io.Writer w)
        {
            // This is separate from toString: overriding writeJSONString(Writer) does not change
            // toString, and overriding toJSONString() does not change what this writes.
            writeJSONString(this, w);
        }

        // Needed for .NET deserialization of this [Serializable] type.
        [HideFromJava]
        protected JSONArray(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
