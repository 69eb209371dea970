/*
 * Prints the annual summary of VAT-exempt sales from the ΕΜ database as a paginated report with
 * one line per customer. onRun reads sales that have a VAT_EXEMPTION value, ordered by CUSTNO, and
 * feeds them to checkSale, which adds each sale to the current customer's totals. When the
 * customer number changes, checkSale prints the finished customer through printLine, and a last
 * call with reportFinished prints the final customer. printLine adds each line to the page and
 * grand totals. The header and footer callbacks turn these into per-page, carried-forward and
 * final totals, so the running state must be reset at the start of onRun.
 */
using EvriRio;
using System.Windows.Forms;
using System.Collections.Generic;
using Em;

namespace Kepyo
{
	class VatExemptedTxns : ReportBase
	{
		EmDatabase database;
		int autoNum;
		bool preamblePrinted;
		string lastCustNo;
		/// <summary>
		/// pageTotals covers lines on the current page, transferTotals the pages before it, and
		/// grandTotals everything printed so far.
		/// </summary>
		Totals pageTotals = new Totals();
		Totals transferTotals = new Totals();
		Totals grandTotals = new Totals();

		string custAfm = string.Empty;
		string custCompany = string.Empty;
		string custAddress = string.Empty;
		Totals custTotals = new Totals();

		class Totals
		{
			public int Elements;
			public decimal Value;

			public void Clear()
			{
				Elements = 0;
				Value = 0;
			}

			public void CopyFrom(Totals other)
			{
				Elements = other.Elements;
				Value = other.Value;
			}

			public void Update(int elements, decimal value)
			{
				Elements += elements;
				Value += value;
			}

			/// <summary>
			/// The empty cells and widths (4, 35, 10, 40, then 8 and 17) line the totals up under
			/// the columns printed by printLine.
			/// </summary>
			public void Print(IReportPaginator paginator, string prefix)
			{
				paginator.AddEmptyCell(4);
				paginator.AddString(prefix, 35, HorizontalAlignment.Left);
				paginator.AddEmptyCell(10);
				paginator.AddEmptyCell(40);
				paginator.AddInteger(Elements, 8);
				paginator.AddDecimal(Value, 17, 2);
				paginator.LineFinished();
			}
		}
		
		public VatExemptedTxns(EmDatabase database)
		{
			Caption = "ΕΙΔΙΚΗ ΣΥΓΚΕΝΤΡΩΤΙΚΗ ΕΤΗΣΙΑ ΚΑΤΑΣΤΑΣΗ ΓΙΑ ΤΙΣ ΑΠΑΛΛΑΣΣΟΜΕΝΕΣ ΣΥΝΑΛΛΑΓΕΣ";
			this.database = database;
			FontName = "Courier New";
			FontSize = 9;
		}

		protected override void onRun(IReportPaginator paginator)
		{
			// The three footer lines match what onFooterNeeded writes on an ordinary page: a
			// separator and two totals rows.
			paginator.FooterLines = 3;
			pageTotals.Clear();
			transferTotals.Clear();
			grandTotals.Clear();
			autoNum = 1;
            lastCustNo = null;
			preamblePrinted = false;

			// Ordering by CUSTNO keeps each customer's sales together, which the control break in
			// checkSale relies on.
			List<PrimaryKey> salesIdentities = database.Sales.LoadIdentities("VAT_EXEMPTION <> ''", "CUSTNO");
            for( int ip = 0; ip < salesIdentities.Count; ip++)
			{
				paginator.NotifyProgress(ip * 100 / salesIdentities.Count);
				SaleRec saleRec = (SaleRec)database.Sales.LoadRec(salesIdentities[ip]);
                if (saleRec != null)
				{
					checkSale(paginator, saleRec, false);
				}
			}
			// Without this final call the last customer's accumulated totals would never be
			// printed.
			checkSale(paginator, null, true);
			paginator.ReportFinished();
		}

		void checkSale(IReportPaginator paginator, SaleRec saleRec, bool reportFinished)
		{
			if (reportFinished)
			{
				if (lastCustNo != null)
					printLine(paginator, custAfm, custCompany, custAddress, custTotals.Elements, custTotals.Value);
				return;
			}

			// A null lastCustNo marks the first sale; otherwise the previous customer is printed
			// before its totals are cleared.
			if (lastCustNo == null || lastCustNo != saleRec.CustNo)
			{
				if (lastCustNo != null)
					printLine(paginator, custAfm, custCompany, custAddress, custTotals.Elements, custTotals.Value);

				CustomerRec customerRec = database.Customers.LoadRec(saleRec.CustNo);
				if (customerRec == null)
				{
					// A customer missing from the table still gets a line, with no AFM or address
					// and the company name taken from the sale.
					custAfm = string.Empty;
					custCompany = saleRec.Company;
					custAddress = string.Empty;
				}
				else
				{
					custAfm = customerRec.Afm;
					custCompany = customerRec.Company;
					custAddress = customerRec.Address1.Trim() + " " + customerRec.Address2.Trim() + " " + customerRec.City.Trim();
					// Collapses the double space left by an empty part, so "Main 1", "" and
					// "Athens" give "Main 1 Athens".
					custAddress = custAddress.Replace("  ", " ").Trim(); 
				}

				custTotals.Clear();
				lastCustNo = saleRec.CustNo;
			}

			custTotals.Elements++;
			// Each sale adds one element and its SubsTotal plus EpSubsTotal.
			custTotals.Value += saleRec.SubsTotal + saleRec.EpSubsTotal;
		}

		void printLine(IReportPaginator paginator, string afm, string company, string address, int elements, decimal value)
		{
			paginator.AddInteger(autoNum, 4);
			paginator.AddString(company, 35, HorizontalAlignment.Left);
			paginator.AddString(afm, 10, HorizontalAlignment.Left);
			paginator.AddString(address, 40, HorizontalAlignment.Left);
			paginator.AddInteger(elements, 8);
			paginator.AddDecimal(value, 17, 2);
			paginator.LineFinished();
			
			// Totals grow only when a customer line prints, so page and grand totals always equal
			// the sum of the printed lines.
			pageTotals.Update(elements, value);
			grandTotals.Update(elements, value);
			autoNum++;
		}
 
		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			//--------------------
			// Κύριος Τίτλος
			//--------------------
			string txt = "ΕΙΔΙΚΗ ΣΥΓΚΕΝΤΡΩΤΙΚΗ ΕΤΗΣΙΑ ΚΑΤΑΣΤΑΣΗ ΓΙΑ ΤΙΣ ΑΠΑΛΛΑΣΣΟΜΕΝΕΣ ΣΥΝΑΛΛΑΓΕΣ";
			paginator.JustifiedLine(string.Empty, txt, string.Empty); 

			//--------------------
			// Υποτίτλος
			//--------------------
			txt = "(Α.Υ.Ο  1103551/8478/ΠΟΛ. 1262/1993)";
			paginator.JustifiedLine(string.Empty, txt, string.Empty);

			// The preamble is printed only on the first page, because the flag is reset only in
			// onRun.
			if (!preamblePrinted)
			{
				//--------------------------------
				// 1 η σελίδα
				//-------------------------------- 
				paginator.AddString("Προς", 100, HorizontalAlignment.Left);
				paginator.LineFinished();
				paginator.AddString("Δ Ο Υ..............΄Ετος............", 100, HorizontalAlignment.Left);
				paginator.LineFinished();
				paginator.LineFinished();
				paginator.AddString("ΣΤΟΙΧΕΙΑ ΔΙΚΑΙΟΥΧΟΥ Ή ΠΡΟΜΗΘΕΥΤΗ", 100, HorizontalAlignment.Left);
				paginator.LineFinished();
				paginator.LineFinished();
				paginator.AddString("Α.Φ.Μ...............Αρμόδια  Δ Ο Υ..................", 100, HorizontalAlignment.Left);
				paginator.LineFinished();
				paginator.AddString("ΟΝΟΜΑΤΕΠΩΝΥΜΟ", 100, HorizontalAlignment.Left);
				paginator.LineFinished();
				paginator.AddString("΄Η EΠΩΝΥΜΙΑ.........................................", 100, HorizontalAlignment.Left);
				paginator.LineFinished();
				paginator.AddString("ΑΝΤΙΚΕΙΜΕΝΟ  ΕΡΓΑΣΙΩN...............................", 100, HorizontalAlignment.Left);
				paginator.LineFinished();
				paginator.AddString("ΟΔΟΣ................................ΑΡΙΘ. ..........", 100, HorizontalAlignment.Left);
				paginator.LineFinished();
				paginator.AddString("ΤΑΧ.ΚΩΔ. ...........ΠΟΛΗ............................", 100, HorizontalAlignment.Left);
				paginator.LineFinished();
				paginator.LineFinished();
				preamblePrinted = true;
			}
			//--------------------------------
			// ΣΕΛΙΔΑ 
			//-------------------------------- 
			paginator.LineFinished();
			paginator.AddString("Α/Α", 4, HorizontalAlignment.Left);
			paginator.AddString("Ονοματεπώνυμο ή Επωνυμία", 35, HorizontalAlignment.Left);
			paginator.AddString("Α.Φ.Μ.", 10, HorizontalAlignment.Left);
			paginator.AddString("Διεύθυνση", 40, HorizontalAlignment.Left);
			paginator.AddString("Στοιχεία", 8, HorizontalAlignment.Left);
			paginator.AddString("Καθαρή αξία", 17, HorizontalAlignment.Left);
			paginator.LineFinished();
			paginator.SeparatorLine();

			// Captures the totals of all earlier pages before this page's lines print; with 300 on
			// earlier pages, this page's footer shows 300 carried forward.
			transferTotals.CopyFrom(grandTotals);
			pageTotals.Clear();
		}

		protected override void onFooterNeeded(IReportPaginator paginator, bool reportFinished)
		{
			paginator.SeparatorLine();
			pageTotals.Print(paginator, "Σύνολα σελίδας");
			transferTotals.Print(paginator, "Σύνολο από μεταφορά");

			// Only the last page adds the grand total and the signature lines.
			if (reportFinished)
			{
				paginator.SeparatorLine();
				grandTotals.Print(paginator, "ΣΥΝΟΛΟ");
				paginator.SeparatorLine(); 

				string left = QuarofenStr.Space(10) + "Ο Υπόχρεος";
				string right = "Ημερομηνία παραλαβής...................." + QuarofenStr.Space(10);
				paginator.LineFinished();
				paginator.LineFinished();
				paginator.JustifiedLine(left, string.Empty, right);
				left = string.Empty;
				right = "Ο Προϊστάμενος Δ.Ο.Υ.        " + QuarofenStr.Space(10);
				paginator.LineFinished();
				paginator.LineFinished();
				paginator.JustifiedLine(left, string.Empty, right);
			}
		}
	}
}
