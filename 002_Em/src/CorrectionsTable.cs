/*
 * Describes the cormast table to the EvriRio Table base. The constructor registers its relations,
 * sub-table link, foreign reference, fields, custom fields, indexes, caption key and lookup grid.
 * Create and LoadRec then let the base create and fetch CorrectionRec records. INVCODE, SEIRA and
 * INVNO act together as the record key throughout: in the Lines relation, the unique pk index, the
 * caption fields and LoadRec.
 */
using System;
using System.Windows.Forms;
using EvriRio;

using Em.Artabl;
using Em.Artabl.Records;
using Em.Strategies;

namespace Em
{
    public class CorrectionsTable : Table
    {
        public CorrectionsTable(DatabaseWithTables database) : base(database)
        {
            name = "cormast";
            caption = "Παραστατικά Διορθώσεων";

            // The relation to artabl carries the literal filter PIN_CODE='COR' and names INVCODE
            // and PA_CODE as its columns. The same INVCODE is also bound to Pin.CorrectionTypes
            // and to CorrectionTypeArtablRec just below.
            relations.Add(new Relation("artabl", "invcode", "Παραστατικό", "PIN_CODE='COR'", "INVCODE", "PA_CODE"));

            // The Lines relation links on the same three columns as the unique pk index. A change
            // to the key has to be made here, in the index and in LoadRec together.
            Relation r1 = new Relation("cortran", "Lines", "Γραμμές", ""); r1.Links.Add("INVCODE"); r1.Links.Add("SEIRA"); r1.Links.Add("INVNO"); relations.Add(r1);

            subTableRelations.Add(new SubTableRelation("INVCODE", Pin.CorrectionTypes));

            foreignReferences.Add(new ForeignReference(this, typeof(CorrectionTypeArtablRec), "INVCODE", false, false, null));

            fields.Add("INVCODE", "Παρ/κό", FieldType.String, 4, 0);
            fields.Add("SEIRA", "Σειρά", FieldType.Numeric, 2, 0);
            fields.Add("INVNO", "Αριθμός", FieldType.Numeric, 8, 0);
            fields.Add("INVDTE", "Ημ/νία", FieldType.Date, 10, 0);
            fields.Add("INVTIME", "Ώρα", FieldType.String, 5, 0);
            fields.Add("INVAMT", "", FieldType.Numeric, 15, 2);
            fields.Add("PRNFLAG", "", FieldType.Numeric, 1, 0);
            fields.Add("REFERENCE", "Αναφορά", FieldType.String, 30, 0);
            // NOTES is declared with a length of 65536, far beyond every other string field here.
            fields.Add("NOTES", "Σχόλια", FieldType.String, 65536, 0);
            fields.Add("CREATED_BY", "Χρήστης δημιουργίας", FieldType.String, 30, 0);
            fields.Add("CREATED_AT", "Ημ/νία δημιουργίας", FieldType.Date, 10, 0);
            fields.Add("UPDATED_BY", "Χρήστης ενημέρωσης", FieldType.String, 30, 0);
            fields.Add("UPDATED_AT", "Ημ/νία ενημέρωσης", FieldType.Date, 10, 0);

            CustomFieldsStrategy.AddCustomFieldsToTable(this, 4, 2, 2);

            indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO" }, true);
            indexes.Add("k1", "INVDTE", false);

            // Ορισμός κλειδιού στο οποίο θα στηριχθεί το caption των σχετικών records
            captionFieldNames = new string[] { "INVCODE", "SEIRA", "INVNO" };

            // Ορισμός στηλών στο lookup
            lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("REFERENCE", "Αιτιολογία", 30, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2, -1, HorizontalAlignment.Left, null));
            lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 8, -1, HorizontalAlignment.Right, null));
            // The lookup lists newest dates first, and the k1 index covers that same INVDTE
            // column.
            lookupOrder = "INVDTE DESC";
    }

        public override Object Create() { return new CorrectionRec(this); }

        /// <summary>
        /// Builds a PrimaryKey with exactly the column names of the pk index and casts the base
        /// result. The cast holds only because Create returns a CorrectionRec. A null result from
        /// the base passes through the cast as null.
        /// </summary>
        public CorrectionRec LoadRec(string invCode, int seira, int invno)
        {
            PrimaryKey pk = new PrimaryKey();
            pk["INVCODE"] = invCode;
            pk["SEIRA"] = seira;
            pk["INVNO"] = invno;
            return (CorrectionRec)base.LoadRec(pk);
        }
    }
}
