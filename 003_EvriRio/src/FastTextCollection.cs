/*
 * Holds an ordered list of FastText objects and stores each item as its serialized length, a ':'
 * and the item's own FastText text; for example, one item "age=2I42" becomes "8:age=2I42".
 * Unserialize clears the list and reads items back in the same order, and FromFile and ToFile wrap
 * the pair in UTF-8 file I/O.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;

namespace EvriRio
{
    public class FastTextCollection : CollectionBase
    {
        public void Add(FastText item)
        {
            List.Add(item);
        }

        public FastText this[int index]
        {
            get { return (FastText)List[index]; }
        }

        public string Serialize()
        {
            StringBuilder sb = new StringBuilder();

            foreach (object value in List)
            {
                string serializedItem = ((FastText)value).Serialize();
                sb.Append(serializedItem.Length.ToString());
                sb.Append(':');
                sb.Append(serializedItem);
            }

            return sb.ToString();
        }

        public void Unserialize(string text)
        {
            int i = 0;
            // As in FastText, the digits before ':' give the length, and that many characters are
            // parsed recursively as one item; an empty item written as "0:" becomes an empty
            // FastText.
            List.Clear();

            while (i < text.Length)
            {
                int start = i,
                    end = text.IndexOf(':', i);
                
                if (end == -1)
                {
                    throw new Exception("FastTextCollection length separator not found");
                }

                int length = int.Parse(text.Substring(start, end - start));
                start = end + 1;

                i = end + 1;
                string str = text.Substring(i, length);
                i += length;

                FastText fastText = new FastText();
                fastText.Unserialize(str);
                Add(fastText);
            }
        }

        public void FromFile(string filename)
        {
            StreamReader reader = new StreamReader(filename, Encoding.UTF8);
            string text = reader.ReadToEnd();
            reader.Close();

            Unserialize(text);
        }

        public void ToFile(string filename)
        {
            string text = Serialize();
			
            StreamWriter writer = new StreamWriter(filename, false, Encoding.UTF8);
            writer.Write(text);
            writer.Close();
        }
    }
}
