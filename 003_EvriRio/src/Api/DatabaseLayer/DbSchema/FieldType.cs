/*
 * Lists the data types a field in the database schema can have.
 */
using System;

namespace EvriRio.Api.DatabaseLayer.DbSchema
{
    public enum FieldType
    {
        String,
        Integer,
        Decimal,
        Date,
        DateTime,
        Boolean,
        Binary,
    }
}
