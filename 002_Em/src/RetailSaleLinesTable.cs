/*
 * Describes the retail_sale_lines table, one row per line of a retail receipt, keyed by register,
 * receipt number and line number. Each line names an item, its colour, size and third dimension, a
 * tax category, a gross unit price, a quantity, a discount percent and amount, and a gross line
 * value. The constructor fills the inherited relation, foreign-reference, field, index and lookup
 * lists. The typed LoadRec and RecExists build a three-column PrimaryKey.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
	// Table definition: retailSaleLines, Γραμμές πώλησης λιανικής
	public class RetailSaleLinesTable : Table
	{
		public RetailSaleLinesTable(DatabaseWithTables database) : base(database)
		{
			name = "retail_sale_lines";
			caption = "Γραμμές πώλησης λιανικής";
			// The link to the receipt header needs both REGNO and INVNO, so the Relation is built
			// first and gets its two links before being registered; the single-link constructor
			// used for the register and the item cannot express this.
			Relation relation = new Relation("retail_sales", "sale", "Παραστατικό", "");
			relation.Links.Add("REGNO");
			relation.Links.Add("INVNO");
			relations.Add(relation);
			relations.Add(new Relation("retail_registers", "register", "Μηχανή", "", "REGNO"));
			// Joins each line to its item in arinvt through the ITEM column.
			relations.Add(new Relation("arinvt", "item", "Είδος", "", "ITEM"));

			// Registers ITEM as a reference to ItemRec, with a different second flag from the
			// REGNO references set up in retail_registers.
			foreignReferences.Add(new ForeignReference(this, typeof(ItemRec), "ITEM", false, true));

			fields.Add("REGNO", "Αρ. ταμειακής", FieldType.String, 20, 0);
			fields.Add("INVNO", "Αρ. απόδειξης", FieldType.Numeric, 12, 0);
			fields.Add("LINENO", "Αρ. γραμμής", FieldType.Numeric, 4, 0);
			fields.Add("ITEM", "Κωδ.Είδους", FieldType.String, 32, 0);
			fields.Add("DESCRIP", "Περιγραφή", FieldType.String, 250, 0);
			fields.Add("DIM_COLOR", "Χρώμα", FieldType.String, 4, 0);
			fields.Add("DIM_SIZE", "Μέγεθος", FieldType.String, 4, 0);
			fields.Add("DIM_3D", "3η διάσταση", FieldType.String, 4, 0);
			fields.Add("TAXCODE", "Κατηγ. ΦΠΑ", FieldType.String, 1, 0);
			// Prices are kept with four decimals, quantity with three and both discount fields
			// with eight, finer than the two-decimal totals in retail_sales.
			fields.Add("MIXED_UNIT_PRICE", "Μεικτή τιμή μονάδας", FieldType.Numeric, 15, 4);
			fields.Add("QTY", "Ποσότητα", FieldType.Numeric, 15, 3);
			fields.Add("DISC", "Εκπτωση %", FieldType.Numeric, 11, 8);
			fields.Add("DISCAMT", "Εκπτωση ποσό", FieldType.Numeric, 11, 8);
			fields.Add("MIXED_EXT_PRICE", "Μεικτή άξία γραμμής", FieldType.Numeric, 15, 4);
			// The pk index lists REGNO, INVNO and LINENO in the same order lookupOrder sorts, and
			// k4 covers ITEM on its own.
			indexes.Add("pk", new string[] { "REGNO", "INVNO", "LINENO" }, true);
			indexes.Add("k4", "ITEM", false);
			captionFieldNames = new string[] { "REGNO", "INVNO", "LINENO" };
			lookupColumns.Add(new QuarofenGridColumn("REGNO", "Αρ. Μηχ.", 10, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("INVNO", "Α/Α", 12, 0, HorizontalAlignment.Right, null));
			lookupColumns.Add(new QuarofenGridColumn("LINENO", "Γραμμή", 4, 0, HorizontalAlignment.Right, null));
			lookupColumns.Add(new QuarofenGridColumn("ITEM", "Είδος", 18, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("QTY", "Ποσότητα", 15, 3, HorizontalAlignment.Right, null));
			lookupOrder = "REGNO, INVNO, LINENO";
		}


		#region Methods


		public override Object Create()
		{
			return new RetailSaleLineRec(this);
		}


		public RetailSaleLineRec LoadRec(string regno, int invno, int lineno)
		{
			PrimaryKey key = new PrimaryKey();
			key["REGNO"] = regno;
			key["INVNO"] = invno;
			key["LINENO"] = lineno;
			// The cast throws InvalidCastException if the base lookup returns another record type;
			// null passes through.
			return (RetailSaleLineRec)LoadRec(key);
		}


		public bool RecExists(string regno, int invno, int lineno)
		{
			PrimaryKey key = new PrimaryKey();
			key["REGNO"] = regno;
			key["INVNO"] = invno;
			key["LINENO"] = lineno;
			return RecExists(key);
		}


		#endregion
	}




}
