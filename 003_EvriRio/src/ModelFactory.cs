/*
 * Supplies empty ModelBase objects, or ones filled from the reader's current row.
 */
using System.Data;
namespace EvriRio
{
	public class ModelFactory : IObjectFactory, IDataReaderLoadableFactory
	{
		public virtual object Create() { return new ModelBase(); }
		public virtual object CreateAndLoad(IDataReader reader)
		{
			ModelBase m = new ModelBase();
			m.LoadFromReader(reader);
			return m;
		}
	}
}
