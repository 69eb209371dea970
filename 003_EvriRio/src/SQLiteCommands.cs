/*
 * Registers GrSortComparer with System.Data.SQLite under the name GRSORT. It serves both as a
 * collation for COLLATE clauses and as a scalar function that returns the sort key string.
 */
using System.Net.Mail;
using System.Text;
using System.Web;
using System;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.SQLite;
using System.Drawing.Imaging;
using MySql.Data.MySqlClient;

namespace EvriRio
{
	[SQLiteFunction(Name = "GRSORT", FuncType = FunctionType.Collation)]
	public class SQLiteGrsortCollation : SQLiteFunction
	{
		public override int Compare(string x, string y)
		{
			return GrSortComparer.Compare(x, y);
		}
	}



	[SQLiteFunction(Name = "GRSORT", FuncType = FunctionType.Scalar)]
	public class SQLiteGrsortFunction : SQLiteFunction
	{
		public override object Invoke(object[] args)
		{
			string x = string.Empty;
			// Numbers are turned into text first, and any other argument type, such as a blob,
			// throws.
			if (args[0] is Int32) x = ((Int32)(args[0])).ToString();
			else if (args[0] is Int32) x = ((Int32)(args[0])).ToString();
			else if (args[0] is Int64) x = ((Int64)(args[0])).ToString();
			else if (args[0] is Int16) x = ((Int16)(args[0])).ToString();
			else if (args[0] is double) x = ((double)(args[0])).ToString();
			else if (args[0] is Double) x = ((Double)(args[0])).ToString();
			else if (args[0] is float) x = ((float)(args[0])).ToString();
			else if (args[0] is string) x = (string)(args[0]);
			else throw new Exception("Unknown argument type " + args[0].GetType().ToString());

			// Returns the key string rather than the original text, so queries can order or
			// compare by it.
			return GrSortComparer.Convert(x);
		}
	}
}
