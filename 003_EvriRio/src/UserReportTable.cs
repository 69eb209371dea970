/*
 * Defines the user reports table: its fields, a unique key on PROGRAM plus CODE, and lookup by
 * caption. It creates UserReportRec records. LoadRec and RecExists build the key from the program
 * name upper-cased. After a structure migration, rows without a PROGRAM value are assigned 'EM'.
 */
using System;
using System.Windows.Forms;

namespace EvriRio
{
	public class UserReportTable : Table
	{
		public UserReportTable(DatabaseWithTables database) : base(database)
		{
			name = "userReports";
			caption = "Αναφορές χρήστη";
			// PROGRAM holds a QuarofenProgram name, so reports of different programs may share the
			// same CODE.
			fields.Add("PROGRAM", "Πρόγραμμα", FieldType.String, 3);
			fields.Add("CODE", "Κωδικός", FieldType.String, 10);
			fields.Add("CAPTION", "Τίτλος", FieldType.String, 100);
			fields.Add("IN_MENU", "Εμφάνιση στο μενού", FieldType.Numeric, 1);
			fields.Add("CONTENT", "Περιεχόμενο", FieldType.Blob, 1048576);
			// The key is unique, so one CODE may repeat across programs but never within one
			// program.
			indexes.Add("pk", new string[] { "PROGRAM", "CODE" }, true);

			captionFieldNames = new string[] { "CAPTION" };
			lookupColumns.Add(new QuarofenGridColumn("CODE", "Κωδικός", 10));
			lookupColumns.Add(new QuarofenGridColumn("CAPTION", "Τίτλος", 30));
			lookupOrder = "CAPTION";
		}
		/// <summary>
		/// Lets the base table produce typed UserReportRec objects for this table's rows.
		/// </summary>
		public override object Create()
		{
			return new UserReportRec(this);
		}
		public UserReportRec LoadRec(QuarofenProgram program, string code)
		{
			PrimaryKey pk = new PrimaryKey();
			// Upper-cased so that keys match stored values such as the 'EM' written by the
			// migration below.
			pk["PROGRAM"] = program.ToString().ToUpper();
			pk["CODE"] = code;
			return (UserReportRec)LoadRec(pk);
		}
		public bool RecExists(QuarofenProgram program, string code)
		{
			PrimaryKey pk = new PrimaryKey();
			pk["PROGRAM"] = program.ToString().ToUpper();
			pk["CODE"] = code;
			return RecExists(pk);
		}
		protected override void onAfterStructureMigration(int existingVersion, int targetVersion)
		{
			base.onAfterStructureMigration(existingVersion, targetVersion);
			// Rows with an empty or null PROGRAM are set to 'EM', so they receive a value for the
			// PROGRAM part of the key.
			MassUpdate("PROGRAM = 'EM'", "(PROGRAM = '' OR PROGRAM IS NULL)");
		}
	}
}
