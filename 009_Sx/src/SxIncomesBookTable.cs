/*
 * Defines the income book table, esbook, and its record type, with the same layout as the expense
 * book. Each row is keyed by the two-digit COUNT and carries a TITLE, the text fields PIC, COND,
 * PSEUDOFD, TAXCODES, CATEGORIES and AUXILIARY, and twelve monthly amounts. IncomesBookRec only
 * clears itself on top of BookBaseRec.
 */
using System;
using System.Windows.Forms;
using EvriRio;

namespace Sx
{
	//=============================================================================================
	public class IncomesBookRec : BookBaseRec
	{
		//-----------------------------------------------------------------------------
		public IncomesBookRec(Table table) : base(table)
		{
			Clear();
		}
	}

	//=============================================================================================
	public class IncomesBookTable : Table
	{
		//-----------------------------------------------------------------------------
		public IncomesBookTable(DatabaseWithTables database)
			:
			base(database)
		{
			name = "esbook";
			caption = "Βιβλίο Εσόδων";

			fields.Add("COUNT", "Α/Α", FieldType.Numeric, 2);
			fields.Add("TITLE", "", FieldType.String, 100);
			fields.Add("PIC", "", FieldType.String, 35);
			fields.Add("COND", "", FieldType.String, 100);
			fields.Add("PSEUDOFD", "", FieldType.String, 160);
			fields.Add("TAXCODES", "", FieldType.String, 100);
			fields.Add("CATEGORIES", "", FieldType.String, 100);
			fields.Add("AUXILIARY", "", FieldType.String, 1);

			// One amount per month, MON1 to MON12, each 16 digits with 2 decimals.
			for (int i = 1; i <= 12; i++)
			{
				fields.Add("MON" + i, "", FieldType.Numeric, 16, 2);
			}

			// COUNT alone is the unique key and only two digits wide.
			indexes.Add("pk", new string[] { "COUNT" }, true);
			captionFieldNames = new string[] { "TITLE" };
			lookupColumns.Add(new QuarofenGridColumn("COUNT", "A/A", 5, -1, HorizontalAlignment.Left, null));
			lookupColumns.Add(new QuarofenGridColumn("TITLE", "Τίτλος", 60, -1, HorizontalAlignment.Left, null));
			// The lookup lists rows in COUNT order.
			lookupOrder = "COUNT";
		}

		//-----------------------------------------------------------------------------
		public override object Create()
		{
			return new IncomesBookRec(this);
		}
	}
}
