/*
 * Callback signature for code that consumes rows from an IDataReader.
 */
using System.Data;

namespace EvriRio.DAL
{
    public delegate void DatabaseDataRowHandler(IDataReader reader);
}
