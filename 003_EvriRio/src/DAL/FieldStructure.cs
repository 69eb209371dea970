/*
 * Describes one table column: its name, type, length and decimals. Each property setter raises a
 * change notification only when the value actually differs. Matches decides whether a column
 * already in the database can serve this column definition, and logs the first difference it
 * finds.
 */
using System;

namespace EvriRio.DAL
{
public class FieldStructure : EvriRio.DataBinding.BindableBase
{
	public FieldStructure() : this(string.Empty, FieldType.None, 0, 0) {}

	public FieldStructure(string name, FieldType type, int len, int decimals)
	{
		this.name = name;
		this.type = type;
		this.len = len;
		this.decimals = decimals;
	}

	private string name;
	private FieldType type;
	private int len;
	private int decimals;

	public string Name { get { return name; } set { if ( name != value ) { name = value; onPropertyChanged("Name"); } } }
	public FieldType Type { get { return type; } set { if ( type != value ) { type = value; onPropertyChanged("Type"); } } }
	public int Len { get { return len; } set { if ( len != value ) { len = value; onPropertyChanged("Len"); } } }
	public int Decimals { get { return decimals; } set { if ( decimals != value ) { decimals = value; onPropertyChanged("Decimals"); } } }

	/// <summary>
	/// One factory instance shared by all callers.
	/// </summary>
	static private FieldStructureFactory factory = new FieldStructureFactory();
	public static FieldStructureFactory Factory { get { return factory; } }

	/// <summary>
	/// Names are compared case-insensitively and type and decimals must be equal, but length only
	/// has to fit. A local String(20) matches an existing String(30), while a local String(40) does
	/// not.
	/// </summary>
	public bool Matches(FieldStructure existingField)
	{
		if ( this.Name.ToLower() != existingField.Name.ToLower() ) // field is different
		{
			EvriRio.QuarofenLog.Debug( "TableStructure.Matches(): local field name '" + this.Name + "', existing name '" + existingField.Name + "'");
			return false;
		}

		if ( this.Type != existingField.Type )
		{
			EvriRio.QuarofenLog.Debug( "TableStructure.Matches(): local field '" + this.Name + "' has type '" + this.Type + "', existing has '" + existingField.Type + "'" );
			return false;
		}

		if ( this.Len > existingField.Len )
		{
			EvriRio.QuarofenLog.Debug( "TableStructure.Matches(): local field '" + this.Name + "' has len " + this.Len + ", existing has " + existingField.Len );
			return false;
		}

		if ( this.Decimals != existingField.Decimals )
		{
			EvriRio.QuarofenLog.Debug( "TableStructure.Matches(): local field '" + this.Name + "' has decimals " + this.Decimals + ", existing has " + existingField.Decimals );
			return false;
		}

		return true;
	}

	public override string ToString()
	{
		if ( Name == null ) return base.ToString();
		// A price column gives, for example, "price, Numeric(12,2)".
		return Name + ", " + Type + "(" + Len + "," + Decimals + ")";
	}

} // class FieldStructure

} // namespace EvriRio.DAL
