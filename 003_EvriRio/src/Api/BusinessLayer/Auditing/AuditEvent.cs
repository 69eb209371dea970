/*
 * Defines one audit record per changed field, holding who, when, the change type, the object's
 * type and key, and the old and new values. AuditEventMapper stores these records in the
 * "auditing" table through BusinessObjectFactory, with Id as the auto-incremented primary key and
 * the other mappings built from AuditEvent's properties.
 */
using System;

using EvriRio.Api.DatabaseLayer;

namespace EvriRio.Api.BusinessLayer.Auditing
{
    class AuditEvent : BusinessObject
    {
        /// <summary>
        /// Values run 0, 1, 2 in declaration order.
        /// </summary>
        public enum AuditChangeType
        {
            Insert = 0,
            Update,
            Delete
        };

        public AuditEvent()
        {
            // The timestamp is local time taken when the object is created, not when it is saved.
            this.DateTime = DateTime.Now;
        }

        public long Id { get; set; }

        public string UserName { get; set; }

        public DateTime DateTime { get; set; }

        public AuditChangeType ChangeType { get; set; }

        public string ObjectType { get; set; }

        public object ObjectPrimaryKey { get; set; }

        public string FieldName { get; set; }

        public object OldValue { get; set; }

        public object NewValue { get; set; }
    }

    class AuditEventMapper : BusinessObjectFactory<AuditEvent>
    {
        private class AuditEventMapping : ObjectTableMapping
        {
            public AuditEventMapping()
            {
                this.TableName = "auditing";
                this.PrimaryKeyPropertiesNames = new string[] { "Id" };
                this.AutoIncrementedPropertyName = "Id";

                this.propertiesMappings = getDefaultPropertiesMappings(typeof(AuditEvent));
            }
        }

        public AuditEventMapper(EvriRio.Api.DatabaseLayer.Database database, string username)
            : base(database, username)
        {
            // The mapping is assigned after the base constructor has run.
            this.primaryMapping = new AuditEventMapping();
        }
    }
}
