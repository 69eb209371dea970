/*
 * Direction of a relation between schema tables: one-to-many or many-to-one.
 */
namespace EvriRio.Api.DatabaseLayer.DbSchema
{
    public enum RelationType
    {
        OneToMany,
        ManyToOne,
    }
}
