using System.Globalization;
using System.Data.SQLite;


namespace EvriRio.DAL
{
/** This class installs a greek collation with case-insensitive comparison, to be used with `order by ... collate UTF8_EL_GR'  or `column_name collate UTF8_EL_GR' */

	[SQLiteFunction(Name = "UTF8_EL_GR", FuncType = FunctionType.Collation)]

public class SQLiteCaseInsensitiveCollation : SQLiteFunction
{
	private static readonly CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("el-GR");

	public override int Compare(string x, string y)
	{
		return string.Compare(x, y, cultureInfo, CompareOptions.IgnoreCase);
	}
}

} // namespace
