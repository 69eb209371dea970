/*
 * Contract for creating, loading by primary key, saving and deleting mappable business objects.
 */
using EvriRio.Api.DatabaseLayer;

namespace EvriRio.Api.BusinessLayer.Interfaces
{
    public interface IObjectTableMapper<BO> where BO : IMappableObject, new()
    {
        BO Create();
        BO Load(ContentValues primaryKey);
        void Save(BO obj);
        void Delete(BO obj); 
    }
}
