/*
 * Ages the open balance of each customer or vendor into four day-based buckets set in the
 * criteria. onRun walks the selected persons and calls printMainRec for each one. printMainRec
 * adjusts the sign of the balance, then spends it over the person's transactions, newest first,
 * until it runs out. Each covered amount goes into a bucket chosen by invoice date; any balance
 * left over is printed as an opening-balance line. Per-person figures build up in personTotals,
 * which is reset for each person and then added into grandTotals, which onRun resets at the start
 * and prints at the end.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;
using System.Collections.Generic;

namespace Em
{
	internal class PersonsPayDelay : EmReportBase
	{
	#region Inner types
		public class Criteria : BaseCriteriaPersons
		{
			public Criteria (EmDatabase database, Boolean isCustomers, String caption) : base (database, isCustomers, caption, (isCustomers ? "customers" : "vendors")  + "PayDelay")
			{
				this.criteria.Add (new GapCriterio ());
				this.criteria.Add (new IntegerCriterio ("Ημέρες #1", "Days1", 4, 30));
				this.criteria.Add (new IntegerCriterio ("Ημέρες #2", "Days2", 4, 60));
				this.criteria.Add (new IntegerCriterio ("Ημέρες #3", "Days3", 4, 90));
				this.criteria.Add (new IntegerCriterio ("Ημέρες #4", "Days4", 4, 120));
				this.criteria.Add (new GapCriterio ());
				this.criteria.Add (new BooleanCriterio ("Μόνο σύνολα", "TotalsOnly", false));
			}

			/// <summary>
			/// Builds a new array on every access, so each read picks up the current criteria
			/// values.
			/// </summary>
			public Int32[] Thresholds
			{
				get { return new Int32 [] { this.Days1, this.Days2, this.Days3, this.Days4 }; }
			}

			public Int32 Days1
			{
				get { return Cv.ToInteger (this["Days1"]); }
			}

			public Int32 Days2
			{
				get { return Cv.ToInteger (this["Days2"]); }
			}

			public Int32 Days3
			{
				get { return Cv.ToInteger (this["Days3"]); }
			}

			public Int32 Days4
			{
				get { return Cv.ToInteger (this["Days4"]); }
			}

			public Boolean TotalsOnly
			{
				get { return Cv.ToBool (this ["TotalsOnly"]); }
			}
		}

		/// <summary>
		/// Column sums for a single person or for the whole report. Total holds every covered
		/// amount, while Periods holds only the amounts that fell into a day bucket.
		/// </summary>
		private class Totals
		{
			public Decimal Total;
			public Decimal[] Periods = new Decimal [4];

			public void Reset()
			{
				for (Int32 i = 0; i < this.Periods.Length; i++)
				{
					this.Periods [i] = 0;
				}
				this.Total = 0;
			}

			/// <summary>
			/// perPeriod must have at least four entries, because it is indexed by
			/// this.Periods.Length.
			/// </summary>
			public void Update (Decimal value, Decimal[] perPeriod)
			{
				this.Total += value;
				for (Int32 i = 0; i < this.Periods.Length; i++)
				{
					this.Periods [i] += perPeriod [i];
				}
			}

			public void Print (IReportPaginator paginator, String caption)
			{
				// The empty cells of width 8 and 14 line up the caption and figures with the date,
				// amount, balance and bucket columns of the second header line.
				paginator.AddEmptyCell (8);
				paginator.AddString (caption, 15, HorizontalAlignment.Left);
				paginator.AddEmptyCell (14);

				paginator.AddDecimal (this.Total, 14, 2);

				for (Int32 i = 0; i < this.Periods.Length; i++)
				{
					paginator.AddDecimal (this.Periods [i], 14, 2);
				}
				paginator.LineFinished();
			}
		}
		#endregion

		#region Data members
		private Criteria criteria;
		private Boolean isCustomers;
		private Table personsTable;
		private String personsFieldName;
		private Table txnsTable;

		private Totals personTotals = new Totals ();
		private Totals grandTotals = new Totals ();
		#endregion

		public PersonsPayDelay (Boolean isCustomers, EmDatabase database) : base (database)
		{
			this.isCustomers = isCustomers;
			this.Caption = "Καθυστέρηση Υπολοίπων";

			this.personsTable = isCustomers ? database.Customers : (Table)database.Vendors;
			// Column name used in printMainRec to filter the transactions table by person code.
			this.personsFieldName = isCustomers ? "CUSTNO" : "VENDNO";

			this.txnsTable = isCustomers ? database.Sales : (Table)database.Purchases;
		}

		public override BaseCriteria CreateCriteria ()
		{
			return new Criteria (database, this.isCustomers, this.Caption);
		}

		public override Boolean Prepare (BaseCriteria criteria, ReportOutputInfo output, Form ownerForm)
		{
			if (!(criteria is Criteria))
			{
				throw new ArgumentException ("Criteria is wrong type");
			}

			this.criteria = (Criteria)criteria;
			return true;
		}

		/// <summary>
		/// The four bucket captions read the day values from the criteria, so Prepare has to run
		/// before the headers are requested.
		/// </summary>
		protected override void onHeaderNeeded (IReportPaginator paginator)
		{
			base.standardPageHeader (paginator);
			paginator.AddString ("Κωδικός", 10, HorizontalAlignment.Left);
			paginator.AddString ("Επωνυμία", 30, HorizontalAlignment.Left);
			paginator.AddString ("Υπεύθυνος", 30, HorizontalAlignment.Left);
			paginator.AddString ("Τηλέφωνο 1", 15, HorizontalAlignment.Left);
			paginator.AddString ("Τηλέφωνο 2", 15, HorizontalAlignment.Left);
			paginator.AddString ("Fax", 15, HorizontalAlignment.Left);
			paginator.AddString ("Πωλ.", 4, HorizontalAlignment.Left);
			paginator.AddString ("Ζ", 1, HorizontalAlignment.Left);
			paginator.LineFinished();
			paginator.AddString ("Ημ/νία", 8, HorizontalAlignment.Left);
			paginator.AddString ("Παραστατικό", 15, HorizontalAlignment.Left);
			paginator.AddString ("Ποσό", 14, HorizontalAlignment.Right);
			paginator.AddString ("Υπόλοιπο", 14, HorizontalAlignment.Right);
			paginator.AddString ("Υπολ " + this.criteria.Days1.ToString() + " ημ", 14, HorizontalAlignment.Right);
			paginator.AddString ("Υπολ " + this.criteria.Days2.ToString() + " ημ", 14, HorizontalAlignment.Right);
			paginator.AddString ("Υπολ " + this.criteria.Days3.ToString() + " ημ", 14, HorizontalAlignment.Right);
			paginator.AddString ("Υπολ " + this.criteria.Days4.ToString() + " ημ", 14, HorizontalAlignment.Right);
			paginator.LineFinished();
			paginator.SeparatorLine (false);
		}

		protected override void onRun (IReportPaginator paginator)
		{
			// Only the grand totals are reset here; personTotals is reset inside printMainRec for
			// each person.
			this.grandTotals.Reset();
			List<PrimaryKey> keys = this.personsTable.LoadIdentities (this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder());

			for (Int32 i = 0; i < keys.Count; i++)
			{
				if (paginator.Canceled)
				{
					return;
				}

				paginator.NotifyProgress (i * 100 / keys.Count);
				PersonRec personRec = (PersonRec)this.personsTable.LoadRec (keys [i]);

				if (personRec != null)
				{
					this.printMainRec (paginator, personRec);
				}
			}
			paginator.SeparatorLine (false);
			this.grandTotals.Print (paginator, "Γενικά σύνολα");
			paginator.ReportFinished();
		}

		private void printMainRec (IReportPaginator paginator, PersonRec personRec)
		{
			Decimal remainingAmount = personRec.Ypoloipo;

			// Vendor balances are negated. For either kind, only a positive result is aged; zero
			// or a negative result returns before anything is printed.
			if (personRec is VendorRec)
			{
				remainingAmount *= -1;
			}

			if (remainingAmount <= 0)
			{
				return;
			}
			this.personTotals.Reset();

			paginator.AddString (personRec.PersonCode, 10, HorizontalAlignment.Left);
			paginator.AddString (personRec.Company, 30, HorizontalAlignment.Left);
			paginator.AddString (personRec.Contact1, 30, HorizontalAlignment.Left);
			paginator.AddString (personRec.Phone1, 15, HorizontalAlignment.Left);
			paginator.AddString (personRec.Phone2, 15, HorizontalAlignment.Left);
			paginator.AddString (personRec.Fax, 15, HorizontalAlignment.Left);
			// Any record that is not a CustomerRec is cast to VendorRec for the representative
			// code, and the same cast is used for the code on the next line.
			paginator.AddString (personRec is CustomerRec ? ((CustomerRec)personRec).SalesMan : ((VendorRec)personRec).Antiprosopos, 4, HorizontalAlignment.Left);
			paginator.AddString (personRec is CustomerRec ? ((CustomerRec)personRec).PriceCode : ((VendorRec)personRec).PrPlhr, 1, HorizontalAlignment.Left);
			paginator.LineFinished (personRec);

			// In totals-only mode, the separator and the transaction lines are left out, but the
			// person header and the person totals are still printed.
			if (!this.criteria.TotalsOnly)
			{
				paginator.SeparatorLine (false);
			}

			// Transactions are sorted newest first, so the balance is matched against the most
			// recent invoices and older ones take only what remains.
			foreach (SalePurchaseBaseRec rec in this.txnsTable.LoadMany (SqlSyntax.EscapeName (this.personsFieldName) + " = " + database.Driver.FormatString (personRec.PersonCode), "INVDTE DESC"))
			{
				if (remainingAmount <= 0)
				{
					break;
				}

				Boolean updatesBalance = false;
				Int32 postingSign = 0;

				// A transaction with no related invoice code keeps updatesBalance false and a sign
				// of 0, so it is skipped.
				if (rec is SaleRec && ((SaleRec)rec).RelatedInvCode != null)
				{
					postingSign = ((SaleRec)rec).RelatedInvCode.CustomerPostingSign;
					updatesBalance = ((SaleRec)rec).RelatedInvCode.CustomerPostingUpdate;
				}
				else if (rec is PurchRec && ((PurchRec)rec).RelatedInvCode != null)
				{
					postingSign = ((PurchRec)rec).RelatedInvCode.VendorPostingSign;
					updatesBalance = ((PurchRec)rec).RelatedInvCode.VendorPostingUpdate;
				}

				if (updatesBalance && postingSign != 0)
				{
					Decimal[] amounts = new Decimal [4];

					// Takes the smaller of the remaining balance and the signed invoice amount.
					// For example, with a balance of 500 and invoices of 300 then 400, the first
					// takes 300 and leaves 200, the second takes 200 and leaves 0, and the next
					// pass breaks. A negative signed amount is always the smaller one, so it is
					// taken whole and raises remainingAmount.
					Decimal amountForThis = remainingAmount >= rec.InvoiceAmount * postingSign ? rec.InvoiceAmount * postingSign : remainingAmount;
					remainingAmount -= amountForThis;

					// Tries the thresholds from the last index down and stops at the first cutoff
					// the invoice date is older than. With the defaults 30, 60, 90 and 120, a
					// 100-day-old invoice fails the 120 cutoff and passes the 90 cutoff, so it
					// lands in bucket 2. A 10-day-old invoice matches no cutoff and counts only
					// toward Total.
					for (Int32 i = 3; i >= 0; i--)
					{
						DateTime relative  = DateTime.Today.AddDays (this.criteria.Thresholds [i] * -1);
						if (rec.InvDate < relative)
						{
							amounts [i] = amountForThis;
							break;
						}
					}

					if (!this.criteria.TotalsOnly)
					{
						paginator.AddDate (rec.InvDate, 8);
						paginator.AddString (rec.GetFriendlyIdentification(), 15, HorizontalAlignment.Left);
						paginator.AddDecimal (rec.InvoiceAmount * postingSign, 14, 2);
						paginator.AddDecimal (amountForThis, 14, 2);

						for (Int32 i = 0; i < 4; i++)
						{
							// A zero bucket prints as an empty cell, so unused buckets stay blank.
							if (amounts [i] == 0)
							{
								paginator.AddEmptyCell (14);
							}
							else
							{
								paginator.AddDecimal (amounts [i], 14, 2);
							}
						}

						paginator.LineFinished (rec);
					}
					this.personTotals.Update (amountForThis, amounts);
				}
			}

			// Balance not covered by any transaction is shown on one line and added to Total with
			// no bucket.
			if (remainingAmount > 0)
			{
				if (!this.criteria.TotalsOnly)
				{
					paginator.AddEmptyCell (8);
					paginator.AddString ("Απογραφή", 15, HorizontalAlignment.Left);
					paginator.AddEmptyCell (14);
					paginator.AddDecimal (remainingAmount, 14, 2);
					paginator.LineFinished();
				}

				// A fresh zero array keeps the leftover amount out of every bucket.
				this.personTotals.Update (remainingAmount, new Decimal [4]);
			}

			if (!this.criteria.TotalsOnly)
			{
				paginator.SeparatorLine (false);
			}
			this.personTotals.Print (paginator, "Σύνολα");
			paginator.LineFinished();
			// The grand totals receive the person totals only after all of the person's lines have
			// been printed.
			this.grandTotals.Update (this.personTotals.Total, this.personTotals.Periods);
		}
	}
}
