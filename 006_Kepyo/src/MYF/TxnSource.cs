/*
 * Holds one transaction's program, id, date, party and net/VAT amounts, and prints it as a row of
 * a paginated report. PrintHeader writes the column titles and PrintLine writes one row, using the
 * same column widths in the same order (12, 20, 8, 25, then three 15-wide amounts), so the two
 * must be changed together. Any amount with more than two decimal places is printed with a marker
 * instead of as a number, and the row then gets an extra error column.
 */
using System;
using EvriRio;

namespace Kepyo.MYF
{
	public class TxnSource
	{
		public QuarofenProgram Program;
		public string TxnId;
		public DateTime Date;
		public string Person;
		public decimal CleanAmount;
		public decimal VatAmount;


		public TxnSource
			(
			QuarofenProgram program,
		    string txnId,
		    DateTime date,
		    string person,
		    decimal cleanAmount,
		    decimal vatAmount
			)
		{
			Program = program;
			this.TxnId = txnId;
			this.Date = date;
			this.Person = person;
			this.CleanAmount = cleanAmount;
			this.VatAmount = vatAmount;
		}

		public static void PrintHeader(IReportPaginator paginator)
		{
			paginator.AddString("Εφαρμογή", 12, System.Windows.Forms.HorizontalAlignment.Left);
			paginator.AddString("Κίνηση", 20, System.Windows.Forms.HorizontalAlignment.Left);
			paginator.AddString("Ημ/νία", 8, System.Windows.Forms.HorizontalAlignment.Left);
			paginator.AddString("Συμβαλλόμενος", 25, System.Windows.Forms.HorizontalAlignment.Left);
			paginator.AddString("Καθ. αξία", 15, System.Windows.Forms.HorizontalAlignment.Right);
			paginator.AddString("Αξία ΦΠΑ", 15, System.Windows.Forms.HorizontalAlignment.Right);
			paginator.AddString("Σύνολο", 15, System.Windows.Forms.HorizontalAlignment.Right);

			// Passing null ends the header row without tying it to a record.
			paginator.LineFinished((Record)null);
		}

		public void PrintLine(IReportPaginator paginator)
		{
			// Any program value other than the three listed keeps this "(unknown)" label.
			string progtext = "(άγνωστο)";

			if (Program == QuarofenProgram.Em)
				progtext = "Εμπ. Διαχ/ση";

			else if (Program == QuarofenProgram.Gl)
				progtext = "Γεν. Λογ/κή";

			else if (Program == QuarofenProgram.Sx)
				progtext = "Εσοδα Εξοδα";

			paginator.AddString(progtext, 12, System.Windows.Forms.HorizontalAlignment.Left);
			paginator.AddString(TxnId, 20, System.Windows.Forms.HorizontalAlignment.Left);
			paginator.AddDate(Date, 8);
			paginator.AddString(Person, 25, System.Windows.Forms.HorizontalAlignment.Left);

			// Set by any of the three amount checks below, so one bad amount is enough to flag the
			// row.
			bool error_found = false;

			// An amount counts as valid only if rounding to two decimals leaves it unchanged; e.g.
			// 10.005 rounds to 10.00 (ties go to even), so it is printed with the marker and
			// Cv.ToString instead.
			if (CleanAmount == Math.Round(CleanAmount, 2))
				paginator.AddDecimal(CleanAmount, 15, 2);

			else
			{
				error_found = true;
				paginator.AddString("*ΔΕΚ* " + Cv.ToString(CleanAmount, -1), 15, System.Windows.Forms.HorizontalAlignment.Right);
			}

			if (VatAmount == Math.Round(VatAmount, 2))
				paginator.AddDecimal(VatAmount, 15, 2);

			else
			{
				error_found = true;
				paginator.AddString("*ΔΕΚ* " + Cv.ToString(VatAmount, -1), 15, System.Windows.Forms.HorizontalAlignment.Right);
			}

			// The total is checked on its own: 10.005 + 0.005 = 10.010 passes here even though
			// both parts were flagged.
			if (CleanAmount + VatAmount == Math.Round(CleanAmount + VatAmount, 2))
				paginator.AddDecimal(CleanAmount + VatAmount, 15, 2);

			else
			{
				error_found = true;
				paginator.AddString("*ΔΕΚ* " + Cv.ToString(CleanAmount + VatAmount, -1), 15, System.Windows.Forms.HorizontalAlignment.Right);
			}

			// This extra column appears only on flagged rows and has no header title.
			if (error_found)
				paginator.AddString("Σφάλμα", 6, System.Windows.Forms.HorizontalAlignment.Left);

			paginator.LineFinished((Record)null);
		}

	}
}
