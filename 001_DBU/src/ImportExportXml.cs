using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using EvriRio;

namespace DBU
{
	/// <summary>
	/// XML layout: one table element holding record elements whose child elements are the fields.
	/// </summary>
	public class ImportExportXml : ImportExportBase
	{
		private string table_tag = "table";
		private string record_tag = "record";
		XmlReader xml_reader; // for reading
		private bool wrote_table; // export only

		// Read one record and separate into key/values pairs in a dictionary
		protected override Dictionary<string, string> onRead()
		{
			// The XML reader wraps the base stream reader lazily on the first read, after
			// OpenImport.
			if (xml_reader == null) // first time
			{
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.IgnoreComments = true;
				settings.IgnoreProcessingInstructions = true;
				settings.IgnoreWhitespace = true;

				// Whitespace is ignored so the indented output of onWrite reads back node by node.
				xml_reader = XmlReader.Create(reader, settings);

				// initialize and check table tag
				if (!readExpected(XmlNodeType.Element, table_tag))
				{
					throw new Exception("Was expecting a table tag!"); // we may get an eof here
				}
			}

			// check record tag
			if (!xml_reader.Read())
			{
				throw new Exception("Premature end of file");
			}

			// check eof (aka the end of the table)
			if ((xml_reader.NodeType == XmlNodeType.EndElement) && (xml_reader.Name == table_tag))
			{
				return null; // eof
			}

			// record
			if ((xml_reader.NodeType != XmlNodeType.Element) || (xml_reader.Name != record_tag))
			{
				throw new Exception("Was expecting record element!");
			}

			Dictionary<string, string> values = new Dictionary<string, string>();

			// read field tags
			while (true)
			{
				// get record field
				if (!xml_reader.Read())
				{
					throw new Exception("Premature end of file");
				}

				// exit at the end of the record tag
				if ((xml_reader.NodeType == XmlNodeType.EndElement) && (xml_reader.Name == record_tag))
				{
					break;
				}

				// next field name
				if (xml_reader.NodeType != XmlNodeType.Element)
				{
					throw new Exception("Was expecting element!");
				}

				string fieldName = xml_reader.Name;

				// get field value
				if (!xml_reader.Read())
				{
					throw new Exception("Premature end of file");
				}

				// field value
				string fieldValue = string.Empty;
				// An empty field has no text node, so the value stays empty and the reader is
				// already on the end tag.
				if (xml_reader.NodeType == XmlNodeType.Text)
				{
					fieldValue = xml_reader.Value;

					// get field end tag with closing value
					if (!xml_reader.Read())
					{
						throw new Exception("Premature end of file");
					}
				}

				if (xml_reader.NodeType != XmlNodeType.EndElement)
				{
					throw new Exception("Was expecting end element!");
				}

				// Nested elements inside a field are rejected here since the end tag must match
				// the opened field.
				if (xml_reader.Name != fieldName)
				{
					throw new Exception("Was expecting field end element!");
				}

				// next field
				values.Add(fieldName, fieldValue);
			} // read fields content

			return values;
		}

		/// <summary>
		/// Will return false at eof
		/// </summary>
		/// <param name="type"></param>
		/// <param name="expectedValue"></param>
		/// <returns></returns>
		private bool readExpected(XmlNodeType type, string expectedValue)
		{
			if (!xml_reader.Read())
			{
				return false; // eof
			}

			if (xml_reader.NodeType != type)
			{
				throw new Exception("Was expecting a node of type '" + type.ToString() + "\"");
			}

			if ((expectedValue != null) && (xml_reader.Name != expectedValue))
			{
				throw new Exception("Was expecting a node of content \"" + expectedValue + "\"");
			}

			return true;
		}

		protected override void onWrite(Dictionary<string, object> values)
		{
			if (!wrote_table)
            {
				writer.Write("<" + table_tag + ">\r\n");
				wrote_table = true;
            }

			string line = string.Empty;

			line += "  " + tag(record_tag) + "\r\n";

			foreach (string name in values.Keys)
			{
				string value = Cv.ToString(values[name]);

				// The ampersand must be escaped first, or the entities added next would be escaped
				// again.
				value = value.Replace("&", "&amp;");
				value = value.Replace("<", "&lt;");
				value = value.Replace(">", "&gt;");
				value = value.Replace("\"", "&quot;");
				
				// Field names are written as tag names unchanged, so they must already be valid
				// XML names.
				line += "    " + tag(name) + value + endTag(name) +"\r\n";
			}

			line += "  " + endTag(record_tag) + "\r\n";

			writer.Write(line);
		}

		private string tag(string tag)
		{
			return "<" + tag + ">";
		}

		private string endTag(string tag)
		{
			return "</" + tag + ">";
		}

		protected override void onClosing()
		{
			// The table end tag is written only if at least one record was exported, so an empty
			// export leaves an empty file.
			if (wrote_table && (writer != null))
            {
				writer.Write("</" + table_tag + ">\r\n");
            }

			if (xml_reader != null)
			{
				xml_reader.Close();
			}
		}
	}
}
