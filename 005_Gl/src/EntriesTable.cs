/*
 * Defines the journal entries table "glentr": its columns, indexes, lookup grid layout and record
 * factory, and it upgrades old data when the schema moves to version 16. Rows sharing RCODE and
 * RCOUNT form one compound entry, and LINENO numbers the lines inside it. The primary key combines
 * all three columns. During a structure migration, onBeforeStructureMigration calls migrateLineNo,
 * which adds LINENO if it is absent and numbers every existing group's lines from 1, all inside
 * one transaction.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using EvriRio;
using EvriRio.DAL;
using EvriRio.Reports.Criteria;

namespace Gl
{
	/// <summary>
	/// Contains the entries of the database.
	/// </summary>
	public class EntriesTable : Table
	{
		/// <summary>
		/// Column names given here must match the names used by EntryRec's accessors and by the
		/// hand-written SQL in EntryRec.UpdateMyfDataOnly. The last two arguments of fields.Add are
		/// width and decimals, so 16, 2 gives money columns such as RCREDIT and RDEBIT two decimal
		/// places.
		/// </summary>
		public EntriesTable(DatabaseWithTables database) : base(database)
		{
			name = "glentr";
			caption = "Εγγραφές Λογιστικής";

			fields.Add("RCODE"       , ""                               , FieldType.String, 4, 0);
			fields.Add("RCOUNT"      , "Αρ. εγγρ. ανά κωδικό εγγραφής"  , FieldType.Numeric,  8, 0);
			fields.Add("LINENO"      , ""                               , FieldType.Numeric,  3, 0);
			fields.Add("PERMJRN"     , "Οριστικό ημερολόγιο"            , FieldType.String, 4, 0);
			fields.Add("PERMNUM"     , "Οριστικός αριθμός στο ημερολόγιο", FieldType.Numeric,  8, 0);
			fields.Add("TEMPNUM"     , "Πεδίο προσωρινού αριθμού"       , FieldType.Numeric,  8, 0);
			fields.Add("RDATE"       , ""                               , FieldType.Date, 8, 0);
			fields.Add("RLOGCODE"    , ""                               , FieldType.String,15, 0);
			fields.Add("RLOGDESC"    , ""                               , FieldType.String,100,0);
			fields.Add("RCREDIT"     , ""                               , FieldType.Numeric, 16, 2);
			fields.Add("RDEBIT"      , ""                               , FieldType.Numeric, 16, 2);
			fields.Add("RDESC"       , ""                               , FieldType.String,100,0);
			fields.Add("RREM"        , ""                               , FieldType.String,100,0);
			fields.Add("RPARAST"     , ""                               , FieldType.String,100,0);
			fields.Add("WINFLAG"     , ""                               , FieldType.String, 1, 0);
			fields.Add("PRNFLAG"     , ""                               , FieldType.String, 1, 0);
			fields.Add("PMF"         , ""                               , FieldType.String, 10,0);
			fields.Add("SYGGCODE"    , "Λογ/σμός συγκεντρωτικών"        , FieldType.String,15, 0);
			fields.Add("SYGGDESC"    , "Λογ/σμός συγκεντρωτικών"        , FieldType.String,100,0);
			fields.Add("ARTIM"       , "Αριθμός τιμολογίων"             , FieldType.Numeric,  8, 0);
			fields.Add("ARPIS"       , "Αριθμός πιστωτικών"             , FieldType.Numeric,  8, 0);
			fields.Add("AJXR"        , "Αξία τιμολογίων"                , FieldType.Numeric, 16, 2);
			fields.Add("AJPI"        , "Αξία πιστωτικών"                , FieldType.Numeric, 16, 2);
			fields.Add("ARAJFLAG"    , ""                               , FieldType.Numeric,  1, 0);

			// These MYF columns are read through EntryRec's Myf properties, and
			// EntryRec.UpdateMyfDataOnly rewrites them in place for a whole entry.
			fields.Add("MYF_XONDR_PVL"   , "Συγκ/κές: Χονδρικές πωλήσεις"   , FieldType.String, 1    , 0  );
			fields.Add("MYF_LIAN_PVL"    , "Συγκ/κές: Λιανικές πωλήσεις"     , FieldType.String, 1    , 0  );
			fields.Add("MYF_XONDR_AGR"   , "Συγκ/κές: Χονδρικές αγορές"      , FieldType.String, 1    , 0  );
			fields.Add("MYF_OTHER_EXP"   , "Συγκ/κές: Λοιπές δαπάνες"        , FieldType.String, 1    , 0  );
			fields.Add("MYF_IS_REVERSE"  , "Συγκ/κές: αντίστροφη κίνηση"     , FieldType.String, 1    , 0  );
			fields.Add("MYF_AFM"         , "Συγκ/κές: ΑΦΜ"                   , FieldType.String, 10   , 0  );
			fields.Add("MYF_COMPANY"     , "Συγκ/κές: Επωνυμία"              , FieldType.String, 100  , 0  );
			fields.Add("MYF_KEPYO"       , "Συγκ/κές: ΚΕΠΥΟ Ν/Ο"            , FieldType.String, 1    , 0  );
			fields.Add("MYF_CASHREG"     , "Συγκ/κές: ταμειακή"              , FieldType.String, 20   , 0  );
			fields.Add("MYF_CLEAN_AMOUNT", "Συγκ/κές: καθαρή αξία"           , FieldType.Numeric,  15,   2  );
			fields.Add("MYF_VAT_AMOUNT"  , "Συγκ/κές: αξία ΦΠΑ"             , FieldType.Numeric,  15,   2  );
			fields.Add("MYF_TXNS_COUNT"  , "Συγκ/κές: πλήθος στοιχείων"      , FieldType.Numeric,   5,   0  );

			// The unique key makes LINENO distinguish the lines of one entry, so two lines with
			// the same RCODE, RCOUNT and LINENO conflict. k0 covers the entry-level pair that
			// migrateLineNo filters on.
			indexes.Add("pk",new string[] {"RCODE", "RCOUNT", "LINENO"},true);
			indexes.Add("k0", new string[] { "RCODE", "RCOUNT" }, false);
			indexes.Add("k1",	"PERMJRN",false);
			indexes.Add("k2",	"PERMNUM",false);
			indexes.Add("k3",	"RDATE",false);
			
			captionFieldNames = new string[] {"RCODE","TEMPNUM"};
			lookupColumns.Add(new QuarofenGridColumn("RCODE","Κωδ.Εγγρ.",8, -1));
			lookupColumns.Add(new QuarofenGridColumn("RCOUNT","A/A Εγγρ.",8, -1));
			lookupColumns.Add(new QuarofenGridColumn("PERMJRN","Κωδ.Ημερ.",8, -1));
			lookupColumns.Add(new QuarofenGridColumn("PERMNUM","Α/Α Ημερ.",8, -1));
			lookupColumns.Add(new QuarofenGridColumn("RDATE","Ημερομηνία",10, -1));
			lookupColumns.Add(new QuarofenGridColumn("RREM","Περιγραφή",20, -1));
			lookupColumns.Add(new QuarofenGridColumn("RPARAST","Παραστατικό",20, -1));
		
			// Sorting both key columns in descending order lists the newest entries first. The
			// filter shows only rows whose WINFLAG is '1', which is the value EntryRec.WinFlag
			// stores for true.
			lookupOrder = "RCODE DESC, RCOUNT DESC";
			lookupFilter = "WINFLAG = '1'";
		}

		/// <summary>
		/// Returning EntryRec means LoadMany in migrateLineNo fills EntryRec objects whose LineNo
		/// can be set.
		/// </summary>
		public override object Create() { return new EntryRec(this); }


		protected override void onBeforeStructureMigration(int existingVersion, int targetVersion)
		{
			base.onBeforeStructureMigration(existingVersion, targetVersion);
			// The base step runs first. The renumbering runs only when an upgrade crosses version
			// 16: 15 to 17 runs it, but 16 to 17 does not.
			if ((existingVersion < 16) && (targetVersion >= 16))
			{
				migrateLineNo();
			}
		}


		/// <summary>
		/// In wanted version 16, we added a field LINENO, to allow for iddividual deletion of inner entries of a compound entry.
		/// Manipulated compound entries will get their inner lines neatly numbered, but there are those lines saved before this version. 
		/// Here, we check if LINENO is available, in which case we migrate older entries. It is clear that we dont need to continue if it is already present.
		/// </summary>
		private void migrateLineNo()
		{
			// Returns early when the table has not been created yet or already has LINENO, so a
			// second run changes nothing.
			if (!TableExists())
				return;

			TableStructure ts = database.Driver.GetTableStructure(name);
			if (ts.ContainsField("LINENO"))
				return;

			database.Driver.BeginTransaction();
			database.Driver.AddColumn(name,new FieldStructure("LINENO",FieldType.Numeric,3,0), null);
			try
			{
				List<string> codes = new List<string>();
				List<int>    nums  = new List<int>();
				// Collects each distinct RCODE and RCOUNT pair into two parallel lists, where
				// index i of codes belongs with index i of nums.
				database.Driver.ExecuteQuery("SELECT RCODE,RCOUNT FROM " + name + " GROUP BY RCODE,RCOUNT",delegate(System.Data.IDataReader reader) 
				{ 
					codes.Add(reader.GetString(0));
					nums.Add(Cv.ToInteger(reader.GetValue(1)));
				});

				for (int i=0; i<codes.Count; ++i)
				{
					// The code is quoted through the driver's FormatString, and the count is
					// written as plain integer text.
					string query = "RCODE = " + database.Driver.FormatString(codes[i]) + " AND RCOUNT = " + nums[i];
					List<EntryRec> entries = new List<EntryRec>();
					LoadMany(query,null,null,entries);
					// Lines are numbered in the order LoadMany returns them. For example, a group
					// of three rows gets LINENO 1, 2 and 3.
					int counter = 1;
					foreach (EntryRec e in entries)
						e.LineNo = counter++;
					// The group's rows are deleted and then re-inserted from memory with their new
					// LineNo. Without the delete, each line would be stored twice.
					MassDelete(query);
					foreach (EntryRec e in entries)
						e.Insert();  // We cant avoid that since the whole entry is held in memory
				}
				// The commit comes only after every group is rewritten. Any exception during the
				// loop rolls back all groups and rethrows to the caller.
				database.Driver.CommitTransaction();
			}
			catch
			{
				database.Driver.RollbackTransaction();
				throw;
			}
		}
	}
}
