/*
 * Writes one database table to a StreamWriter, either as CSV or as SQL statements that recreate
 * it. Each export first reads the table's structure from the driver, then runs SELECT * and
 * handles every row in a callback. The callback loads the row into a ModelBase, formats each
 * column by its declared type into a shared StringBuilder and writes one line. CSV export reports
 * progress per row and collects warnings for strings longer than their declared length, readable
 * through Warnings. The caller owns the writer, and this code neither flushes nor closes it.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using EvriRio.DAL;

namespace EvriRio.Backup {
  public class TableExporter {
    private DatabaseDriver sql;
    private string tableName;
    private TableStructure tableStruct;
    private StreamWriter writer;
    /// <summary>
    /// Counts rows for the progress messages, starting at 1.
    /// </summary>
    private int recNo = 1;
    private StringBuilder sb;
    private StringBuilder warnings = new StringBuilder();
    private ProgressHandler progressHandler;

    /// <summary>
    /// Separator, enclosure and escape characters; the constructor sets them to comma, double quote
    /// and backslash.
    /// </summary>
    char fieldsSeparatedBy,
      fieldsEnclosedBy,
      fieldsEscapedBy;

    public TableExporter(DatabaseDriver sql, string tableName, StreamWriter writer, ProgressHandler progressHandler) {
      this.sql = sql;
      this.tableName = tableName;
      this.writer = writer;
      this.progressHandler = progressHandler;

      fieldsSeparatedBy = ',';
      fieldsEnclosedBy = '"';
      fieldsEscapedBy = '\\';
    }

    public string Warnings {
      get { return warnings.ToString(); }
    }

    private static string quoteName(string name) {
      return "`" + (name ?? string.Empty).Replace("`", "``") + "`";
    }

    public void ExportCSV() {
      // tableStruct must be set before the header and row callbacks run, since both loop over its
      // Fields.
      tableStruct = sql.GetTableStructure(tableName);

      sb = new StringBuilder();

      exportFieldNamesCsv();
      sql.ExecuteQuery("SELECT * FROM " + quoteName(tableName), exportRowCsv);
    }

    private void exportFieldNamesCsv() {
      progressHandler("ονόματα πεδίων", 0);

      sb.Length = 0;

      for (int k = 0; k < tableStruct.Fields.Count; k++) {
        FieldStructure field = tableStruct.Fields[k];

        // For fields id and name the header line is "id", "name": each name in double quotes,
        // separated by a comma and a space.
        sb.Append('"');
        sb.Append(field.Name);
        sb.Append('"');

        if (k < tableStruct.Fields.Count - 1)
          sb.Append(fieldsSeparatedBy + " ");
      }

      writer.WriteLine(sb.ToString());
    }

    private void exportRowCsv(IDataReader reader) {
      // The progress text is Greek for "record" followed by the running count, so rows are
      // reported as 1, 2, 3 and so on, each with a value of 0.
      progressHandler("εγγραφή " + recNo, 0);
      recNo++;

      ModelBase row = new ModelBase();
      row.LoadFromReader(reader);

      sb.Length = 0;

      for (int k = 0; k < tableStruct.Fields.Count; k++) {
        FieldStructure field = tableStruct.Fields[k];

        object fieldValue = row[field.Name];
        string s = valueToCsv(fieldValue, field.Type);

        if (field.Type == FieldType.String) {
          string x = Cv.ToString(fieldValue);
          // The check only records a warning; the full value is still written to the line below.
          if (x.Length > field.Len) {
            string warning = "TableExporter: exporting table " + tableName + ", field " + field.Name + ", value \"" + x + "\" is longer than available " + field.Len + " characters";
            QuarofenLog.Warning(warning);
            warnings.Append("Πεδίο " + field.Name + " η τιμή \"" + x + "\" ξεπερνά τους διαθέσιμους " + field.Len + " χαρακτήρες\r\n");
          }
        }

        sb.Append(s);

        if (k < tableStruct.Fields.Count - 1)
          sb.Append(fieldsSeparatedBy + " ");
      }

      writer.WriteLine(sb.ToString());
    }

    /// <summary>
    /// A null value becomes the bare word null. Strings and blobs are escaped and enclosed, dates
    /// become yyyy-MM-dd with DateTime.MinValue written as 0000-00-00, and numerics are left
    /// unenclosed. Any other type returns null, which StringBuilder.Append adds as nothing.
    /// </summary>
    private string valueToCsv(object data, FieldType type) {
      if (data == null)
        return "null";

      switch (type) {
        case FieldType.String:
        case FieldType.Blob:
          string x = Cv.ToString(data);
          // The escape character is doubled first so that escapes added by the later replacements
          // are not doubled again. For example, a"b\ becomes "a\"b\\" once enclosed.
          x = x.Replace(fieldsEscapedBy.ToString(), fieldsEscapedBy.ToString() + fieldsEscapedBy);
          x = x.Replace(fieldsEnclosedBy.ToString(), fieldsEscapedBy.ToString() + fieldsEnclosedBy);
          x = x.Replace("\r", fieldsEscapedBy + "r");
          x = x.Replace("\n", fieldsEscapedBy + "n");
          x = x.Replace("\0", fieldsEscapedBy + "0");
          return fieldsEnclosedBy + x + fieldsEnclosedBy;

        case FieldType.Date:
          DateTime date = Cv.ToDateTime(data);
          string sDate;
          if (date == DateTime.MinValue)
            sDate = "0000-00-00";
          else
            sDate = date.ToString("yyyy-MM-dd");
          return fieldsEnclosedBy + sDate + fieldsEnclosedBy;

        case FieldType.Numeric:
          return Cv.ToString(Cv.ToDecimal(data), -1, "", ".");
      }

      return null;
    }

    public void ExportSQL() {
      tableStruct = sql.GetTableStructure(tableName);
      sb = new StringBuilder();

      // The output drops and recreates the table before its INSERTs, so replaying it replaces any
      // existing table with that name.
      writer.WriteLine("DROP TABLE IF EXISTS `" + tableName + "`;");
      writer.WriteLine(string.Empty);

      string sTable = sql.GetCreateTable(tableStruct);
      writer.WriteLine(sTable + ";");
      writer.WriteLine(string.Empty);

      sql.ExecuteQuery("SELECT * FROM " + quoteName(tableName), exportRowSql);

      writer.WriteLine(string.Empty);
    }

    private void exportRowSql(IDataReader reader) {
      ModelBase row = new ModelBase();
      row.LoadFromReader(reader);

      sb.Length = 0;

      sb.Append("INSERT INTO `" + tableName + "` (");

      for (int k = 0; k < tableStruct.Fields.Count; k++) {
        sb.Append("`");
        sb.Append(tableStruct.Fields[k].Name);
        sb.Append("`");

        if (k < tableStruct.Fields.Count - 1)
          sb.Append(", ");
      }

      sb.Append(") VALUES (");

      for (int k = 0; k < tableStruct.Fields.Count; k++) {
        FieldStructure field = tableStruct.Fields[k];
        object fieldValue = row[field.Name];

        // A null value is written as SQL null. Numbers and dates are formatted by the driver, and
        // every other type, blobs included, takes the string branch.
        if (fieldValue == null) {
          sb.Append("null");
        } else if (field.Type == FieldType.Numeric) {
          sb.Append(sql.FormatDecimal(Cv.ToDecimal(fieldValue)));
        } else if (field.Type == FieldType.Date) {
          sb.Append(sql.FormatDate(Cv.ToDateTime(fieldValue)));
        } else {
          // Backslashes are escaped first so the \r and \n escapes added next keep a single
          // backslash. For example, it's\ becomes it''s\\ before FormatString.
          string str = Cv.ToString(fieldValue);
          str = str.Replace("\\", "\\\\");
          str = str.Replace("\r", "\\r");
          str = str.Replace("\n", "\\n");
          str = str.Replace("'", "''");
          sb.Append(sql.FormatString(str));
        }

        if (k < tableStruct.Fields.Count - 1)
          sb.Append(", ");
      }

      sb.Append(");");
      writer.WriteLine(sb.ToString());
    }
  }
}
