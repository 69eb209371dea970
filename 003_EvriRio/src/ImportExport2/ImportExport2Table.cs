/*
 * Describes the stored table of import and export definitions: six columns, a unique key of
 * program plus code, the caption used for display and lookup order, and a 1,048,576-byte blob for
 * the content. Create returns an ImportExport2Rec bound to this table, and LoadRec builds that
 * two-part key before loading a row.
 */
using EvriRio;

namespace EvriRio.ImportExport2 {
  public class ImportExport2Table : Table {
    public ImportExport2Table(DatabaseWithTables database) : base(database) {
      name = "importsExports";
      caption = "Imports Exports";
      fields.Add("PROGRAM", "Πρόγραμμα", FieldType.String, 2);
      fields.Add("CODE", "Κωδικός", FieldType.String, 10);
      fields.Add("CAPTION", "Τίτλος", FieldType.String, 30);
      fields.Add("IN_IMP_MENU", "Εμφάνιση στο μενού εισαγωγών", FieldType.Numeric, 1);
      fields.Add("IN_EXP_MENU", "Εμφάνιση στο μενού εξαγωγών", FieldType.Numeric, 1);
      fields.Add("CONTENT", "Περιεχόμενο", FieldType.Blob, 1048576);
      // The final true makes the pk index unique, so each program can hold a given code only once.
      indexes.Add("pk", new string[] { "PROGRAM", "CODE" }, true);
      captionFieldNames = new string[] { "CAPTION" };
      lookupColumns.Add(new QuarofenGridColumn("CODE", "Κωδικός", 10, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
      lookupColumns.Add(new QuarofenGridColumn("CAPTION", "Τίτλος", 30, -1, System.Windows.Forms.HorizontalAlignment.Left, null));
      lookupOrder = "CAPTION";
      }

    public override object Create() {
      return new ImportExport2Rec(this);
      }

    public Record LoadRec(QuarofenProgram program, string code) {
      var primaryKey = new PrimaryKey();
      // The key stores the program's ToString text, so it has to match the text written into the
      // 2-character PROGRAM column for the row to be found.
      primaryKey["PROGRAM"] = program.ToString();
      primaryKey["CODE"] = code;
      return LoadRec(primaryKey);
      }
    }
  }
