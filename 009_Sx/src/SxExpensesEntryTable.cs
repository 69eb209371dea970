/*
 * Expense entry storage. ExpensesEntryTable defines the recout table of expense documents, each
 * keyed by document code, series and number, with eight amount/category/VAT-code/VAT slots and
 * stored totals. ExpensesEntryRec maps the vendor number onto EntryBaseRec's PersonNo slot, points
 * category lookups at the expense categories, and also copies VPNUM when a template is applied.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Sx
{
	//=============================================================================================
	public class ExpensesEntryRec : EntryBaseRec
	{
		//-----------------------------------------------------------------------------
		public ExpensesEntryRec(Table table) : base(table)
		{
			Clear();
		}

		//--------------------------------------------------------------------------
		public override Sxtabl.Pin CategoriesPinValue
		{
			get { return Sxtabl.Pin.ExpenseCategories; }
		}

		//-----------------------------------------------------------------------------
		public string VendNo
		{
			get { return strField("VENDNO"); }
			set { setField("VENDNO", value); }
		}

		//-----------------------------------------------------------------------------
		public override string PersonNo
		{
			// PersonNo is an alias for VENDNO, so code written against EntryBaseRec reads and
			// writes the vendor number.
			get { return VendNo; }
			set { VendNo = value; }
		}

		//-----------------------------------------------------------------------------
		public string VpNum
		{
			get { return strField("VPNUM"); }
			set { setField("VPNUM", value); }
		}

		//--------------------------------------------------------------------------
		public override void ApplyTemplate(EntryTemplateRec templateRec)
		{
			// The base call copies the shared template fields first. VpNum is added here because
			// IncomesEntryRec has no such field.
			base.ApplyTemplate(templateRec);
			VpNum = templateRec.VpNum;
		}
	}

	//=============================================================================================
	public class ExpensesEntryTable : Table
	{
		//-----------------------------------------------------------------------------
		public ExpensesEntryTable(DatabaseWithTables database)
			:
			base(database)
		{
			name = "recout";
			caption = "Εγγραφές Εξόδων";

			fields.Add("INVCODE"  , "Παρ/κό", FieldType.String, 4);
			fields.Add("SEIRA"   , "Σειρά", FieldType.Numeric, 2);
			fields.Add("INVNO"   , "Αριθμός", FieldType.String, 16);
			fields.Add("INVDTE"   , "Ημ/νία", FieldType.Date, 10);
			// VENDNO is 20 characters here while a template's PERSNO is 10, so a template can only
			// supply vendor numbers of up to ten characters.
			fields.Add("VENDNO"   , "Προμηθευτής", FieldType.String, 20);
			fields.Add("COMPANY" , "Επωνυμία", FieldType.String, 100);
			fields.Add("VPNUM"   , "Α/Α Προμ", FieldType.String, 20);
			fields.Add("TXNS_COUNT", "Πλήθος στοιχείων", FieldType.Numeric, 8);
			fields.Add("CASHREG", "Ταμειακή", FieldType.String, 15);

			// The slot layout (SUB, CATEGORY, TAXCODE, TAX, 1 to 8) is the same as in
			// EntryTemplatesTable, so templates map onto entries slot for slot.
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

			fields.Add("EPSUB" , "Σύνολο Καθ. Αξίας", FieldType.Numeric, 15, 2);
			fields.Add("EPTAX" , "Σύνολο αξίας ΦΠΑ", FieldType.Numeric, 15, 2);
			// Besides EPSUB, EPTAX and INVAMT, the entry keeps further sub/tax total pairs (KENA,
			// PARAKRAT, MYF) that EntryTemplatesTable does not have.
			fields.Add("KENA_SUB" , "Σύνολο Κ.Α. Κενών", FieldType.Numeric, 15, 2);
			fields.Add("KENA_TAX" , "Σύνολο ΦΠΑ. Κενών", FieldType.Numeric, 15, 2);
			fields.Add("PARAKRAT_SUB" , "Σύνολο Κ.Α. παρακρατήσεων", FieldType.Numeric, 15, 2);
			fields.Add("PARAKRAT_TAX" , "Σύνολο ΦΠΑ. παρακρατήσεων", FieldType.Numeric, 15, 2);
			fields.Add("INVAMT", "Σύνολο εγγραφής", FieldType.Numeric, 15, 2);
			fields.Add("MYF_SUB" , "Καθ. αξία για Συγκεντρωτικές", FieldType.Numeric, 15, 2);
			fields.Add("MYF_TAX" , "Αξία ΦΠΑ για Συγκεντρωτικές", FieldType.Numeric, 15, 2);

			// The unique key is composite, so the same INVNO may repeat under a different INVCODE
			// or SEIRA.
			indexes.Add("pk", new string[] { "INVCODE", "SEIRA", "INVNO" }, true);
			indexes.Add("k1", "INVDTE", false);
			indexes.Add("k2", "VENDNO", false);

			captionFieldNames = new string[] { "INVCODE", "SEIRA", "INVNO" };
			lookupColumns.Add(new QuarofenGridColumn("INVCODE", "Παρ", 4, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("INVDTE", "Ημ/νία", 10, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("VENDNO", "Προμηθευτής", 10, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("COMPANY", "Επωνυμία", 35, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("SEIRA", "Σ", 2, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 16, -1, HorizontalAlignment.Right, null));
			// The lookup lists the newest documents first.
			lookupOrder = "INVDTE DESC";
		}

		//-----------------------------------------------------------------------------
		public override object Create()
		{
			return new ExpensesEntryRec(this);
		}
	}
}
