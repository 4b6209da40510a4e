using System;
using System.Runtime.CompilerServices;
using org.json.simple;

namespace org.json.simple
{
    /// <summary>
    /// Holds a list of trimmed text items. sp is the separator used by the one-argument parse,
    /// addAll(string) and toString.
    /// </summary>
    public class ItemList : java.lang.Object
    {
        private string sp = ",";

        internal java.util.List items;

        /// <summary>
        /// Splits on the whole delimiter with an ordinal match and keeps empty fields. For example,
        /// "a, ,b," with "," gives "a", "", "b", "". An empty input gives one empty item, an empty
        /// delimiter gives the whole input as one item, and a null input or delimiter adds nothing.
        /// </summary>
        public virtual void split(string str1, string str2, java.util.List l)
        {
            if (str1 == null || str2 == null)
            {
                return;
            }
            int num = 0;
            int num2;
            do
            {
                num2 = num;
                num = str1.IndexOf(str2, num, StringComparison.Ordinal);
                if (num == -1 || str2.Length == 0)
                {
                    break;
                }
                l.add(java.lang.String.instancehelper_trim(str1.Substring(num2, num - num2)));
                num += str2.Length;
            }
            while (num != -1);
            l.add(java.lang.String.instancehelper_trim(str1.Substring(num2)));
        }

        /// <summary>
        /// When b is true, each character of str2 is a delimiter and empty tokens are skipped, so
        /// "a;;b" with ";" gives "a", "b". Whitespace-only tokens still become "" after trimming.
        /// </summary>
        public virtual void split(string str1, string str2, java.util.List l, bool b)
        {
            if (str1 == null || str2 == null)
            {
                return;
            }
            if (b)
            {
                java.util.StringTokenizer stringTokenizer = new java.util.StringTokenizer(str1, str2);
                while (stringTokenizer.hasMoreTokens())
                {
                    l.add(java.lang.String.instancehelper_trim(stringTokenizer.nextToken()));
                }
            }
            else
            {
                split(str1, str2, l);
            }
        }

        /// <summary>
        /// Joins with str and does no escaping. An empty list gives "".
        /// </summary>
        public virtual string toString(string str)
        {
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer();
            for (int num = 0; num < items.size(); num++)
            {
                if (num == 0)
                {
                    stringBuffer.append(items.get(num));
                    continue;
                }
                stringBuffer.append(str);
                stringBuffer.append(items.get(num));
            }
            return stringBuffer.toString();
        }

        public ItemList()
        {
            this.items = new java.util.ArrayList();
        }

        public ItemList(string str) : this()
        {
            this.split(str, this.sp, this.items);
        }

        public ItemList(string str1, string str2) : this()
        {
            this.sp = str2;
            this.split(str1, str2, this.items);
        }

        /// <summary>
        /// Unlike the two-string constructor, this leaves sp at ",", so toString still joins with
        /// commas.
        /// </summary>
        public ItemList(string str1, string str2, bool b) : this()
        {
            this.split(str1, str2, this.items, b);
        }

        /// <summary>
        /// Returns the live list, so changes made through it show in this object.
        /// </summary>
        public virtual java.util.List getItems()
        {
            return this.items;
        }

        public virtual string[] getArray()
        {
            return (string[])this.items.toArray(new string[0]);
        }

        public virtual void setSP(string str)
        {
            this.sp = str;
        }

        public virtual void add(int i, string str)
        {
            if (str == null)
            {
                return;
            }
            this.items.add(i, java.lang.String.instancehelper_trim(str));
        }

        public virtual void add(string str)
        {
            if (str == null)
            {
                return;
            }
            this.items.add(java.lang.String.instancehelper_trim(str));
        }

        public virtual void addAll(ItemList il)
        {
            this.items.addAll(il.items);
        }

        public virtual void addAll(string str)
        {
            this.split(str, this.sp, this.items);
        }

        public virtual void addAll(string str1, string str2)
        {
            this.split(str1, str2, this.items);
        }

        public virtual void addAll(string str1, string str2, bool b)
        {
            this.split(str1, str2, this.items, b);
        }

        public virtual string get(int i)
        {
            return (string)this.items.get(i);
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
        /// Unlike clear, this also restores the "," separator.
        /// </summary>
        public virtual void reset()
        {
            this.sp = ",";
            this.items.clear();
        }
    }
}
