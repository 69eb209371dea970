/*
 * Lists records from the Syggentrotikes table, filtered by account, number and date ranges. Each
 * line shows the code, number, account, name, date and amount, plus two three-letter flags. The
 * flags and the optional group totals come from matching each record's InvCode against parameter
 * records that Prepare loads once from Gltabl.SyggInvoiceTypes. Totals per account apply only
 * under sort order 0 (account), and totals per day only under order 1 (date); Prepare clears the
 * other flag. onRun calls checkGroupChange before printing each record and once more at the end.
 * The running totals live in fields shared by these methods.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;



namespace Gl
{
	class SyggEntriesReport : GlReportBase
	{
		/// <summary>
		/// Loaded in Prepare. getRecParams scans it linearly for a matching code, twice per printed
		/// record (once from keepGroupTotals, once from printMainRec).
		/// </summary>
		private ModelList invCodeRecs;
		private Criteria criteria;
		/// <summary>
		/// Null until a group value has been stored. getGroupValue returns null when no grouping is
		/// chosen, so in that case it stays null and no footer is ever printed.
		/// </summary>
		private string lastGroupValue;
		/// <summary>
		/// agr_artim and agr_arpis count invoice and credit records, and agr_axtim and agr_axpis
		/// sum their signed amounts, for the purchases line of the group footer. The pvl_ fields
		/// below do the same for the sales line, and clearGroupTotals zeroes all eight.
		/// </summary>
		private int agr_artim;
		private int agr_arpis;
		decimal agr_axtim;
		decimal agr_axpis;
		private int pvl_artim;
		private int pvl_arpis;
		decimal pvl_axtim;
		decimal pvl_axpis;

		public SyggEntriesReport(GlDatabase database)
			: base(database)
		{
			Caption = "Εγγραφές συγκεντρωτικών";
		}


		public override BaseCriteria CreateCriteria()
		{
			return new Criteria(database, Caption);
		}


		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
				throw new ArgumentException("Criteria is wrong type");
			this.criteria = (Criteria)criteria;

			// The order indexes follow the Orders list built in Criteria: 0 is by account, 1 is by
			// date, so each total type is kept only under the sort that makes its groups
			// contiguous.
			if (this.criteria.OrderIndex != 0)
				this.criteria.TotalsPerAccount = false;

			if (this.criteria.OrderIndex != 1)
				this.criteria.TotalsPerDay = false;
			
			this.invCodeRecs = database.Gltabl.SyggInvoiceTypes.LoadRecords();
			return true;
		}


		protected override void onHeaderNeeded(IReportPaginator paginator)
		{
			base.standardPageHeader(paginator);

			paginator.AddString("Κωδ", 4, HorizontalAlignment.Left);
			paginator.AddString("Αριθμός", 12, HorizontalAlignment.Left);
			paginator.AddString("Λογαριασμός", 15, HorizontalAlignment.Left);
			paginator.AddString("Επωνυμία", 35, HorizontalAlignment.Left);
			paginator.AddString("Ημ/νία", 8, HorizontalAlignment.Left);
			paginator.AddString("Ποσό", 15, HorizontalAlignment.Right);
			paginator.AddString("Α/Π", 3, HorizontalAlignment.Left);
			paginator.AddString("Τ/Π", 3, HorizontalAlignment.Left);
			paginator.LineFinished(null);

			paginator.SeparatorLine(false);
		}


		protected override void onRun(IReportPaginator paginator)
		{
			var pks = database.Syggentrotikes.LoadIdentities(
				criteria.GetSqlFilter(),
				criteria.GetSqlOrder());

			for (int i = 0; i < pks.Count; i++)
			{
				if (paginator.Canceled)
					return;

				paginator.NotifyProgress(i * 100 / pks.Count);
				var rec = (SyggRec)database.Syggentrotikes.LoadRec(pks[i]);
				if (rec == null)
					continue;

				checkGroupChange(rec, paginator, false);
				printMainRec(paginator, rec);
			}

			// The final call passes a null record with finished set. getGroupValue is not reached
			// because of the short-circuit, and only the last group's footer is printed.
			checkGroupChange(null, paginator, true);

			paginator.ReportFinished();
		}

		/// <summary>
		/// Trace with per-account totals on accounts A, A, B. The first A sees lastGroupValue null,
		/// so no footer is printed; it stores A and adds its totals. The second A adds to the same
		/// totals. B prints A's footer, clears, stores B and adds its own totals. The finishing
		/// call then prints B's footer.
		/// </summary>
		private void checkGroupChange(SyggRec rec, IReportPaginator paginator, bool finished)
		{
			bool isFirstCall = lastGroupValue == null;
			bool groupValueChanged = !finished && getGroupValue(rec) != lastGroupValue;
			
			if (!isFirstCall && (finished || groupValueChanged))
			{
				groupFooter(paginator);
				clearGroupTotals();
			}

			if (!finished)
			{
				groupHeader(paginator, rec);
				lastGroupValue = getGroupValue(rec);
				keepGroupTotals(rec);
			}
		}

		private string getGroupValue(SyggRec rec)
		{
			if (criteria.TotalsPerAccount)
				return rec.AccountCode;

			if (criteria.TotalsPerDay)
				return Cv.ToString(rec.InvDate);

			return null;
		}

		private void groupHeader(IReportPaginator paginator, SyggRec rec)
		{
			if (criteria.TotalsPerAccount || criteria.TotalsPerDay)
			{
			}
		}

		/// <summary>
		/// Prints the purchases and sales lines, each with invoice count and sum followed by credit
		/// count and sum, then an empty line.
		/// </summary>
		private void groupFooter(IReportPaginator paginator)
		{
			if (criteria.TotalsPerAccount || criteria.TotalsPerDay)
			{
				paginator.SeparatorLine(false);

				paginator.AddString("Αγορές", 10, HorizontalAlignment.Left);
				paginator.AddString("Τιμολόγια", 10, HorizontalAlignment.Left);
				paginator.AddInteger(agr_artim, 8);
				paginator.AddDecimal(agr_axtim, 12, 2);
				paginator.AddString("Πιστωτικά", 10, HorizontalAlignment.Left);
				paginator.AddInteger(agr_arpis, 8);
				paginator.AddDecimal(agr_axpis, 12, 2);
				paginator.LineFinished(null);

				paginator.AddString("Πωλήσεις", 10, HorizontalAlignment.Left);
				paginator.AddString("Τιμολόγια", 10, HorizontalAlignment.Left);
				paginator.AddInteger(pvl_artim, 8);
				paginator.AddDecimal(pvl_axtim, 12, 2);
				paginator.AddString("Πιστωτικά", 10, HorizontalAlignment.Left);
				paginator.AddInteger(pvl_arpis, 8);
				paginator.AddDecimal(pvl_axpis, 12, 2);
				paginator.LineFinished(null);

				paginator.LineFinished(null);

			}
		}

		/// <summary>
		/// Records whose InvCode has no parameter record add nothing. Otherwise the quantity sign
		/// is added to a count and the amount is multiplied by the value sign: with signs 1 and -1,
		/// an amount of 100.00 adds 1 to the count and -100.00 to the sum.
		/// </summary>
		private void keepGroupTotals(SyggRec rec)
		{
			bool is_agr = false;
			bool is_tim = false;
			int qty = 0;
			int val = 0;

			if (!this.getRecParams(rec, ref is_agr, ref is_tim, ref qty, ref val))
				return;

			if (is_agr)
			{
				if (is_tim)
				{
					agr_artim+= qty;
					agr_axtim+= rec.Amount * val;
				}
				else
				{
					agr_arpis += qty;
					agr_axpis += rec.Amount * val;
				}
			}
			else
			{
				if (is_tim)
				{
					pvl_artim+= qty;
					pvl_axtim+= rec.Amount * val;
				}
				else
				{
					pvl_arpis+= qty;
					pvl_axpis += rec.Amount * val;
				}
			}
		}

		private void clearGroupTotals()
		{
			agr_artim = 0;
			agr_arpis = 0;
			agr_axtim = 0;
			agr_axpis = 0;
			pvl_artim = 0;
			pvl_arpis = 0;
			pvl_axtim = 0;
			pvl_axpis = 0;
		}

		private void printMainRec(IReportPaginator paginator, SyggRec rec)
		{
			bool is_agr = false;
			bool is_tim = false;
			int qty = 0;
			int val = 0;
			string c_agr = string.Empty;
			string c_tim = string.Empty;

			// When no parameter record matches the code, both flag columns stay blank while the
			// rest of the line still prints.
			if (getRecParams(rec, ref is_agr, ref is_tim, ref qty, ref val))
			{
				c_agr = is_agr ? "ΑΓΟ" : "ΠΩΛ";
				c_tim = is_tim ? "ΤΙΜ" : "ΠΙΣ";
			}

			paginator.AddString(rec.InvCode, 4, HorizontalAlignment.Left);
			paginator.AddString(rec.InvNo, 12, HorizontalAlignment.Left);
			paginator.AddString(rec.AccountCode, 15, HorizontalAlignment.Left);
			paginator.AddString(rec.AccountDescription, 35, HorizontalAlignment.Left);
			paginator.AddDate(rec.InvDate, 8);
			paginator.AddDecimal(rec.Amount, 15, 2);
			paginator.AddString(c_agr, 3, HorizontalAlignment.Left);
			paginator.AddString(c_tim, 3, HorizontalAlignment.Left);
			paginator.LineFinished(rec);
		}

		/// <summary>
		/// The first parameter record with the same code decides everything. PaPar01 containing
		/// Latin or Greek A/α in either case means purchase, and PaPar02 containing T/τ means
		/// invoice; otherwise the record counts as sales or credit. Both signs come from
		/// QuarofenStr.Sign on PaPar03 and PaPar04. With no match it returns false and leaves the
		/// ref values untouched.
		/// </summary>
		private bool getRecParams(SyggRec rec, ref bool is_agr, ref bool is_tim, ref int qty_sign, ref int val_sign)
		{
			char[] chagr = { 'A', 'a', 'Α', 'α' };
			char[] chtim = { 'T', 't', 'Τ', 'τ' };

			foreach (GltablRec x in this.invCodeRecs)
				if (x.PaCode == rec.InvCode)
				{
					is_agr = x.PaPar01.IndexOfAny(chagr) >= 0;
					is_tim = x.PaPar02.IndexOfAny(chtim) >= 0;
					qty_sign = QuarofenStr.Sign(x.PaPar03, 0, 1);
					val_sign = QuarofenStr.Sign(x.PaPar04, 0, 1);
					return true;
				}

			return false;
		}


		public class Criteria : BaseCriteria
		{
			LookupRangeCriterio acntCrit;
			LookupRangeCriterio invNoCrit;
			DateRangeCriterio dateCrit;

		public Criteria(GlDatabase database, string caption)
				: base(database, caption, "syggJournalReport")
			{
				// The position of each order here is the OrderIndex that Prepare tests.
				Orders.Add(new Order("Λογαριασμό", "ACNTCODE, INVDATE"));
				Orders.Add(new Order("Ημερομηνία", "INVDATE, ACNTCODE"));
				Orders.Add(new Order("Αριθμό", "INVNO, INVCODE"));

				// Restricts the account lookup to accounts whose glstat is N in Latin or Greek,
				// either case, and whose ltype is 1 or 3.
				string filter = "(glstat = 'N' OR glstat = 'n' OR glstat = 'Ν' OR glstat = 'ν') AND (ltype = '1' OR ltype = '3')";
				acntCrit = new LookupRangeCriterio("Λογαριασμός", "Account", database.Accounts, "GLACNT", 15, "GLDESC", 30, filter, true);
				invNoCrit = new LookupRangeCriterio("Αριθμός", "InvNo", database.Syggentrotikes, "INVNO", 12, null, 0, null, true);
				dateCrit = new DateRangeCriterio("Ημερομηνία", "Date", DateTime.MinValue, DateTime.MinValue);

				criteria.Add(new OrderCriterio("Ταξινόμηση", Orders));
				criteria.Add(new GapCriterio());
				criteria.Add(acntCrit);
				criteria.Add(invNoCrit);
				criteria.Add(dateCrit);
				criteria.Add(new GapCriterio());
				criteria.Add(new BooleanCriterio("Σύνολα ανά λογαριασμό", "TotalsPerAccount", false));
				criteria.Add(new BooleanCriterio("Σύνολα ανά ημέρα", "TotalsPerDay", false));
			}


			/// <summary>
			/// The setter lets Prepare switch the option off when the chosen sort order cannot
			/// support it.
			/// </summary>
			public bool TotalsPerAccount
			{
				get { return Cv.ToBool(this["TotalsPerAccount"]); }
				set { this["TotalsPerAccount"] = value; }
			}

			public bool TotalsPerDay
			{
				get { return Cv.ToBool(this["TotalsPerDay"]); }
				set { this["TotalsPerDay"] = value; }
			}
			

			protected override string onGetSqlFilter()
			{
				var parts = new List<string>();

				parts.Add(acntCrit.GetSqlFilter(Database.Driver, this, "ACNTCODE"));
				parts.Add(invNoCrit.GetSqlFilter(Database.Driver, this, "INVNO"));
				parts.Add(dateCrit.GetSqlFilter(Database.Driver, this, "INVDATE"));
				
				return SqlSyntax.And(parts);
			}
		}
	}
}
