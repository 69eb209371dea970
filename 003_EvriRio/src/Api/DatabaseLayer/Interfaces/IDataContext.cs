/*
 * Pairs a user name with the Database object that work runs against.
 */
namespace EvriRio.Api.DatabaseLayer.Interfaces
{
    interface IDataContext
    {
        string UserName { get; }
        Database Database { get; }
    }
}
