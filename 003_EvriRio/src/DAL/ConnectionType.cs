/*
 * The two database engines a connection can target: SQLite or MySQL.
 */
namespace EvriRio.DAL
{
    public enum ConnectionType
    {
        SQLite,
        MySQL
    }
}
