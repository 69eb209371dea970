/*
 * Stores reusable entry templates. EntryTemplatesTable defines the entryTemplates table, keyed by
 * CODE, with header fields much like those of ExpensesEntryTable plus eight numbered slots of
 * amount, category, VAT code and VAT. EntryTemplateRec gives typed access to these fields.
 * FieldsToLines turns filled slots into line models for editing, adding each line's VAT rate,
 * total and category title from the owning SxDatabase. LinesToFields writes edited lines back into
 * the slots in order and recomputes the stored totals. DOMAIN decides which category sub-table
 * supplies the titles.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using Em;

namespace Sx
{
	//=============================================================================================
	public class EntryTemplateRec : Record
	{
		//-----------------------------------------------------------------------------
		public EntryTemplateRec(Table table)
			: base(table)
		{
			Clear();
		}

		//-----------------------------------------------------------------------------
		public string Domain
		{
			get { return strField("DOMAIN"); }
			set { setField("DOMAIN", value); }
		}

		//-----------------------------------------------------------------------------
		public string Code
		{
			get { return strField("CODE"); }
			set { setField("CODE", value); }
		}

		//-----------------------------------------------------------------------------
		public string Description
		{
			get { return strField("DESCRIP"); }
			set { setField("DESCRIP", value); }
		}

		//-----------------------------------------------------------------------------
		public string InvCode
		{
			get { return strField("INVCODE"); }
			set { setField("INVCODE", value); }
		}

		//-----------------------------------------------------------------------------
		public int Seira
		{
			get { return intField("SEIRA"); }
			set { setField("SEIRA", value); }
		}

		//-----------------------------------------------------------------------------
		public string InvNo
		{
			get { return strField("INVNO"); }
			set { setField("INVNO", value); }
		}

		//-----------------------------------------------------------------------------
		public string VpNum
		{
			get { return strField("VPNUM"); }
			set { setField("VPNUM", value); }
		}

		//-----------------------------------------------------------------------------
		public DateTime InvDate
		{
			get { return dateField("INVDTE"); }
			set { setField("INVDTE", value); }
		}

		//-----------------------------------------------------------------------------
		public string PersonNo
		{
			get { return strField("PERSNO"); }
			set { setField("PERSNO", value); }
		}

		//-----------------------------------------------------------------------------
		public string Company
		{
			get { return strField("COMPANY"); }
			set { setField("COMPANY", value); }
		}

		//-----------------------------------------------------------------------------
		public int TxnsCount
		{
			get { return intField("TXNS_COUNT"); }
			set { setField("TXNS_COUNT", value); }
		}

		//-----------------------------------------------------------------------------
		public string CashRegister
		{
			get { return strField("CASHREG"); }
			set { setField("CASHREG", value); }
		}

		//-----------------------------------------------------------------------------
		public decimal SubGet(int num_one_based)
		{
			// Slot numbers run from 1 to 8, matching SUB1..SUB8. The field name is built by
			// appending the number, so 0 or 9 names a field the table never defines.
			return decField("SUB" + num_one_based);
		}

		//-----------------------------------------------------------------------------
		public void SubSet(int num_one_based, decimal value)
		{
			setField("SUB" + num_one_based, value);
		}

		//-----------------------------------------------------------------------------
		public string TaxCodeGet(int num_one_based)
		{
			// Same 1-to-8 numbering as SubGet. TAXCODE fields hold a single character.
			return strField("TAXCODE" + num_one_based);
		}

		//-----------------------------------------------------------------------------
		public void TaxCodeSet(int num_one_based, string value)
		{
			setField("TAXCODE" + num_one_based, value);
		}

		//-----------------------------------------------------------------------------
		public decimal TaxGet(int num_one_based)
		{
			return decField("TAX" + num_one_based);
		}

		//-----------------------------------------------------------------------------
		public void TaxSet(int num_one_based, decimal value)
		{
			setField("TAX" + num_one_based, value);
		}

		//-----------------------------------------------------------------------------
		public string CategoryGet(int num_one_based)
		{
			return strField("CATEGORY" + num_one_based);
		}

		//-----------------------------------------------------------------------------
		public void CategorySet(int num_one_based, string value)
		{
			setField("CATEGORY" + num_one_based, value);
		}

		//-----------------------------------------------------------------------------
		public decimal EpSub
		{
			get { return decField("EPSUB"); }
			set { setField("EPSUB", value); }
		}

		//-----------------------------------------------------------------------------
		public decimal EpTax
		{
			get { return decField("EPTAX"); }
			set { setField("EPTAX", value); }
		}

		//-----------------------------------------------------------------------------
		public decimal InvoiceAmount
		{
			// LinesToFields keeps this equal to EpSub + EpTax. Setting it directly does not change
			// the other totals.
			get { return decField("INVAMT"); }
			set { setField("INVAMT", value); }
		}

		//-----------------------------------------------------------------------------
		public void FieldsToLines(ModelList lines)
		{
			// The cast ties this method to tables owned by an SxDatabase. Any other database type
			// throws InvalidCastException.
			SxDatabase database = (SxDatabase)Table.Database;
			// Any lines the caller already had in the list are discarded.
			lines.Clear();

			for (int i = 1; i <= 8; i++)
			{
				decimal sub = SubGet(i);
				string taxcode = TaxCodeGet(i);
				decimal tax = TaxGet(i);
				string category = CategoryGet(i);
				// The rate comes from the VatCategories cache, which ReloadVatCategories filled
				// when the database opened.
				decimal tax_pc = database.VatCategories.GetPercentageOrZero(taxcode);
				// A Domain of exactly "ESO" selects revenue categories. Any other value, including
				// empty, uses the expense categories.
				SubTable sub_table = Domain == "ESO" ? (SubTable)database.Sxtabl.RevenueCategories : (SubTable)database.Sxtabl.ExpenseCategories;
				string cat_title = sub_table.GetDescription(category);

				// A slot becomes a line only if it has a category or a tax code. Empty slots in
				// between disappear, so after a round trip through LinesToFields the remaining
				// slots close up (slot 3 can become slot 2). A slot with amounts but neither code
				// is dropped as well.
				if (category.Length > 0 || taxcode.Length > 0)
				{
					IModel line = new ModelBase();
					line["SUB"] = sub;
					line["TAXCODE"] = taxcode;
					line["TAX"] = tax;
					line["TAX_PC"] = tax_pc;
					// TOTAL, TAX_PC and CAT_TITLE are display values only; LinesToFields reads
					// none of them back.
					line["TOTAL"] = sub + tax;
					line["CATEGORY"] = category;
					line["CAT_TITLE"] = cat_title;
					lines.Add(line);
				}
			}
		}

		//-----------------------------------------------------------------------------
		public void LinesToFields(ModelList lines)
		{
			// More than eight lines throw before any field is written, so the record is left
			// unchanged.
			if (lines.Count > 8)
			{
				throw new Exception("Cannot store more than 8 subtotals in an invoice");
			}

			// First clear all slots
			//-----------------
			for (int i = 1; i <= 8; i++)
			{
				SubSet(i, 0);
				TaxCodeSet(i, string.Empty);
				TaxSet(i, 0);
				CategorySet(i, string.Empty);
			}

			// Now set the slots that do exist
			//-----------------
			for (int i = 0; i < lines.Count; i++)
			{
				IModel line = lines[i];

				// Cv converts the untyped line values. Lines built by FieldsToLines already hold
				// these types.
				decimal sub = Cv.ToDecimal(line["SUB"]);
				string taxcode = Cv.ToString(line["TAXCODE"]);
				decimal tax = Cv.ToDecimal(line["TAX"]);
				string category = Cv.ToString(line["CATEGORY"]);

				// Line i is stored in slot i + 1, so lines fill the slots from 1 with no gaps.
				SubSet(i + 1, sub);
				TaxCodeSet(i + 1, taxcode);
				TaxSet(i + 1, tax);
				CategorySet(i + 1, category);
			}

			// Calculate grand totals
			//-----------------
			EpSub = 0;
			EpTax = 0;

			for (int i = 1; i <= 8; i++)
			{
				EpSub += SubGet(i);
				EpTax += TaxGet(i);
			}

			InvoiceAmount = EpSub + EpTax;
		}
	}

	//=============================================================================================
	public class EntryTemplatesTable : Table
	{
		//-----------------------------------------------------------------------------
		public EntryTemplatesTable(DatabaseWithTables database)
			:
			base(database)
		{
			name = "entryTemplates";
			caption = "Πρότυπα εγγραφών";

			// DOMAIN is three characters, enough for the "ESO" value that FieldsToLines tests.
			fields.Add("DOMAIN", "Τύπος", FieldType.String, 3);
			fields.Add("CODE"  , "Κωδικός", FieldType.String, 10);
			fields.Add("DESCRIP"  , "Περιγραφή", FieldType.String, 100);
			fields.Add("INVCODE"  , "Παρ/κό", FieldType.String, 4);
			fields.Add("SEIRA"   , "Σειρά", FieldType.Numeric, 2);
			fields.Add("INVNO"   , "Αριθμός", FieldType.String, 16);
			fields.Add("INVDTE"  , "Ημ/νία", FieldType.Date, 10);
			fields.Add("PERSNO"  , "Συμβαλλόμενος", FieldType.String, 10);
			fields.Add("COMPANY" , "Επωνυμία", FieldType.String, 100);
			fields.Add("VPNUM"   , "Α/Α Προμ", FieldType.String, 16);
			fields.Add("TXNS_COUNT", "Πλήθος στοιχείων", FieldType.Numeric, 8);
			fields.Add("CASHREG", "Ταμειακή", FieldType.String, 15);

			// Eight numbered copies of each slot field. The 8 here has to agree with the loops and
			// the limit in EntryTemplateRec.
			for (int i = 1; i <= 8; i++)
			{
				fields.Add("SUB" + i, "", FieldType.Numeric, 15, 2);
			}

			for (int i = 1; i <= 8; i++)
			{
				fields.Add("CATEGORY" + i, "", FieldType.String, 4);
			}

			for (int i = 1; i <= 8; i++)
			{
				fields.Add("TAXCODE" + i, "", FieldType.String, 1);
			}

			for (int i = 1; i <= 8; i++)
			{
				fields.Add("TAX" + i, "", FieldType.Numeric, 15, 2);
			}

			fields.Add("EPSUB", "", FieldType.Numeric, 15, 2);
			fields.Add("EPTAX", "", FieldType.Numeric, 15, 2);
			fields.Add("INVAMT", "", FieldType.Numeric, 15, 2);

			// CODE alone is the unique key, so a code cannot repeat even across different domains.
			indexes.Add("pk", new string[] { "CODE" }, true);
			indexes.Add("k1", "DOMAIN", false);
			indexes.Add("k2", "DESCRIP", false);

			captionFieldNames = new string[] { "DESCRIP" };
			lookupColumns.Add(new QuarofenGridColumn("CODE", "Κωδικός", 10, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("DESCRIP", "Περιγραφή", 30, -1, HorizontalAlignment.Left, null));
			// The lookup is sorted by description, with CODE breaking ties between equal
			// descriptions.
			lookupOrder = "DESCRIP, CODE";
		}

		//-----------------------------------------------------------------------------
		public override object Create()
		{
			// Produces the typed record for this table, with its numbered-slot accessors.
			return new EntryTemplateRec(this);
		}
	}
}
