using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace DBU
{
	/// <summary>
	/// Semicolon-separated values with a header row; the same instance keeps the header state, so
	/// use a fresh one per file.
	/// </summary>
	public class ImportExportCsv : ImportExportBase
	{
		private string fields_separated_by = ";";
		private string fields_enclosed_by = "\"";

		private List<string> fieldsNames = null;
		private bool parsedFieldsNames = false;

		public List<string> FieldsNames
		{
			get
			{
				return fieldsNames;
			}
		}

		// Read one line and separate into key/values pairs in a dictionary
		protected override Dictionary<string, string> onRead()
		{
			string line = readRecord();
			if (line == null) // eof
			{
				return null;
			}

			// first line must contain fields names
			if (!parsedFieldsNames)
			{
				// The header row is consumed here, so the first call returns the first data row,
				// or null if only a header exists.
				readFieldsNames(line);

				parsedFieldsNames = true;
				line = readRecord();
				if (line == null)
				{
					return null; // eof
				}
			}

			Dictionary < string , string > values = new Dictionary<string,string>();

			int fieldNo = 0;
			int position = 0;
			string value = string.Empty;
			while (parseNextCsvValue(line, ref position, ref value))
			{
				string fieldName = getFieldName(fieldNo);
				// Quoted values keep doubled quotes from parsing; collapse them back to one, e.g.
				// a""b becomes a"b.
				value = value.Replace(fields_enclosed_by + fields_enclosed_by, fields_enclosed_by);

				// A duplicate header name makes Add throw on that row.
				values.Add(fieldName, value);

				fieldNo++;
			}

			return values;
		}

		// Read one record; a line break inside an enclosed value continues it on the next line
		private string readRecord()
		{
			string record = reader.ReadLine();
			while (record != null)
			{
				int count = 0;
				for (int i = record.IndexOf(fields_enclosed_by); i != -1; i = record.IndexOf(fields_enclosed_by, i + fields_enclosed_by.Length))
				{
					count++;
				}
				if (count % 2 == 0)
				{
					break;
				}
				string next = reader.ReadLine();
				if (next == null)
				{
					break;
				}
				record += "\r\n" + next;
			}
			return record;
		}

		private string getFieldName(int fieldNo)
		{
			string fieldName = string.Empty;
			if (fieldNo < fieldsNames.Count)
			{
				fieldName = fieldsNames[fieldNo];
			}

			// notice an anonymous field
			if (fieldName.Length == 0)
			{
				// Unnamed or extra columns get their 1-based position as name, e.g. the third
				// value of a row with two header names is keyed "3".
				fieldName = (fieldNo + 1).ToString();
			}

			return fieldName;
		}

		private void readFieldsNames(string line)
		{
			fieldsNames = new List<string>();
			int position = 0;
			string value = string.Empty;
			while (parseNextCsvValue(line, ref position, ref value))
			{
				fieldsNames.Add(value);
			}
		}

		// position behind next value or no value if eoln
		// return false if eof
		private bool parseNextCsvValue(string line, ref int start, ref string value)
		{
			// An empty line yields no values, so the record comes back as an empty dictionary.
			if (start >= line.Length) // eof
			{
				return false;
			}

			if (matches(line, start, fields_enclosed_by))
			{
				int seek = start + fields_enclosed_by.Length;

				// X is an enclosure arg; Xab""""cdE is an actual value
				int end;

				// find closing enclosure
				while (true)
				{
					end = line.IndexOf(fields_enclosed_by, seek);
					if (end == -1) // unmatched arg = syntax error
					{
						throw new Exception("Unmatched field enclosure string!");
					}

					// X | XX
					if (!matches(line, end + fields_enclosed_by.Length, fields_enclosed_by))
					{
						break; // found it
					}

					// skip over escaped XX
					seek = end + (fields_enclosed_by.Length * 2);
				}

				// the value starts just before, behind the opening X
				// and ends just behind, before
				value = line.Substring(start + fields_enclosed_by.Length, end - start - fields_enclosed_by.Length);
				start = end + fields_enclosed_by.Length;

				// get rid of separator
				if (matches(line, start, fields_separated_by))
				{
					start = start + fields_separated_by.Length;
				}
			}
			else
			{
				int end = line.IndexOf(fields_separated_by, start);
				if (end == -1)
				{
					// no more separators so everything is good
					value = line.Substring(start);
					// One past the end so the next call returns false; a trailing separator
					// instead leaves start at Length and also ends, so no empty last field is
					// produced.
					start = line.Length + 1;
				}
				else
				{
					value = line.Substring(start, end - start);
					start = end + fields_separated_by.Length;
				}
			}
			return true;
		}

		private bool matches(string line, int position, string target)
		{
			if (target.Length == 0)
			{
				throw new Exception("Cannot seek a non-existing needle!!!");
			}

			if (line.Length < position + target.Length)
			{
				return false;
			}

			return (line.Substring(position, target.Length) == target);
		}

		protected override void onWrite(Dictionary<string, object> values)
		{
			// The header comes from the first record's keys; later records are written in their
			// own key order with no check against it.
			if (!parsedFieldsNames) // write it first
			{
				writeFieldsNames(values);
				parsedFieldsNames = true;
			}

			string line = string.Empty;
			foreach (string key in values.Keys)
			{
				string value = Cv.ToString(values[key]);

				line += escapeEncloseValue(value) + fields_separated_by;
			}

			if (line.Length > 0)
			{
				line = line.Substring(0, line.Length - fields_separated_by.Length);
			}

			line += "\r\n";

			writer.Write(line);
		}

		private void writeFieldsNames(Dictionary<string, object> values)
		{
			string line = string.Empty;
			foreach (string key in values.Keys)
			{
				line += escapeEncloseValue(key) + fields_separated_by;
			}

			if (line.Length > 0)
			{
				line = line.Substring(0, line.Length - fields_separated_by.Length);
			}

			line += "\r\n";

			writer.Write(line);
		}

		private string escapeEncloseValue(string value)
		{
			// Quotes are doubled always, but the value is only wrapped when it has padding, a
			// separator or a line break.
			bool containsEncloseStr = value.IndexOf(fields_enclosed_by) != -1;
			bool containsBlanks = ((value.Trim().Length != value.Length) || (value.IndexOf(fields_separated_by) != -1) || (value.IndexOfAny(new char[] { '\r', '\n' }) != -1));

			if (containsEncloseStr)
			{
				value = value.Replace(fields_enclosed_by, fields_enclosed_by + fields_enclosed_by);
			}

			if (containsBlanks)
			{
				value = fields_enclosed_by + value + fields_enclosed_by;
			}

			return value;
		}
	}
}
