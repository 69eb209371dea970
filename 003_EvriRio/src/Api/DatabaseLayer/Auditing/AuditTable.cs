/*
 * Defines the schema of the audit table "audit". It has an auto-incremented integer id, the acting
 * user, a timestamp and an action, then the table, record key and field concerned with their old
 * and new values, and it is indexed by id, user, timestamp and table name. The constructor fills
 * the inherited Fields and Indexes lists directly, so an instance is complete as soon as it is
 * built.
 */
using System;

namespace EvriRio.Api.DatabaseLayer.Auditing {
    public class AuditTable : DbSchema.Table {
        public AuditTable() {
            Name = "audit";
            Caption = "Καταγραφές Γεγονότων";

            // The last two arguments give 0 decimals and autoIncremented true, which makes id the
            // only auto-incremented column in this table.
            Fields.Add(new DbSchema.Field("id", "Α/Α", DbSchema.FieldType.Integer, 40, 0, true));
            Fields.Add(new DbSchema.Field("username", "Χρήστης", DbSchema.FieldType.String, 40));
            Fields.Add(new DbSchema.Field("date_time", "Ημ/νία & Ώρα", DbSchema.FieldType.DateTime, 20));
            Fields.Add(new DbSchema.Field("action", "Εργασία", DbSchema.FieldType.String, 10));
            Fields.Add(new DbSchema.Field("tablename", "Πίνακας", DbSchema.FieldType.String, 40));
            Fields.Add(new DbSchema.Field("rec_pk", "Ταυτότητα εγγραφής", DbSchema.FieldType.String, 40));
            Fields.Add(new DbSchema.Field("fieldname", "Πεδίο", DbSchema.FieldType.String, 40));
            // Old and new values are declared as String fields of length 40, so values from
            // audited columns of any type are held here as text.
            Fields.Add(new DbSchema.Field("old_value", "Παλαιά τιμή", DbSchema.FieldType.String, 40));
            Fields.Add(new DbSchema.Field("new_value", "Νέα τιμή", DbSchema.FieldType.String, 40));

            // Passing true as the primary argument marks this single-column index on id as the
            // table's primary key.
            Indexes.Add(new DbSchema.Index("pk", "Α/Α", new[] { "id" }, true));
            // These indexes are passed false for the primary parameter, so none of them is
            // flagged as primary; only pk is.
            Indexes.Add(new DbSchema.Index("username", "Χρήστης", new[] { "username" }, false));
            Indexes.Add(new DbSchema.Index("date_time", "Ημ/νία & ώρα", new[] { "date_time" }, false));
            Indexes.Add(new DbSchema.Index("tablename", "Πίνακας", new[] { "tablename" }, false));
        }
    }
}
