/*
 * Parses JSON text by recursive descent over the string held in text, with pos as the shared
 * cursor. parse stores the input and resets the cursor. readValue looks at one character and hands
 * off to the reader for that kind of value. Each reader starts on its value's first character and
 * leaves pos just after it, so callers only skip white space and check separators. Errors are
 * built by unexpected from a position, and because the cursor is instance state, one instance can
 * run only one parse at a time.
 */
using System;
using System.Globalization;

namespace org.json.simple.parser
{
    /// <summary>
    /// Reads one JSON value, with optional white space around it. Objects become JSONObject,
    /// arrays JSONArray, strings System.String, whole numbers java.lang.Long, other numbers
    /// java.lang.Double, true/false java.lang.Boolean and null null. Anything else throws
    /// ParseException with the position of the problem.
    /// </summary>
    public class JSONParser : java.lang.Object
    {
        /// <summary>
        /// Input of the current parse; every call to parse replaces it.
        /// </summary>
        private string text;

        /// <summary>
        /// Index of the next unread character; every reader advances it.
        /// </summary>
        private int pos;

        public JSONParser()
        {
        }

        /// <summary>
        /// Empty or all-space input fails with the end-of-text message at its length, e.g. at 3 for
        /// three spaces. A null string makes skipSpace read the Length of null, which throws
        /// NullReferenceException rather than ParseException.
        /// </summary>
        public virtual object parse(string s)
        {
            this.text = s;
            this.pos = 0;
            this.skipSpace();
            object result = this.readValue();
            this.skipSpace();
            // Anything after the value is rejected: [1] x fails at position 4 on 'x'.
            if (this.pos < this.text.Length)
            {
                throw this.unexpected(this.pos);
            }
            return result;
        }

        // Reads the whole reader before parsing, so positions count from its first character.
        public virtual object parse(java.io.Reader r)
        {
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer();
            int c;
            while ((c = r.read()) != -1)
            {
                // read returns an int and -1 at the end, so each character is cast back from the
                // int.
                stringBuffer.append((char)c);
            }
            return this.parse(stringBuffer.toString());
        }

        /// <summary>
        /// The letters t, f and n commit to true, false and null: nul fails at position 3 with the
        /// end-of-text message, and trux fails at 3 on 'x'.
        /// </summary>
        private object readValue()
        {
            if (this.pos >= this.text.Length)
            {
                throw this.unexpected(this.pos);
            }
            char c = this.text[this.pos];
            switch (c)
            {
                case '{':
                    return this.readObject();
                case '[':
                    return this.readArray();
                case '"':
                    return this.readString();
                case 't':
                    this.readWord("true");
                    return java.lang.Boolean.valueOf(true);
                case 'f':
                    this.readWord("false");
                    return java.lang.Boolean.valueOf(false);
                case 'n':
                    this.readWord("null");
                    return null;
                default:
                    if (c == '-' || (c >= '0' && c <= '9'))
                    {
                        return this.readNumber();
                    }
                    throw this.unexpected(this.pos);
            }
        }

        private JSONObject readObject()
        {
            JSONObject obj = new JSONObject();
            this.pos++;
            this.skipSpace();
            // Checked before the loop so that {} is allowed but a trailing comma is not: in
            // {"a":1,} the loop finds '}' where a key's opening quote must be.
            if (this.peek() == '}')
            {
                this.pos++;
                return obj;
            }
            while (true)
            {
                this.skipSpace();
                if (this.peek() != '"')
                {
                    throw this.unexpected(this.pos);
                }
                string key = this.readString();
                this.skipSpace();
                this.expect(':');
                this.skipSpace();
                obj.put(key, this.readValue());
                this.skipSpace();
                if (this.peek() == '}')
                {
                    this.pos++;
                    return obj;
                }
                this.expect(',');
            }
        }

        private JSONArray readArray()
        {
            JSONArray array = new JSONArray();
            this.pos++;
            this.skipSpace();
            // Same shape as readObject: [] is allowed, while in [1,] readValue meets ']' and
            // fails.
            if (this.peek() == ']')
            {
                this.pos++;
                return array;
            }
            while (true)
            {
                this.skipSpace();
                array.add(this.readValue());
                this.skipSpace();
                if (this.peek() == ']')
                {
                    this.pos++;
                    return array;
                }
                this.expect(',');
            }
        }

        // Starts on the opening quote and ends after the closing one.
        private string readString()
        {
            java.lang.StringBuffer stringBuffer = new java.lang.StringBuffer();
            this.pos++;
            while (true)
            {
                if (this.pos >= this.text.Length)
                {
                    throw this.unexpected(this.pos);
                }
                char c = this.text[this.pos];
                if (c == '"')
                {
                    this.pos++;
                    return stringBuffer.toString();
                }
                this.pos++;
                // Characters other than the quote and the backslash are copied as they are,
                // control characters included.
                if (c != '\\')
                {
                    stringBuffer.append(c);
                    continue;
                }
                if (this.pos >= this.text.Length)
                {
                    throw this.unexpected(this.pos);
                }
                char e = this.text[this.pos];
                switch (e)
                {
                    case '"': stringBuffer.append('"'); break;
                    case '\\': stringBuffer.append('\\'); break;
                    case '/': stringBuffer.append('/'); break;
                    case 'b': stringBuffer.append('\b'); break;
                    case 'f': stringBuffer.append('\f'); break;
                    case 'n': stringBuffer.append('\n'); break;
                    case 'r': stringBuffer.append('\r'); break;
                    case 't': stringBuffer.append('\t'); break;
                    case 'u':
                        int code = 0;
                        for (int i = 1; i <= 4; i++)
                        {
                            int digit = (this.pos + i < this.text.Length) ? hexValue(this.text[this.pos + i]) : -1;
                            if (digit < 0)
                            {
                                throw this.unexpected(this.pos + i);
                            }
                            code = code * 16 + digit;
                        }
                        stringBuffer.append((char)code);
                        // Moves onto the last hex digit; the pos++ after the switch then steps
                        // past it.
                        this.pos += 4;
                        break;
                    default:
                        // Any other escaped character, such as \x, fails at that character.
                        throw this.unexpected(this.pos);
                }
                this.pos++;
            }
        }

        // JSON number grammar: -?(0|[1-9][0-9]*)(.[0-9]+)?([eE][+-]?[0-9]+)?
        private object readNumber()
        {
            int start = this.pos;
            bool whole = true;
            if (this.peek() == '-')
            {
                this.pos++;
            }
            // A leading 0 ends the integer part, so in 01 only 0 is read and the '1' is left to
            // the caller, which rejects it.
            if (this.peek() == '0')
            {
                this.pos++;
            }
            else
            {
                this.readDigits();
            }
            if (this.peek() == '.')
            {
                whole = false;
                this.pos++;
                this.readDigits();
            }
            if (this.peek() == 'e' || this.peek() == 'E')
            {
                whole = false;
                this.pos++;
                if (this.peek() == '+' || this.peek() == '-')
                {
                    this.pos++;
                }
                this.readDigits();
            }
            string number = this.text.Substring(start, this.pos - start);
            // No fraction and no exponent means java.lang.Long, and -0 gives 0. A whole number
            // outside the long range, such as 9223372036854775808, throws ParseException at the
            // number's start.
            if (whole)
            {
                long l;
                if (!long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
                {
                    throw new ParseException(start, "Numero fora do intervalo '" + number + "'");
                }
                return java.lang.Long.valueOf(l);
            }
            // 1e2 becomes Double 100.0 and 1.0 becomes Double 1.0.
            return java.lang.Double.valueOf(double.Parse(number, NumberStyles.Float, CultureInfo.InvariantCulture));
        }

        // Needs at least one digit.
        private void readDigits()
        {
            // A lone - or 1. fails here, at the position where the digit is missing.
            if (this.peek() < '0' || this.peek() > '9')
            {
                throw this.unexpected(this.pos);
            }
            while (this.peek() >= '0' && this.peek() <= '9')
            {
                this.pos++;
            }
        }

        private void readWord(string word)
        {
            for (int i = 0; i < word.Length; i++)
            {
                // Fails at the first character that differs, leaving pos there.
                if (this.peek() != word[i])
                {
                    throw this.unexpected(this.pos);
                }
                this.pos++;
            }
        }

        private void expect(char c)
        {
            if (this.peek() != c)
            {
                throw this.unexpected(this.pos);
            }
            this.pos++;
        }

        // The current character, or '\0' at the end.
        private char peek()
        {
            return (this.pos < this.text.Length) ? this.text[this.pos] : '\0';
        }

        /// <summary>
        /// Only space, tab, line feed and carriage return count as white space.
        /// </summary>
        private void skipSpace()
        {
            while (this.pos < this.text.Length)
            {
                char c = this.text[this.pos];
                if (c != ' ' && c != '\t' && c != '\n' && c != '\r')
                {
                    break;
                }
                this.pos++;
            }
        }

        private ParseException unexpected(int at)
        {
            if (at >= this.text.Length)
            {
                return new ParseException(at, "Fim inesperado do texto");
            }
            char c = this.text[at];
            string shown = (c < ' ') ? "\\u" + ((int)c).ToString("X4") : c.ToString();
            return new ParseException(at, "Caractere inesperado '" + shown + "'");
        }

        private static int hexValue(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }
            if (c >= 'a' && c <= 'f')
            {
                return c - 'a' + 10;
            }
            if (c >= 'A' && c <= 'F')
            {
                return c - 'A' + 10;
            }
            // -1 marks a non-hex character; the caller turns it into a ParseException.
            return -1;
        }
    }
}
