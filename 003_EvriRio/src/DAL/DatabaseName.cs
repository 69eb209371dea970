/*
 * Identifies one database by an optional company id, an optional year and a name. It converts that
 * identity to and from two stored forms: a .db file path under the connection's FilesPath, and a
 * database name behind a prefix. Each Parse method reads back what the matching Get method writes,
 * but it reads company and year at fixed positions, so only two-character ids survive the round
 * trip.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data.SQLite; // SQLiteException

namespace EvriRio.DAL
{
public class DatabaseName
{
	public string CompanyId;
	public Year Year;
	public string Name;

	public DatabaseName() : this(null, null, null) { }
	public DatabaseName(string name) : this(null, null, name) { }
	public DatabaseName(string compId, Year year, string name)
	{
		CompanyId = compId;
		Year = year;
		Name = name;
	}

	/** if company id present: 'Εταιρία 02, ΕτΟς 2008, ' then name absolute! */
	public string Caption
	{
		get
		{
			string s = string.Empty;
			if ( CompanyId != null && CompanyId.Length > 0 )
			{
				s += "Εταιρία " + CompanyId;
				if ( ! Year.Empty ) s += ", " + Year.ToString(true);
				s += ", ";
			}
			s += Name;
			return s;
		}
	}

	/// <summary>
	/// FilesPath "D:\data", company "02", year id "08" and name "main" give
	/// D:\data\CMP02\ET08\main.db; with no company the file sits directly under FilesPath.
	/// </summary>
	public string GetFilePath(ConnectionPoint connection)
	{
		string s = connection.FilesPath;
		if ( CompanyId != null && CompanyId.Length > 0 ) // company, year, Name (absolute)
		{
			s += "\\CMP" + CompanyId;
			if ( ! Year.Empty ) s += "\\ET" + Year.Id;
		}
		s += "\\" + Name + ".db";
		return s;
	}

	/// <summary>
	/// Returns false without changing any field when the path is empty, outside FilesPath (compared
	/// case-insensitively), not ending in ".db", or a thumbs file.
	/// </summary>
	public bool ParseFilePath(ConnectionPoint connection, string path)
	{
		if ( path == null || path.Length == 0 )
			return false;

		if ( path.Length < connection.FilesPath.Length )
			return false;

		string s = path.Substring(0, connection.FilesPath.Length);

		if ( s.ToLower() != connection.FilesPath.ToLower() )
			return false;

		if ( ! path.EndsWith(".db") )
			return false;

		if ( Path.GetFileNameWithoutExtension(path).ToLower() == "thumbs" )
			return false;

		path = path.Substring(connection.FilesPath.Length);
		path = path.Replace(Path.DirectorySeparatorChar, '\\');

		// After the FilesPath part, "\CMP" at position 0 and "\ET" at position 6 mean company and
		// year folders; company is characters 4–5 and year characters 9–10.
		if ( QuarofenStr.SubStr(path, 0, 4).ToUpper() == "\\CMP" && QuarofenStr.SubStr(path, 6, 3).ToUpper() == "\\ET" )
		{
			CompanyId = path.Substring(4, 2);
			Year = new Year( path.Substring(9, 2) );
			path = path.Substring(11);
		}
		else if ( QuarofenStr.SubStr(path, 0, 4).ToUpper() == "\\CMP" && QuarofenStr.SubStr(path, 6, 1) == "\\" )
		{
			CompanyId = path.Substring(4, 2);
			Year = new Year(null);
			path = path.Substring(6);
		}
		else
		{
			CompanyId = string.Empty;
			Year = new Year(null);
		}

		path = path.TrimStart('\\');

		if ( path.EndsWith(".db") )
			path = path.Substring(0, path.Length -3 );

		Name = path;
		return true;
	}

	/** CxxYxx + Name */
	public string GetDbName(string prefix)
	{
		string x = prefix;
		if ( CompanyId != null && CompanyId.Length > 0 ) 
		{
			x += "c" + CompanyId + "_";
			if ( ! Year.Empty ) x += "y" + Year.Id + "_";
		}
		x += Name;
		return x;
	}

	/** CxxYxx + Name */
	public bool ParseDbName(string prefix, string name) // omit prefix
	{
		if (name == null || name.Length == 0)
			return false;

		if (name.Length < prefix.Length)
			return false;

		string p = name.Substring(0, prefix.Length);

		if (p.ToLower() != prefix.ToLower())
			return false;

		name = name.Substring(prefix.Length);

		// For prefix "acc_" and name "acc_c02_y08_main", the remainder "c02_y08_main" has "c" at 0
		// and "y" at 4, giving company "02", year "08" and Name "main"; "c02_main" gives company
		// "02" with no year.
		if (QuarofenStr.SubStr(name, 0, 1).ToLower() == "c" && QuarofenStr.SubStr(name, 4, 1).ToLower() == "y")
		{
			CompanyId = name.Substring(1, 2);
			Year = new Year(name.Substring(5, 2));
			name = name.Substring(8);
		}
		else if (QuarofenStr.SubStr(name, 0, 1).ToLower() == "c" && QuarofenStr.SubStr(name, 3, 1) == "_")
		{
			CompanyId = name.Substring(1, 2);
			Year = new Year(null);
			name = name.Substring(4);
		}
		else
		{
			CompanyId = string.Empty;
			Year = new Year(null);
		}

		Name = name;
		return true;
	}


	public override string ToString()
	{
		string s = string.Empty;
		if ( CompanyId != null && CompanyId.Length > 0 ) 
		{
			s += "Company:" + CompanyId + " ";
			if ( Year != null ) s += "Year:" + Year.ToString(true) + " ";
		}
		if ( Name != null ) s += Name;
		return s;
	}

} // class DatabaseName

} // namespace EvriRio.DAL
