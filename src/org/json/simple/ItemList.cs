/*
 * Keeps an ordered list of trimmed strings, built by splitting text and joined back with a
 * separator. The stored separator sp defaults to ",". It is used for splitting by the one-text
 * constructor and addAll(string), and for joining by toString(). Only the two-string constructor
 * and setSP change sp; the delimiter overloads of addAll and the tokenize constructor leave it
 * alone. Single adds trim and ignore null, while addAll(ItemList) copies entries as they are.
 */
using System;
using System.Runtime.CompilerServices;
using org.json.simple;

namespace org.json.simple
{
    public class ItemList : java.lang.Object
    {
        private string sp = ",";

        /// <summary>
        /// Internal so addAll(ItemList) can read another list's entries directly; get casts each
        /// entry to string.
        /// </summary>
        internal java.util.List items;

        /// <summary>
        /// Splits on the whole delimiter with an ordinal match and keeps empty fields. For example,
        /// "a, ,b," with "," gives "a", "", "b", "". An empty input gives one empty item, an empty
        /// delimiter gives the whole input as one item, and a null input or delimiter adds nothing.
        /// </summary>
        public virtual void split(string text, string delimiter, java.util.List list)
        {
            if (text == null || delimiter == null)
            {
                return;
            }
            // Trace for "a,b" with ",": IndexOf finds 1, "a" is added and end becomes 2; the next
            // IndexOf returns -1, the loop breaks with start 2, and the tail add below gives "b".
            int end = 0;
            int start;
            do
            {
                start = end;
                end = text.IndexOf(delimiter, end, StringComparison.Ordinal);
                // IndexOf of an empty delimiter returns end itself, so without the length check
                // the loop would never advance.
                if (end == -1 || delimiter.Length == 0)
                {
                    break;
                }
                list.add(java.lang.String.instancehelper_trim(text.Substring(start, end - start)));
                end += delimiter.Length;
            }
            while (end != -1);
            // The text after the last delimiter is always added, which is why a trailing delimiter
            // yields a final "".
            list.add(java.lang.String.instancehelper_trim(text.Substring(start)));
        }

        /// <summary>
        /// When tokenize is true, each character of delimiter is a delimiter and empty tokens are
        /// skipped, so "a;;b" with ";" gives "a", "b". Whitespace-only tokens still become ""
        /// after trimming.
        /// </summary>
        public virtual void split(string text, string delimiter, java.util.List list, bool tokenize)
        {
            if (text == null || delimiter == null)
            {
                return;
            }
            if (tokenize)
            {
                // StringTokenizer treats each character of delimiter as a separate delimiter and
                // never returns empty tokens.
                java.util.StringTokenizer stringTokenizer = new java.util.StringTokenizer(text, delimiter);
                while (stringTokenizer.hasMoreTokens())
                {
                    list.add(java.lang.String.instancehelper_trim(stringTokenizer.nextToken()));
                }
            }
            else
            {
                split(text, delimiter, list);
            }
        }

        /// <summary>
        /// Puts separator before every item but the first, so an empty list gives "" and one item
        /// gives that item alone.
        /// </summary>
        public virtual string toString(string separator)
        {
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer();
            for (int i = 0; i < items.size(); i++)
            {
                if (i == 0)
                {
                    stringBuffer.append(items.get(i));
                    continue;
                }
                stringBuffer.append(separator);
                stringBuffer.append(items.get(i));
            }
            return stringBuffer.toString();
        }

        public ItemList()
        {
            this.items = new java.util.ArrayList();
        }

        public ItemList(string text) : this()
        {
            this.split(text, this.sp, this.items);
        }

        /// <summary>
        /// Stores separator before splitting, so later toString and addAll(string) calls use it
        /// too.
        /// </summary>
        public ItemList(string text, string separator) : this()
        {
            this.sp = separator;
            this.split(text, separator, this.items);
        }

        public ItemList(string text, string delimiter, bool tokenize) : this()
        {
            this.split(text, delimiter, this.items, tokenize);
        }

        public virtual java.util.List getItems()
        {
            return this.items;
        }

        public virtual string[] getArray()
        {
            // Passing a zero-length array lets toArray allocate one of the right size; an empty
            // list gives an empty array.
            return (string[])this.items.toArray(new string[0]);
        }

        public virtual void setSP(string separator)
        {
            this.sp = separator;
        }

        /// <summary>
        /// Index bounds follow java.util.List.add: 0 through size, otherwise
        /// IndexOutOfBoundsException.
        /// </summary>
        public virtual void add(int index, string item)
        {
            if (item == null)
            {
                return;
            }
            this.items.add(index, java.lang.String.instancehelper_trim(item));
        }

        public virtual void add(string item)
        {
            if (item == null)
            {
                return;
            }
            this.items.add(java.lang.String.instancehelper_trim(item));
        }

        public virtual void addAll(ItemList il)
        {
            this.items.addAll(il.items);
        }

        public virtual void addAll(string text)
        {
            this.split(text, this.sp, this.items);
        }

        public virtual void addAll(string text, string delimiter)
        {
            this.split(text, delimiter, this.items);
        }

        public virtual void addAll(string text, string delimiter, bool tokenize)
        {
            this.split(text, delimiter, this.items, tokenize);
        }

        public virtual string get(int index)
        {
            return (string)this.items.get(index);
        }

        public virtual int size()
        {
            return this.items.size();
        }

        public override string toString()
        {
            return this.toString(this.sp);
        }

        public virtual void clear()
        {
            this.items.clear();
        }

        /// <summary>
        /// Unlike clear, also restores the separator to ",".
        /// </summary>
        public virtual void reset()
        {
            this.sp = ",";
            this.items.clear();
        }
    }
}
