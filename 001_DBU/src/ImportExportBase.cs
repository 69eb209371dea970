/*
 * Common lifecycle for record import and export: OpenImport or OpenExport creates the stream, Read
 * and Write reject calls when that stream is not open and then hand off to the virtual onRead and
 * onWrite hooks, and Close ends it. The default hooks read nothing (null) and write nothing.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace DBU
{
	public class ImportExportBase
	{
		protected StreamReader reader; // for importing
		protected StreamWriter writer; // for exporting
		
		public void OpenExport(string filename, Encoding encoding)
		{
			writer = new StreamWriter(filename, false, encoding);
		}

		public void OpenImport(string filename, Encoding encoding)
		{
			reader = new StreamReader(filename, encoding);
		}

		public Dictionary<string, string> Read()
		{
			if (reader == null)
			{
				throw new Exception("Reader is not open!");
			}

			return onRead();
		}

		public void Write(Dictionary<string, object> values)
		{
			if (writer == null)
			{
				throw new Exception("Writer is not open!");
			}

			onWrite(values);
		}

		virtual protected Dictionary<string, string> onRead()
		{
			return null;
		}

		virtual protected void onWrite(Dictionary<string, object> values)
		{
		}

		public void Close()
		{
			// The hook runs before the streams are closed and nulled, so a subclass can still
			// write trailing output.
			onClosing();

			if (reader != null)
			{
				reader.Close();
				reader = null;
			}

			if (writer != null)
			{
				writer.Close();
				writer = null;
			}
		}

		virtual protected void onClosing()
		{
		}

	}
}
