/*
 * Holds a table's name plus ordered lists of fields and indexes, all bindable. Matches compares
 * this definition with one read from a database to decide whether migration is needed.
 * SaveToStream writes the definition as text, and LoadFromStream parses that text back, with
 * optional commas and tolerance for stray characters.
 */
using System;
using System.IO;
using EvriRio.DataBinding;

namespace EvriRio.DAL
{
public class TableStructure : BindableBase
{
	public TableStructure() : this(string.Empty) {}

	public TableStructure(string name)
	{
		Name = name;
	}


	#region Columns -------------------------------------------------------------

	protected string name;
	protected BindableList<FieldStructure> fields = new BindableList<FieldStructure>();
	protected BindableList<IndexStructure> indexes = new BindableList<IndexStructure>();

	public string Name { get { return name; } set { if ( name != value ) { name = value; onPropertyChanged("Name"); } } }
	public BindableList<FieldStructure> Fields { get { return fields; } }
	public BindableList<IndexStructure> Indexes { get { return indexes; } }


	#endregion


	#region Utility functions ---------------------------------------------------

	/// <summary>
	/// Stops at the first difference. Fields are compared by position, so the same columns in
	/// another order do not match. Indexes are looked up by name in the existing table, so their
	/// order does not matter.
	/// </summary>
	public bool Matches(TableStructure existingStructure)
	{
		if ( this.Name.ToLower() != existingStructure.Name.ToLower() ) // table is different
		{
			QuarofenLog.Debug("TableStructure.Matches(): local table name '" + this.Name + "', existing name '" + existingStructure.Name + "'");
			return false;
		}

		if ( this.Fields.Count != existingStructure.Fields.Count )
		{
			QuarofenLog.Debug("TableStructure.Matches(): local table has " + this.Fields.Count + " fields, existing has " + existingStructure.Fields.Count);
			return false;
		}

		if ( this.Indexes.Count != existingStructure.Indexes.Count )
		{
			QuarofenLog.Debug("TableStructure.Matches(): local table has " + this.Indexes.Count + " indexes, existing has " + existingStructure.Indexes.Count);
			return false;
		}

		for ( int i = 0; i < this.Fields.Count; i ++ )
		{
			if ( ! this.Fields[i].Matches( existingStructure.Fields[i] ) )
				return false;
		}

		for ( int i = 0; i < this.Indexes.Count; i ++ )
		{
			IndexStructure fi = existingStructure.FindIndex( indexes[i].Name );
			if ( fi == null )
			{
				QuarofenLog.Debug("TableStructure.Matches(): local index '" + indexes[i].Name + "' not found in existing table");
				return false;
			}
			if ( ! this.indexes[i].Matches( fi ) )
				return false;
		}

		return true;
	}

	/// <summary>
	/// Both lookups are case-insensitive and return the first match, or null when nothing matches.
	/// </summary>
	public FieldStructure FindField(string name) { name = name.ToLower(); foreach ( FieldStructure f in Fields ) if ( f.Name.ToLower() == name ) return f; return null; }
	public IndexStructure FindIndex(string name) { name = name.ToLower(); foreach ( IndexStructure i in Indexes ) if ( i.Name.ToLower() == name ) return i; return null; }

	public bool ContainsField(string name) { return FindField(name) != null; }
	public bool ContainsIndex(string name) { return FindIndex(name) != null; }

	/// <summary>
	/// Returns the first index flagged Primary, or null if there is none.
	/// </summary>
	public IndexStructure PkeyIndex { get { foreach ( IndexStructure x in indexes ) if ( x.Primary ) return x; return null; } }

	public override string ToString()
	{
		if ( Name == null ) return base.ToString();
		return Name + ", " + Fields.Count + " fields, " + Indexes.Count + " indexes";
	}

	#endregion


	#region Serialization to/from files -----------------------------------------

	/// <summary>
	/// Writes the name, then "(", one tab-indented line per field such as "price Numeric(12,2)",
	/// one line per index such as "PRIMARY KEY pk (id)", and ")". Decimals appear only when greater
	/// than 0, and no commas are written between lines.
	/// </summary>
	public void SaveToStream(StreamWriter writer)
	{
		writer.WriteLine(name);
		writer.WriteLine("(");

		foreach ( FieldStructure field in Fields )
		{
			string s = "\t" + field.Name + " " + field.Type + "(" + field.Len;
			if ( field.Decimals > 0 ) 
				s += "," + field.Decimals;
			s += ")";
			writer.WriteLine(s);
		}

		foreach ( IndexStructure index in Indexes )
		{
			string s = "\t";
			if ( index.Primary ) s += "PRIMARY ";
			s += "KEY " + index.Name + " (";
			s += string.Join( ", ", index.FieldNames );
			s += ")";
			writer.WriteLine(s);
		}

		writer.WriteLine(")");
	}

	/// <summary>
	/// Replaces the current fields and indexes with what the stream defines. lineNo is passed by
	/// reference through every parser call so that error messages can report a line. The name is
	/// assigned to the backing field, so no Name change notification is raised.
	/// </summary>
	public void LoadFromStream(StreamReader reader, ref int lineNo)
	{
		StructureParser parser = new StructureParser(reader);
		parser.SkipWhitespace(ref lineNo);

		if ( ! parser.PendingKeyword() ) throw new Exception("Was expecting table name (keyword), line " + lineNo);
		this.name = parser.ReadKeyword();

		parser.SkipWhitespace(ref lineNo);
		parser.Read('(');

		fields.Clear();
		indexes.Clear();

		while ( true ) // read fields or indexes
		{
			parser.SkipWhitespace(ref lineNo);

			char ch = parser.Peek();

			if ( ch == ')' ) // table structure complete
			{
				parser.Read(')');
				break;
			}
	
			// Characters that cannot start a keyword, such as a stray comma, are consumed one at a
			// time and ignored.
			if ( ! parser.IsKeyword(ch) )
			{
				parser.Read();
				continue;
			}

			string kword = parser.ReadKeyword();
			parser.SkipWhitespace(ref lineNo);

			// A line starting with "primary" or "key" in any case is read as an index, so no field
			// can take either word as its name.
			if ( kword.ToLower() == "primary" || kword.ToLower() == "key" ) // next line is index
				indexes.Add( parseIndex(kword,parser,ref lineNo) );
			else
				fields.Add( parseField(kword,parser,ref lineNo) );
		}

		// Consumes the rest of the line that holds the closing ")" so the next read starts on the
		// following line.
		reader.ReadLine(); lineNo ++; // end of the line with ')' character
	}

	private FieldStructure parseField(string readKeyword, StructureParser parser, ref int lineNo)
	{
		FieldStructure field = new FieldStructure();
		field.Name = readKeyword;

		parser.SkipWhitespace(ref lineNo);
		string fieldType = parser.ReadKeyword();
		parser.SkipWhitespace(ref lineNo);

		// Only the first letter of the type keyword counts: s, n, d and b map to String, Numeric,
		// Date and Blob, so "num" and "Numeric" both read as Numeric.
		if ( fieldType.ToLower().StartsWith("s") )
			field.Type = FieldType.String;
		else
		if ( fieldType.ToLower().StartsWith("n") )
			field.Type = FieldType.Numeric;
		else
		if ( fieldType.ToLower().StartsWith("d") )
			field.Type = FieldType.Date;
		else
		if ( fieldType.ToLower().StartsWith("b") )
			field.Type = FieldType.Blob;
		else
			throw new Exception("Unknown field type '" + fieldType + "' for field named '" + field.Name + "', line " + lineNo);

		parser.Read('(');
		parser.SkipWhitespace(ref lineNo);

		if ( ! parser.PendingNumber() ) throw new Exception("Expected length after '(' and field type of field named '" + field.Name + "', line " + lineNo);
		field.Len = parser.ReadInteger();
		parser.SkipWhitespace(ref lineNo);

		// The decimals may follow either "," or ".", so "(12,2)" and "(12.2)" are equal.
		if ( parser.Peek() == ',' || parser.Peek() == '.' )
		{
			parser.Read();
			parser.SkipWhitespace(ref lineNo);
			if ( ! parser.PendingNumber() ) throw new Exception("Expected decimals length after length of field named '" + field.Name + "', line " + lineNo);
			field.Decimals = parser.ReadInteger();
			parser.SkipWhitespace(ref lineNo);
		}

		parser.Read(')');
		parser.SkipWhitespace(ref lineNo);

		// A trailing comma after a field is optional and is consumed here.
		if ( parser.Peek() == ',' )
		{
			parser.Read();
			parser.SkipWhitespace(ref lineNo);
		}

		return field;
	}

	private IndexStructure parseIndex(string readKeyword, StructureParser parser, ref int lineNo)
	{
		IndexStructure index = new IndexStructure();
		parser.SkipWhitespace(ref lineNo);

		// Accepts "PRIMARY KEY name (cols)" or "KEY name (cols)", with any letter case.
		if ( readKeyword.ToLower() == "primary" )
		{
			index.Primary = true;
			string s = parser.ReadKeyword();
			parser.SkipWhitespace(ref lineNo);
			if ( s.ToLower() != "key" )
				throw new Exception("Excpected 'key' after 'primary', line " + lineNo);
		} 
		else
		{
			if ( readKeyword.ToLower() != "key" )
				throw new Exception("Excpected 'primary' or 'key', line " + lineNo);
		}
		
		if ( ! parser.PendingKeyword() ) throw new Exception("Excpected keyword, the name of the index after KEY, line " + lineNo);
		index.Name = parser.ReadKeyword();

		parser.SkipWhitespace(ref lineNo);
		parser.Read('(');
		parser.SkipWhitespace(ref lineNo);

		// Reads column names until ")"; the commas between names are optional.
		while ( true ) 
		{
			if ( parser.Peek() == ')' ) { parser.Read(); break; }
			if ( ! parser.PendingKeyword() ) throw new Exception("Excpected index fieldname after '(', line " + lineNo);
			index.FieldNames.Add( parser.ReadKeyword() );
			parser.SkipWhitespace(ref lineNo);
			if ( parser.Peek() == ',' ) 
			{
				parser.Read();
				parser.SkipWhitespace(ref lineNo);
			}
		}

		if ( parser.Peek() == ',' )
		{
			parser.Read();
			parser.SkipWhitespace(ref lineNo);
		}

		return index;
	}

	#endregion

} // class TableStructure

} // namespace EvriRio.DAL
