/*
 * Reads and writes records as fixed-width text lines, one record per line, using column widths
 * that SetFieldsWidths must supply before any Read or Write. Both directions walk the widths
 * dictionary in its key order, so that order fixes the column layout.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace DBU
{
	public class ImportExportFixedWidth : ImportExportBase
	{
		private Dictionary<string, int> fieldsWidths = null;

		public void SetFieldsWidths(Dictionary<string, int> widths)
		{
			fieldsWidths = widths;
		}

		// Read one line and separate into key/values pairs in a dictionary
		protected override Dictionary<string, string> onRead()
		{
			if (fieldsWidths == null)
			{
				throw new Exception("Should have setup fields widths first!");
			}

			string line = reader.ReadLine();
			if (line == null) // eof
			{
				return null;
			}

			Dictionary<string, string> values = new Dictionary<string, string>();

			int pos = 0;
			foreach (string name in fieldsWidths.Keys)
			{
				int width = fieldsWidths[name];
				string value = QuarofenStr.SubStr(line, pos, width);
				pos = pos + value.Length;
				// Values are trimmed, so padding added on write and any leading or trailing spaces
				// of the data are dropped.
				values[name] = value.Trim();
			}

			return values;
		}

		protected override void onWrite(Dictionary<string, object> values)
		{
			if (fieldsWidths == null)
			{
				throw new Exception("Should have setup fields widths first!");
			}

			string line = string.Empty;			

			foreach (string name in fieldsWidths.Keys)
            {
				int width = fieldsWidths[name];
				string value = Cv.ToString(values[name]);
				// For width 5, "ab" becomes "ab   " and "abcdefg" is cut to "abcde".
				if (value.Length < width)
				{
					value = value.PadRight(width);
				}
				else if (value.Length > width)
				{
					value = value.Substring(0, width);
				}

				line += value;
			}

			line += "\r\n"; // add eol

			writer.Write(line);
		}
	}
}
