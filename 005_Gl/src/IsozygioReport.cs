/*
 * Prints a trial balance in one of two modes. The yearly mode shows opening amounts and the year's
 * movement. The period mode shows the amount carried into a chosen period and that period's
 * movement. For each account, calculateNumbers derives the figures from the stored per-period
 * slots; workOnAccount filters the account, splits the net result into a credit or debit
 * remainder, prints a row and adds the figures to totals kept per account degree. printGrandTotals
 * then prints one total line per degree in the selected range. The yearly flag, fixed in the
 * constructor, decides the caption, the header labels, the calculation and whether Criteria offers
 * a period choice.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports;
using EvriRio.Reports.Criteria;

using C = Gl.IsozygioReport;
using R = EvriRio.IReportPaginator;


namespace Gl
{
	internal class IsozygioReport: GlReportBase
	{
		bool yearly;
		C.Criteria criteria;

		public IsozygioReport(GlDatabase database, bool yearly): base(database)
		{
			this.yearly = yearly;
			Caption = yearly? "Ισοζύγιο Χρήσης": "Ισοζύγιο Περιόδου";
		}

		public override BaseCriteria CreateCriteria()
		{
			return new C.Criteria(this.database, this.Caption, this.yearly);
		}

		public override bool Prepare(BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if(!(criteria is C.Criteria))
				throw new ArgumentException("Criteria is wrong type");

			this.criteria = (C.Criteria) criteria;
			// Parses and reformats the mask, so workOnAccount compares account codes against one
			// consistent format.
			this.criteria.Mask = GlLogic.FormatAccountMask( GlLogic.ParseAccountMask(this.criteria.Mask) );

			if(yearly)
				Caption = "Ισοζύγιο Χρήσης " + database.Year;
			else
				Caption = "Ισοζύγιο Περιόδου " + this.criteria.Period.Caption + " " + database.Year;

			return true;
		}

		protected override void onHeaderNeeded(R paginator)
		{
			base.standardPageHeader(paginator);
			paginator.AddEmptyCell(15);
			paginator.AddEmptyCell(22);

			paginator.AddString("Χρέωση",       15, HorizontalAlignment.Right);
			paginator.AddString("Πίστωση",      15, HorizontalAlignment.Right);
			paginator.AddString("Χρέωση",       15, HorizontalAlignment.Right);
			paginator.AddString("Πίστωση",      15, HorizontalAlignment.Right);
			paginator.AddString("Χρεωστικό",    15, HorizontalAlignment.Right);
			paginator.AddString("Πιστωτικό",    15, HorizontalAlignment.Right);
			paginator.LineFinished();

			// The same two column pairs mean opening/year in yearly mode and carried/period in
			// period mode.
			string metafQual = yearly? "Απογραφής": "Απο μεταφορά";
			string periodQual = yearly? "Χρήσης": "Περιόδου";

			paginator.AddString("Λογαριασμός", 15, HorizontalAlignment.Left);
			paginator.AddString("Περιγραφή",   22, HorizontalAlignment.Left);

			paginator.AddString(metafQual,     15, HorizontalAlignment.Right);
			paginator.AddString(metafQual,     15, HorizontalAlignment.Right);

			paginator.AddString(periodQual,    15, HorizontalAlignment.Right);
			paginator.AddString(periodQual,    15, HorizontalAlignment.Right);

			paginator.AddString("Υπόλοιπο",    15, HorizontalAlignment.Right);
			paginator.AddString("Υπόλοιπο",    15, HorizontalAlignment.Right);
			paginator.LineFinished();
			paginator.SeparatorLine(false);
		}
		
		/// <summary>
		/// Index 0 to 4 holds degrees 1 to 5. Each account adds only to its own degree, so a
		/// degree's total does not include accounts of other degrees.
		/// </summary>
		private decimal[] total_metaf_credit_per_degree = new decimal[5];
		private decimal[] total_metaf_debit_per_degree  = new decimal[5];
		private decimal[] total_period_credit_per_degree = new decimal[5];
		private decimal[] total_period_debit_per_degree  = new decimal[5];
		private decimal[] total_remain_credit_per_degree = new decimal[5];
		private decimal[] total_remain_debit_per_degree  = new decimal[5];

		protected override void onRun(R paginator)
		{
			// The mask is not in the SQL filter. workOnAccount applies it per record.
			List<PrimaryKey> ids = database.Accounts.LoadIdentities(criteria.GetSqlFilter(), criteria.GetSqlOrder());

			for(int i = 0; i < ids.Count; ++i) {
				if(paginator.Canceled)
					return;

				paginator.NotifyProgress((i*100) / ids.Count);
				AccountRec rec = (AccountRec) database.Accounts.LoadRec(ids[i]);

				if(rec != null)
					this.workOnAccount(paginator, rec);
			}

			printGrandTotals(paginator);
			paginator.ReportFinished();
		}

		private void workOnAccount(R paginator, AccountRec rec)
		{
			// An empty mask lets every account through.
			if(criteria.Mask != null && criteria.Mask.Length > 0)
				if(! GlLogic.MaskPasses(criteria.Mask, rec.Account))
					return;

			decimal metaf_credit, metaf_debit, period_credit, period_debit;
			calculateNumbers(rec, out metaf_credit, out metaf_debit, out period_credit, out period_debit);
			
			// Skips accounts with no amounts at all. Credit and debit are tested separately.
			if(! criteria.AccountsWithoutTxns && metaf_credit + period_credit == 0 && metaf_debit + period_debit == 0)
				return;

			// Skips accounts whose credit and debit sides are equal, meaning zero net balance,
			// even if they have movement.
			if(! criteria.ZeroAccounts && metaf_credit + period_credit == metaf_debit + period_debit)
				return;

			decimal remain_credit = decimal.Zero, remain_debit = decimal.Zero;

			decimal total_remain =
				(metaf_credit + period_credit) - (metaf_debit + period_debit);

			// Only one remainder column is non-zero. For example, credit 150 and debit 200 give
			// -50, so remain_debit is 50. Equal sides leave both at zero.
			if(total_remain > 0)
				remain_credit = total_remain;
			else if(total_remain < 0)
				remain_debit = Math.Abs(total_remain);

			paginator.AddString(rec.Account,        15, HorizontalAlignment.Left);
			paginator.AddString(rec.Description,    22, HorizontalAlignment.Left);

			paginator.AddDecimal(metaf_credit,      15, 2);
			paginator.AddDecimal(metaf_debit,       15, 2);
			paginator.AddDecimal(period_credit,     15, 2);
			paginator.AddDecimal(period_debit,      15, 2);
			paginator.AddDecimal(remain_credit,     15, 2);
			paginator.AddDecimal(remain_debit,      15, 2);
			paginator.LineFinished(rec);

			// Degrees outside 1 to 5 are still printed, but they count toward no total.
			int degreeIdx = Cv.ToInteger(rec.Degree) - 1;
			if(degreeIdx < 0 || degreeIdx >= 5)
				return;

			total_metaf_credit_per_degree[degreeIdx]  += metaf_credit;
			total_metaf_debit_per_degree[degreeIdx]   += metaf_debit;
			total_period_credit_per_degree[degreeIdx] += period_credit;
			total_period_debit_per_degree[degreeIdx]  += period_debit;
			total_remain_credit_per_degree[degreeIdx] += remain_credit;
			total_remain_debit_per_degree[degreeIdx]  += remain_debit;
		}

		private void calculateNumbers(AccountRec rec, out decimal metaf_credit, out decimal metaf_debit, out decimal period_credit, out decimal period_debit)
		{
			if(yearly)
			{
				// In yearly mode the opening amounts are the carry-forward. The period sum is
				// slots 1 to 12 plus slot 25.
				metaf_credit = rec.ApogXre;
				metaf_debit  = rec.ApogPis;
				period_credit = period_debit = decimal.Zero;

				for(int p = 1; p <= 12; ++p) {
					period_credit += rec.CreditGet(p);
					period_debit  += rec.DebitGet(p);
				}
				period_credit += rec.CreditGet(25);
				period_debit  += rec.DebitGet(25);

				return;
			}

			metaf_credit = rec.ApogXre;
			metaf_debit  = rec.ApogPis;
			int i;

			// Period mode carries forward the opening amounts plus every slot before the chosen
			// period. For period 4, that means slots 1 to 3.
			for(i = 1; i <= criteria.PeriodNumOneBased-1; ++i) {
				metaf_credit += rec.CreditGet(i);
				metaf_debit  += rec.DebitGet(i);
			}

			// Period number 13 is read from slot 25, not slot 13. For example, choosing 13 carries
			// slots 1 to 12 and shows slot 25 as the period.
			i = (criteria.PeriodNumOneBased == 13)? 25: criteria.PeriodNumOneBased;
			period_credit = rec.CreditGet(i);
			period_debit  = rec.DebitGet(i);
		}

		private void printGrandTotals(IReportPaginator paginator)
		{
			paginator.SeparatorLine(true);

			for(int i = 1; i <= 5; ++i) {
				// Only degrees inside the selected degree range get a total line.
				if(i < criteria.FromDegree || i > criteria.ToDegree)
					continue;

				int idx = i-1;

				// The label width of 37 spans the account and description columns (15 + 22), so
				// the amounts line up under their headers.
				paginator.AddString("Σύνολα " + i + "ου βαθμού", 37, HorizontalAlignment.Left);
				paginator.AddEmptyCell(0);

				paginator.AddDecimal(total_metaf_credit_per_degree[idx],  15, 2);
				paginator.AddDecimal(total_metaf_debit_per_degree[idx],   15, 2);
				paginator.AddDecimal(total_period_credit_per_degree[idx], 15, 2);
				paginator.AddDecimal(total_period_debit_per_degree[idx],  15, 2);
				paginator.AddDecimal(total_remain_credit_per_degree[idx], 15, 2);
				paginator.AddDecimal(total_remain_debit_per_degree[idx],  15, 2);
				paginator.LineFinished();
			}
		}

		#region Criteria class

		public class Criteria: BaseCriteria
		{
			private bool yearly;
			/// <summary>
			/// Loaded in the constructor. Period indexes into this list.
			/// </summary>
			private GlPeriodCollection periods;

			private LookupRangeCriterio acntCrit;
			private LookupRangeCriterio descrCrit;
			private StringCriterio maskCrit;
			private LookupRangeCriterio categoryCrit;
			private IntegerRangeCriterio degreeCrit;
			private SelectCriterio periodCrit;

			public Criteria(GlDatabase database, string caption, bool yearly)
				: base(database, caption, yearly? "isozygioYearReport": "isozygioPeriodReport")
			{
				this.yearly = yearly;

				// ---- ORDERS ----
				Orders.Add( new Order("Κωδικό",     "GLACNT"    ) );
				Orders.Add( new Order("Περιγραφή",  "GLDESC, GLACNT"  ) );
				Orders.Add( new Order("Κατηγορία",  "GLCATAG, GLACNT"  ) );

				// ---- CRITERIA ----
				acntCrit = new LookupRangeCriterio("Λογαριασμός", "Account", database.Accounts,
					"GLACNT", 15,
					"GLDESC", 30,
					null, true);

				descrCrit = new LookupRangeCriterio("Περιγραφή", "Description", database.Accounts,
					"GLDESC", 30, null, 0, null, true);

				categoryCrit = new LookupRangeCriterio("Κατηγορία", "Category", database.Gltabl,
					"PA_CODE", 4,
					"PA_DESCR", 30,
					database.Gltabl.AccountCategories.GetSqlFilter(), true);

				maskCrit = new StringCriterio("Μάσκα", "Mask", 15, GlLogic.GetDefaultMask() );

				degreeCrit = new IntegerRangeCriterio("Βαθμός", "Degree", 3,
					1, GlLogic.GetHighestDegree() );

				// Setup period criterio
				periods = GlLogic.LoadPeriods(database);
				QuarofenDropDownListOptions pOptions = periods.GetDropDownListOptions();
				// The default selection is the current calendar month number as a string.
				periodCrit = new SelectCriterio("Περίοδος", "Period", pOptions, DateTime.Today.Month.ToString());

				// Assemble criteria
				criteria.Add( new OrderCriterio("Ταξινόμηση", this.Orders) );
				criteria.Add( new GapCriterio() );
				criteria.Add( acntCrit );
				criteria.Add( descrCrit );
				criteria.Add( categoryCrit );
				criteria.Add( maskCrit );
				criteria.Add( degreeCrit );
				criteria.Add( new GapCriterio() );

				// The period choice is offered only in period mode. Yearly reports never read it.
				if(! this.yearly) {
					criteria.Add( periodCrit );
					criteria.Add( new GapCriterio() );
				}

				criteria.Add( new BooleanCriterio("Μηδενικοί λογαριασμοί", "ZeroAccounts", true) );
				criteria.Add( new BooleanCriterio("Λογαριασμοί χωρίς κίνηση", "AccountsWithoutTxns", true) );
			}

			
			public string Mask {
				get { return Cv.ToString(this["Mask"]); }

				set { this["Mask"] = value; }
			}
			public int FromDegree {
				get { return Cv.ToInteger(this["DegreeFrom"]); }

			}
			public int ToDegree {
				get { return Cv.ToInteger(this["DegreeTo"]); }
			}
			public bool ZeroAccounts {
				get { return Cv.ToBool(this["ZeroAccounts"]); }
			}
			public bool AccountsWithoutTxns {
				get { return Cv.ToBool(this["AccountsWithoutTxns"]); }
			}

			public int PeriodNumOneBased {
				get { return Cv.ToInteger(this["Period"]); }
			}

			/// <summary>
			/// Returns null when the selected number falls outside the loaded periods. onValidate
			/// relies on this check in period mode.
			/// </summary>
			public GlPeriod Period {
				get {
					int i = this.PeriodNumOneBased - 1;

					if(i < 0 || i >= periods.Count)
						return null;

					return periods[i];
				}
			}
			
			protected override bool onValidate(Form ownerForm)
			{
				if(! yearly && this.Period == null) {
					EvriRio.Quest.Inform("Πρέπει να επιλέξετε περίοδο", ownerForm);
					return false;
				}

				return base.onValidate(ownerForm);
			}

			/// <summary>
			/// The mask and period are not part of the account query. They are applied in
			/// workOnAccount and calculateNumbers.
			/// </summary>
			protected override string onGetSqlFilter()
			{
				var l = new List<string> {
					acntCrit.GetSqlFilter(    this.Database.Driver, this, "GLACNT"  ),
					descrCrit.GetSqlFilter(   this.Database.Driver, this, "GLDESC"  ),
					categoryCrit.GetSqlFilter(this.Database.Driver, this, "GLCATAG" ),
					degreeCrit.GetSqlFilter(  this.Database.Driver, this, "GLDEGR"  )
				};

				return SqlSyntax.And(l);
			}
		}
		#endregion
	}
}
