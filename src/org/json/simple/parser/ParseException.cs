using System;

namespace org.json.simple.parser
{
    /// <summary>
    /// Thrown by JSONParser for malformed text. The position is the 0-based index of the
    /// character where the problem was found, or the text length when the text ended too soon.
    /// </summary>
    public class ParseException : java.lang.Exception
    {
        private readonly int position;

        private readonly string description;

        public ParseException(int position, string description) : base(text(position, description))
        {
            this.position = position;
            this.description = description;
        }

        public virtual int getPosition()
        {
            return this.position;
        }

        // For example "Caractere inesperado 'x' na posicao 5.".
        public override string getMessage()
        {
            return text(this.position, this.description);
        }

        private static string text(int position, string description)
        {
            return description + " na posicao " + position + ".";
        }
    }
}
