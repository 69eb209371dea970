namespace EvriRio
{
	public class UserImportsExportsFactory : DatabaseBasedModelFactory
	{
		/// <summary>
		/// The database must be a DatabaseWithTables that has a "userImportsExports" table.
		/// </summary>
		public override object CreateWithDatabase(DatabaseBase database)
		{
			return new UserImportsExportsRec( ((DatabaseWithTables)database).GetTable( "userImportsExports" ) );
		}
	}
}
