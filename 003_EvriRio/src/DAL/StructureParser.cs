using System;
using System.IO;
using System.Text;

namespace EvriRio.DAL
{
    /// <summary>
    /// Parses text streams which define database structures.
    /// </summary>
    class StructureParser
    {
        /// <summary>
        /// The reader comes from the caller, and this class never closes it.
        /// </summary>
        private System.IO.StreamReader reader;

        /// <summary>
        /// Constructor from an open reader
        /// </summary>
        public StructureParser(System.IO.StreamReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// Returns true if the next char is a whitespace.
        /// Note that this function is sensitive to end of streams and might throw an exception.
        /// </summary>
        public bool PendingWhitespace()
        {
            // Check for end of stream
            if(reader.EndOfStream)
                throw new Exception("Premature end of stream encountered");

            // Check for whitespace
            return char.IsWhiteSpace((char)reader.Peek());
        }

        /// <summary>
        /// Returns true if the next byte is a number (0-9)
        /// Note that this function is sensitive to end of streams and might throw an exception.
        /// </summary>
        public bool PendingNumber()
        {
            // Check for end of stream
            if(reader.EndOfStream)
                throw new Exception("Premature end of stream encountered");

            char c = (char)reader.Peek();
            return (c >= '0' && c <= '9');
        }

        /// <summary>
        /// Returns true if the next byte is a keyword char (A-Z, a-z, 0-9)
        /// Note that this function is sensitive to end of streams and might throw an exception.
        /// </summary>
        public bool PendingKeyword()
        {
            // Check for end of stream
            if(reader.EndOfStream)
                throw new Exception("Premature end of stream encountered");

            char c = (char)reader.Peek();
            return IsKeyword(c);
        }

        /// <summary>
        /// Returns true if the specified char might be part of a keyword
        /// </summary>
        public bool IsKeyword(char c)
        {
            // Accepts only ASCII letters, digits and underscore, so accented or Greek letters end
            // a keyword.
            if(c >= 'a' && c <= 'z')
                return true;
            if(c >= 'A' && c <= 'Z')
                return true;
            if(c >= '0' && c <= '9')
                return true;
            if(c == '_')
                return true;
            return false;
        }

        /// <summary>
        /// Returns true if the char might be part of a number token (A-Z, a-z, 0-9, _)
        /// </summary>
        public bool IsNumber(char c)
        {
            // Accepts the same set as IsKeyword, unlike PendingNumber. ReadInteger therefore reads
            // through letters and underscores; for example, "12ab" is taken whole.
            if(c >= 'a' && c <= 'z')
                return true;
            if(c >= 'A' && c <= 'Z')
                return true;
            if(c >= '0' && c <= '9')
                return true;
            if(c == '_')
                return true;
            return false;
        }

        /// <summary>
        /// Returns true if the char is whitespace
        /// </summary>
        public bool IsWhitespace(char c)
        {
            return char.IsWhiteSpace(c);
        }

        /// <summary>
        /// Reads characters uptill the specified end of token, without inluding it.
        /// Fires exception if reaches end of stream
        /// </summary>
        public string ReadUpTo(char endOfToken)
        {
            // Create string builder to receive text
            StringBuilder builder = new StringBuilder();

            // Read the chars
            while (true)
            {
                // Check for end of stream
                if (reader.EndOfStream)
                    throw new Exception("Premature end of stream encountered");

                // Check for end of text
                char c = (char)reader.Peek();
                // The terminator is peeked, not consumed. For "abc;", ReadUpTo(';') returns "abc"
                // and leaves ';' pending for Read(char). Reaching the end before the terminator
                // throws.
                if (c == endOfToken)
                    break;

                // Add the char to the builder
                c = (char)reader.Read();
                builder.Append(c);
            }

            // We're finished
            return builder.ToString();
        }

        /// <summary>
        /// Reads keyword chars from the stream and returns as a token. The first char in the stream must be a keyword.
        /// Note that this function is sensitive to end of streams and might throw an exception.
        /// </summary>
        public string ReadKeyword()
        {
            // Create string builder to receive text
            StringBuilder builder = new StringBuilder();

            // Read the chars
            while (true)
            {
                // Check for end of stream
                if (reader.EndOfStream)
                    throw new Exception("Premature end of stream encountered");

                // Check for end of text
                char c = (char)reader.Peek();
                // Stops at the first non-keyword char without consuming it. If that char comes
                // first, the result is an empty string rather than an error. A keyword that runs
                // to the very end of the stream throws instead of being returned.
                if (IsKeyword(c) == false)
                    break;

                // Add the char to the builder
                c = (char)reader.Read();
                builder.Append(c);
            }

            // We're finished
            return builder.ToString();
        }

        /// <summary>
        /// Reads number chars from the stream and returns as an integer.
        /// Note that this function is sensitive to end of streams and might throw an exception.
        /// </summary>
        public int ReadInteger()
        {
            // Create string builder to receive text
            StringBuilder builder = new StringBuilder();

            // Read the chars
            while (true)
            {
                // Check for end of stream
                if (reader.EndOfStream)
                    throw new Exception("Premature end of stream encountered");

                // Check for end of text
                char c = (char)reader.Peek();
                // As with ReadKeyword, digits that run to the end of the stream throw rather than
                // being parsed.
                if (IsNumber(c) == false)
                    break;

                // Add the char to the builder
                c = (char)reader.Read();
                builder.Append(c);
            }

            // Get as integer
            return Cv.ToInteger(builder.ToString());
        }

        /// <summary>
        /// Skips whitespace. Might fire exception on end of stream.
        /// </summary>
        public void SkipWhitespace(ref int lineNo)
        {
            // Read the chars
            while (true)
            {
                // Check for end of stream
                if (reader.EndOfStream)
                    throw new Exception("Premature end of stream encountered");

                // Check for whitespace
                if (char.IsWhiteSpace((char)reader.Peek()))
                {
                    // Lines are counted on '\n' only, so "\r\n" counts once and a lone '\r' not at
                    // all. The count is passed back through lineNo.
                    if ((char)reader.Read() == '\n')
                        lineNo++;
                }
                else
                    break;
            }
        }

        /// <summary>
        /// Reads a character from the stream
        /// </summary>
        public char Read()
        {
            return (char)reader.Read();
        }

        /// <summary>
        /// Peeks a char from the stream
        /// </summary>
        public char Peek()
        {
            return (char)reader.Peek();
        }

        /// <summary>
        /// Reads the expected char and fires exception if not there
        /// </summary>
        public void Read(char expectedChar)
        {
            // The char is consumed even when it does not match.
            if (Read() != expectedChar)
                throw new Exception("Was expecting a '" + expectedChar + "' character");
        }
    }
}
