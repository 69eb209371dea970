/*
 * Supplies new, empty PrinterInfo objects through IObjectFactory.Create.
 */
namespace EvriRio
{
	public class PrinterInfoFactory : IObjectFactory
	{
		public object Create()
		{
			return new PrinterInfo();
		}
	}
}
