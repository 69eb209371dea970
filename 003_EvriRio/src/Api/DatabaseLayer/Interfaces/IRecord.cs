/*
 * Lets a database record hand back its PrimaryKey when asked for it.
 */
namespace EvriRio.Api.DatabaseLayer.Interfaces
{
    interface IRecord
    {
        PrimaryKey GetPrimaryKey();
    }
}
