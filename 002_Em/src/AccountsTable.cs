/*
 * Defines the accounts table: its name, caption, columns, unique key on ACNTNO, lookup grid and
 * links from ACNTNO to four document tables. It makes AccountRec the record type it creates.
 * LoadRec and RecExists wrap the base key lookups for a single code, and RecExists backs the
 * duplicate check in AccountRec.onBeforeInsert. Before a structure migration, an older table and
 * key column are renamed in place so the current layout applies to existing data.
 */
using EvriRio;
using Em.Strategies;

namespace Em
{
	public class AccountsTable : Table
	{
		public AccountsTable(DatabaseWithTables database) : base(database)
		{
			name = "accounts";
			caption = "Λογαριασμοί";

			// Each relation ties another table's ACNTNO column to this table's code.
			relations.Add(new Relation("ecmast","eco","Οικονομικές κινήσεις","","ACNTNO"));
			relations.Add(new Relation("arcasr","eis","Εισπράξεις","","ACNTNO"));
			relations.Add(new Relation("apcass","plr","Πληρωμές","","ACNTNO"));
			relations.Add(new Relation("axmast","axm","Κινήσεις αξιογράφων","","ACNTNO"));

			// fields
			fields.Add("ACNTNO",		"Κωδικός",			FieldType.String,			10,		0);
			fields.Add("COMPANY",		"Επωνυμία",			FieldType.String,			100,	0);
			fields.Add("AFMCNT",		"Χώρα Α.Φ.Μ.",		FieldType.String,			3,		0);
			fields.Add("AFM",			"Α.Φ.Μ.",			FieldType.String,			20,		0);
			fields.Add("GLLINK",		"Δ.Ο.Υ.",			FieldType.String,			30,		0);
			fields.Add("COMMON_CODE",	"Κωδ. Ομαδοποίησης",FieldType.String,			10,		0);
			fields.Add("STATCODE",		"Προθ.Λογιστικής",	FieldType.String,			15,		0);
			fields.Add("BRIDGECODE",	"Κωδ.Γέφυρας",		FieldType.String,			15,		0);
			fields.Add("ADDRESS1",		"Διεύθυνση 1",		FieldType.String,			100,	0);
			fields.Add("ADDRESS2",		"Διεύθυνση 2",		FieldType.String,			100,	0);
			fields.Add("CITY",			"Πόλη",				FieldType.String,			30,		0);
			fields.Add("ZIP",			"T.K.",				FieldType.String,			10,		0);
			fields.Add("CONTACT1",		"Επικοινωνία",		FieldType.String,			100,	0);
			fields.Add("CONTACT2",		"Επικοινωνία",		FieldType.String,			100,	0);
			fields.Add("TITLE",			"Υπεύθυνος",		FieldType.String,			100,	0);
			fields.Add("PHONE1",		"Τηλέφωνο 1",		FieldType.String,			15,		0);
			fields.Add("PHONE2",		"Τηλέφωνο 2",		FieldType.String,			15,		0);
			fields.Add("FAX",			"Fax",				FieldType.String,			15,		0);
			fields.Add("NOTES",			"",					FieldType.String,			65536,	0);
			fields.Add("BLOCKED",		"Μπλοκαρισμένος",	FieldType.String,			1,		0);
			fields.Add("BANKCODE",		"Κωδ. Τράπεζας",	FieldType.String,			4,		0);
			fields.Add("IBAN",			"IBAN",				FieldType.String,			100,	0);
			// Amount columns are numeric with 15 digits and 2 decimals, and AccountRec reads them
			// as decimal.
			fields.Add("APXREVSH",		"Χρέωση απογραφής",	FieldType.Numeric,			15,		2);
			fields.Add("APPISTVSH",		"Πίστωση απογραφής",FieldType.Numeric,			15,		2);
			fields.Add("YTDXR",			"Χρέωση χρήσης",	FieldType.Numeric,			15,		2);
			fields.Add("YTDPI",			"Πίστωση χρήσης",	FieldType.Numeric,			15,		2);
			fields.Add("YPOLOIPO",		"Υπόλοιπο",			FieldType.Numeric,			15,		2);
			fields.Add("YPOLOIPA",		"",					FieldType.String,			360,	0);
			CustomFieldsStrategy.AddCustomFieldsToTable(this,4,2,2);

			// The unique key on ACNTNO alone means one code identifies exactly one account, while
			// k1 allows repeated company names.
			indexes.Add("pk",new string[]{"ACNTNO"},true);
			indexes.Add("k1","COMPANY",false);
			
			captionFieldNames = new string[]{"COMPANY"};

			lookupColumns.Add(new QuarofenGridColumn("ACNTNO","Κωδικός",    15));
			lookupColumns.Add(new QuarofenGridColumn("COMPANY","Επωνυμία",  35));
			lookupColumns.Add(new QuarofenGridColumn("AFM","Α.Φ.Μ.",        12));
			// The balance is shown with 2 decimals, right-aligned, and lookups list accounts
			// ordered by COMPANY.
			lookupColumns.Add(new QuarofenGridColumn("YPOLOIPO","Υπόλοιπο", 15,2,System.Windows.Forms.HorizontalAlignment.Right));
			lookupOrder = "COMPANY";
		}

		/// <summary>
		/// Records loaded from this table come back as AccountRec, and the casts in LoadRec depend
		/// on that.
		/// </summary>
		public override object Create()
		{
			return new AccountRec(this);
		}

		public AccountRec LoadRec(string acntNo)
		{
			PrimaryKey pk = new PrimaryKey();
			pk["ACNTNO"] = acntNo;
			return (AccountRec)base.LoadRec(pk);
		}

		public bool RecExists(string acntNo)
		{
			PrimaryKey key = new PrimaryKey();
			key["ACNTNO"] = acntNo;
			return base.RecExists(key);
		}

		protected override void onBeforeStructureMigration(int existingVersion, int targetVersion)
		{
			// A legacy axpers table is renamed to the current structure only when accounts does
			// not yet exist. The column check runs after that, so a table renamed just now still
			// gets PERSNO renamed to ACNTNO in the same pass.
			if(!database.Driver.TableExists(name) && database.Driver.TableExists("axpers"))
			{
				// change table name
				database.Driver.RenameTable("axpers",GetStructure());
			}
			if(database.Driver.TableExists(name) && database.Driver.GetTableStructure(name).ContainsField("PERSNO"))
			{
				// change field name
				database.Driver.RenameColumn(name,"PERSNO","ACNTNO");
			}
		}
	}
}
