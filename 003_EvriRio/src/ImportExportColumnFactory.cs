/*
 * Creates an empty ImportExportColumn for code using IObjectFactory.
 */
namespace EvriRio
{
	public class ImportExportColumnFactory : IObjectFactory
	{
		public object Create()
		{
			return new ImportExportColumn();
		}
	}
}
