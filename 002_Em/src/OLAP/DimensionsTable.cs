/*
 * Defines the olapDimensions table, which maps a DOMAIN, TYPE and VALUE triple to a display
 * caption, and the record type that reads and writes its four string columns. DimensionsTable
 * registers the fields, a unique key over the triple, a non-unique index on CAPTION and the lookup
 * columns. Create gives the base Table a DimensionRec, and the two key helpers build the
 * three-part primary key and pass it to the base LoadRec and RecExists.
 */
using EvriRio;
using System;
using System.Windows.Forms;

namespace Em.OLAP {
    /// <summary>
    /// Record bound to a DimensionsTable. Each property reads or writes one column by its field
    /// name, so these strings must match the names registered in the table constructor.
    /// </summary>
    public class DimensionRec : Record {
        public DimensionRec(Table table)
            : base(table) {

            Clear();
        }

        public string Domain {
            get {
                return strField("DOMAIN");
            }
            set {
                setField("DOMAIN", value);
            }
        }

        public string Type {
            get {
                return strField("TYPE");
            }
            set {
                setField("TYPE", value);
            }
        }

        public string Value {
            get {
                return strField("VALUE");
            }
            set {
                setField("VALUE", value);
            }
        }

        public string Caption {
            get {
                return strField("CAPTION");
            }
            set {
                setField("CAPTION", value);
            }
        }
    }

    public class DimensionsTable : Table {
        public DimensionsTable(DatabaseWithTables database)
            : base(database) {

            name = "olapDimensions";
            caption = "OLAP Διαστάσεις";

            fields.Add("DOMAIN", "Domain", FieldType.String, 3);
            fields.Add("TYPE", "Τύπος", FieldType.String, 20);
            fields.Add("VALUE", "Τιμή", FieldType.String, 20);
            fields.Add("CAPTION", "Τίτλος", FieldType.String, 30);

            // The unique key is the whole triple, so a domain has one caption per value of a type.
            // In the Form's caption join, TYPE is matched against a facts column name and VALUE
            // against that column's content.
            indexes.Add("pk", new string[] { "DOMAIN", "TYPE", "VALUE" }, true);

            indexes.Add("k1", "CAPTION", false);

            captionFieldNames = new string[] { "CAPTION" };

            lookupColumns.Add(new QuarofenGridColumn("DOMAIN", "Domain", 3));
            lookupColumns.Add(new QuarofenGridColumn("TYPE", "Τύπος", 20));
            lookupColumns.Add(new QuarofenGridColumn("VALUE", "Τιμή", 20));
            lookupColumns.Add(new QuarofenGridColumn("CAPTION", "Τίτλος", 30));

            lookupOrder = "DOMAIN, TYPE, VALUE";
        }

        public override object Create() {
            return new DimensionRec(this);
        }

        public DimensionRec LoadRec(string domain, string type, string value) {
            PrimaryKey pk = new PrimaryKey();
            pk["DOMAIN"] = domain;
            pk["TYPE"] = type;
            pk["VALUE"] = value;

            // The cast works only because Create returns a DimensionRec for this table.
            return (DimensionRec)LoadRec(pk);
        }

        public bool RecExists(string domain, string type, string value) {
            PrimaryKey pk = new PrimaryKey();
            pk["DOMAIN"] = domain;
            pk["TYPE"] = type;
            pk["VALUE"] = value;

            return RecExists(pk);
        }
    }
}
