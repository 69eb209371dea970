/*
 * Keeps a name-to-value map of strings, dates, integers, decimals, booleans, nested FastText
 * objects and FastTextCollection lists, and converts it to and from a compact length-prefixed
 * text. Set stores values as given, except enums, which are kept as their name string; each typed
 * Get converts on read and returns the caller's default when the name is missing. Serialize writes
 * every non-empty entry as name, '=', text length, a type letter and the text, recursing into
 * nested values; Unserialize clears the map and rebuilds it from such text. FromFile and ToFile
 * add UTF-8 file I/O, and ToHumanReadable prints an indented dump.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;

namespace EvriRio
{
    public class FastText
    {
        Dictionary<string, object> values = new Dictionary<string, object>();

        //-------------------------------------------
        //  Reading
        //-------------------------------------------

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public void Set(string name, string value)
        {
            values[name] = value;
        }

        public void Set(string name, DateTime value)
        {
            values[name] = value;
        }

        public void Set(string name, int value)
        {
            values[name] = value;
        }

        public void Set(string name, decimal value)
        {
            values[name] = value;
        }

        public void Set(string name, bool value)
        {
            values[name] = value;
        }

        /// <summary>
        /// Storing the enum's name lets it survive Serialize as an 'S' entry and be read back with
        /// Get(name, enumType, default); for example, DayOfWeek.Monday is kept as "Monday".
        /// </summary>
        public void Set(string name, Enum enumValue)
        {
            values[name] = enumValue.ToString();
        }

        public void Set(string name, FastText fastText)
        {
            values[name] = fastText;
        }

        public void Set(string name, object value)
        {
            values[name] = value;
        }

        public void Set(string name, FastTextCollection collection)
        {
            values[name] = collection;
        }

        public string Get(string name, string defaultValue)
        {
            if (values.ContainsKey(name))
            {
                return Cv.ToString(values[name]);
            }
            return defaultValue;
        }

        public DateTime Get(string name, DateTime defaultValue)
        {
            if (values.ContainsKey(name))
            {
                return Cv.ToDateTime(values[name]);
            }
            return defaultValue;
        }

        public int Get(string name, int defaultValue)
        {
            if (values.ContainsKey(name))
            {
               return Cv.ToInteger(values[name]);
            }
            return defaultValue;
        }

        public decimal Get(string name, decimal defaultValue)
        {
            if (values.ContainsKey(name))
            {
                return Cv.ToDecimal(values[name]);
            }
            return defaultValue;
        }

        public bool Get(string name, bool defaultValue)
        {
            // Only a stored bool counts; a name holding any other type, such as the string "1",
            // returns the default instead of being converted.
            if (values.ContainsKey(name) && values[name] is bool)
            {
                return Cv.ToBool(values[name]);
            }
            return defaultValue;
        }

        public object Get(string name, Type enumType, object defaultEnumValue)
        {
            // Only a non-empty string is parsed, which matches how Set(Enum) stores values. This
            // Enum.Parse overload is case-sensitive, so "monday" for DayOfWeek fails and the
            // default is returned, as it is for any unknown name.
            if (values.ContainsKey(name) && values[name] is string && ((string)values[name]).Length > 0)
            {
                try
                {
                    return Enum.Parse(enumType, (string)values[name]);
                }
                catch
                {
                    return defaultEnumValue;
                }
            }
            return defaultEnumValue;
        }

        public FastText GetFastText(string name)
        {
            if (values.ContainsKey(name) && values[name] is FastText)
            {
                return (FastText)values[name];
            }
            // The fresh object returned on a miss is not stored, so changes made to it do not
            // reach this object unless it is passed back with Set.
            return new FastText();
        }

        public FastTextCollection GetCollection(string name)
        {
            if (values.ContainsKey(name) && values[name] is FastTextCollection)
            {
                return (FastTextCollection)values[name];
            }
            // Falls back to the all-lower and then the all-upper spelling, so "Items" is tried as
            // "Items", "items", then "ITEMS". Other mixed casings are not found, and the empty
            // collection returned on a miss is not stored.
            name = name.ToLower();
            if (values.ContainsKey(name) && values[name] is FastTextCollection)
            {
                return (FastTextCollection)values[name];
            }
            name = name.ToUpper();
            if (values.ContainsKey(name) && values[name] is FastTextCollection)
            {
                return (FastTextCollection)values[name];
            }
            return new FastTextCollection();
        }

        public object GetRaw(string name)
        {
            if (values.ContainsKey(name))
            {
                return values[name];
            }
            // Unlike the typed getters, this returns null on a miss and also for a name stored
            // with a null value; ContainsKey tells the two apart.
            return null;
        }


        //-------------------------------------------
        //  Serializations
        //-------------------------------------------

        public string[] GetNames()
        {
            string[] names = new string[values.Count];
            int i = 0;
            foreach (string name in values.Keys)
            {
                names[i++] = name;
            }
            return names;
        }

        /// <summary>
        /// Each entry becomes name, '=', length, type letter and text, with no separator between
        /// entries because the length marks where the text ends. For example, int 42 under "age"
        /// gives "age=2I42", and a nested object holding only that entry under "p" gives
        /// "p=8Fage=2I42".
        /// </summary>
        public string Serialize()
        {
            StringBuilder sb = new StringBuilder();

            foreach (string name in values.Keys)
            {
                object value = values[name];

                string str;
                string type;

                if (value == null)
				{
					str = string.Empty;
					type = "x";
				}
				else if (value is string)
				{
			    	str = (string)value;
					type = "S";
				}
				else if (value is DateTime)
				{
				    if ((DateTime)value == DateTime.MinValue)
				    {
				        str = string.Empty;
				        type = "T";
				    }
				    else
				    {
					    str = ((DateTime)value).ToString("dd-MM-yyyy HH:mm:ss");
					    type = "T";
				    }
				}
				else if (value is decimal)
				{
					str = ((decimal)value).ToString();
					type = "D";
				}
				else if (value is double)
				{
					// A double is converted to decimal first, so it reads back as a decimal, not a
					// double. The cast throws OverflowException for NaN, infinities or values
					// outside the decimal range.
					str = ((decimal)(double)value).ToString();
					type = "D";
				}
				else if (value is int)
				{
					str = ((int)value).ToString();
					type = "I";
				}
				else if (value is bool)
				{
					str = (bool)value ? "1" : "0";
					type = "B";
				}
				else if (value is FastText)
				{
					str = ((FastText)value).Serialize();
					type = "F";
				}
				else if (value is FastTextCollection)
				{
				    str = ((FastTextCollection)value).Serialize();
				    type = "C";
				}
				else
				{
					throw new Exception("Unsupported FastText type: " + value.GetType().ToString());
				}

                // Entries with empty text are skipped: this covers null, empty strings,
                // DateTime.MinValue and empty nested objects or collections. After a round trip
                // those names are absent, and the typed getters return their defaults.
                if (str.Length > 0)
                {
                    // Unserialize takes everything up to the first '=' as the name, so an '='
                    // inside a name would split the entry in the wrong place; the check runs only
                    // for entries that are actually written.
                    if (name.IndexOf("=") != -1)
                    {
                        throw new Exception("Names cannot contain the equal sign");
                    }
                    
                    sb.Append(name);
                    sb.Append('=');
                    sb.Append(str.Length.ToString());
                    sb.Append(type);
                    sb.Append(str);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// The loop walks the text entry by entry and uses each declared length to jump over the
        /// value. Because of this, values may contain '=' or digits freely; only names are scanned
        /// for '='.
        /// </summary>
        public void Unserialize(string text)
        {
            int i = 0;
            values.Clear();

            while (i < text.Length)
            {
                int start = i,
                    end = text.IndexOf('=', i);

                if (end == -1)
                {
                    throw new Exception("FastText length separator not found");
                }

                string name = text.Substring(start, end - start);
                start = end + 1;

                i = end + 1;

                // The run of digits right after '=' is the value length. If there are none,
                // int.Parse receives an empty string and throws FormatException.
                while (Char.IsDigit(text, i))
                {
                    i++;
                }

                int length = int.Parse(text.Substring(start, i - start));
                char type = text[i];

                i++;
                string str = text.Substring(i, length);
                i += length;

				if (type == 'x')
				{
			    	values[name] = null;
				}
				else if (type == 'S')
				{
				    values[name] = str;
				}
				else if (type == 'T')
				{
					// Splitting "05-03-2024 14:30:00" on ':', ' ' and '-' gives day 5, month 3,
					// year 2024, hour 14, minute 30 and second 0.
					string[] parsedDateTime = str.Split(new char[] { ':', ' ', '-' });
					int	day = int.Parse(parsedDateTime[0]),
						month = int.Parse(parsedDateTime[1]),
						year = int.Parse(parsedDateTime[2]),
						hour = int.Parse(parsedDateTime[3]),
						minute = int.Parse(parsedDateTime[4]),
						second = int.Parse(parsedDateTime[5]);

				    // A year below 2000, such as a two-digit 24, becomes 2024; four-digit years
				    // written by Serialize pass through unchanged.
				    if (year < 2000)
				        year += 2000;
				        
				    values[name] = new DateTime(year, month, day, hour, minute, second);
				}
				else if (type == 'D')
				{
					values[name] = Cv.ToDecimal(str);
				}
				else if (type == 'I')
				{
					values[name] = int.Parse(str);
				}
				else if (type == 'B')
				{
					values[name] = str == "1" ? true : false;
				}
				else if (type == 'F')
				{
					// Nested objects and collections are parsed recursively from their own slice
					// of the text, so their inner '=' and ':' characters never reach this loop.
					FastText fastText = new FastText();
					fastText.Unserialize(str);
					values[name] = fastText;
				}
				else if (type == 'C')
				{
					FastTextCollection collection = new FastTextCollection();
					collection.Unserialize(str);
					values[name] = collection;
				}
				else
				{
					throw new Exception("Unsupported FastText type: " + type);
				}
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

        public string ToHumanReadable()
        {
            StringBuilder text = new StringBuilder();
            humanize(this, text, string.Empty);
            return text.ToString();
        }

        /// <summary>
        /// Writes one line per entry, with names padded to the longest name at this level so the
        /// '=' signs line up. Nested objects and each collection item are printed recursively one
        /// tab deeper.
        /// </summary>
        protected void humanize(FastText ft, StringBuilder sb, string indentation)
        {
            string [] names = ft.GetNames();
            int longestName = 0;

            foreach (string name in names)
            {
                longestName = Math.Max(longestName, name.Length);
            }

            foreach (string name in names)
            {
                object value = ft.GetRaw(name);
                string prefix = indentation + name.PadRight(longestName) + " = ";

                if (value is FastText)
                {
                    sb.Append(prefix + "Nested object:\r\n");
                    humanize((FastText)value, sb, indentation + "\t");
                }
                else if (value is FastTextCollection)
                {
                    FastTextCollection collection = (FastTextCollection)value;
                    sb.Append(prefix + "Collection of " + collection.Count + " object:\r\n");

                    for (int i = 0; i < collection.Count; i++)
                    {
                        sb.Append(indentation + i.ToString() + ":\r\n");
                        humanize(collection[i], sb, indentation + "\t");
                    }
                }
                else
                {
                    string type = string.Empty;
                    if (value is string)
                    {
                        type = "str";
                    }
                    else if (value is int)
                    {
                        type = "int";
                    }
                    else if (value is decimal)
                    {
                        type = "dec";
                    }
                    else if (value is bool)
                    {
                        type = "bool";
                    }
                    else if (value is DateTime)
                    {
                        type = "date";
                    }
                    else
                    {
                        // Other types show their full type name; for example, a double shows
                        // "System.Double", which is trimmed below to "Double".
                        type = value == null ? "null" : value.GetType().ToString();
                    }

	                if (type.StartsWith("System."))
	                {
	                    type = type.Substring(7);
	                }

                    sb.Append(prefix + "[" + type.PadRight(4) + "] " + Cv.ToString(value) + "\r\n");
                }
            }
        }
    }
}
