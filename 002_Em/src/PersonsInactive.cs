/*
 * Lists customers or vendors whose last activity date falls on or before a cutoff date chosen in
 * the criteria. CreateCriteria builds the criteria object and Prepare stores it. onRun then loads
 * the matching person keys, loads each record and hands it to printMainRec, which applies the date
 * test and writes one row. onHeaderNeeded writes the column captions, with widths that match the
 * row cells printMainRec adds. Prepare must run before onRun, because both onRun and printMainRec
 * read the stored criteria.
 */
using System.Windows.Forms;
using EvriRio;
using EvriRio.Reports.Criteria;
using System;
using System.Collections.Generic;

namespace Em
{
	internal class PersonsInactive : EmReportBase
	{
		#region Inner types
		/// <summary>
		/// Adds two criteria to the base person filters: a cutoff date that defaults to three
		/// months before today, and a choice between the D and C columns that defaults to D. The
		/// properties below read them back by key.
		/// </summary>
		public class Criteria : BaseCriteriaPersons
		{
			public Criteria (EmDatabase database, Boolean isCustomers, String caption) : base (database, isCustomers, caption, (isCustomers ? "customers" : "vendors")  + "Inactive")
			{
				this.criteria.Add (new GapCriterio ());
				this.criteria.Add (new SingleDateCriterio ("Ημ/νία τελεταίας κίνησης", "LastTxnDate", DateTime.Today.AddMonths (-3)));

				QuarofenDropDownListOptions options = new QuarofenDropDownListOptions();
				options.Add ("D", "Χρέωση");
				options.Add ("C", "Πίστωση");
				this.criteria.Add (new SelectCriterio ("Στήλη", "TxnColumn", options, "D"));
			}
			
			public DateTime LastTxnDate
			{
				get { return Cv.ToDateTime (this["LastTxnDate"]); }
			}
			
			public Boolean UseDebitColumn
			{
				// Any stored value other than "D" counts as the credit column.
				get { return Cv.ToString (this ["TxnColumn"]) == "D"; }
			}
		}
		#endregion

		#region Data members
		private Criteria criteria;
		private Boolean isCustomers;
		private Table personsTable;
		#endregion
		
		public PersonsInactive (Boolean isCustomers, EmDatabase database) : base (database)
		{
			this.isCustomers = isCustomers;
			this.Caption = isCustomers ? "Μη Ενεργοί Πελάτες" : "Μη Ενεργοί Προμηθευτές";
			// The cast gives both branches of the conditional the common Table type; onRun loads
			// keys and records from this table.
			this.personsTable = isCustomers ? database.Customers : (Table)database.Vendors;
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

			// onRun and printMainRec read this field without a null check.
			this.criteria = (Criteria)criteria;
			return true;
		}

		protected override void onHeaderNeeded (IReportPaginator paginator)
		{
			base.standardPageHeader (paginator);
			paginator.AddString ("Κωδικός", 10, HorizontalAlignment.Left);
			paginator.AddString ("Επωνυμία", 30, HorizontalAlignment.Left);
			paginator.AddString ("Τηλέφωνο 1", 15, HorizontalAlignment.Left);
			paginator.AddString ("Τηλέφωνο 2", 15, HorizontalAlignment.Left);
			paginator.AddString (isCustomers ? "Πωλητής" : "Αντιπρόσωπος", 25, HorizontalAlignment.Left);
			paginator.AddString ("Τελ. κίνηση", 11, HorizontalAlignment.Left);
			paginator.AddString ("Υπόλοιπο", 14, HorizontalAlignment.Right);
			paginator.LineFinished();
			paginator.SeparatorLine (false);
		}

		protected override void onRun (IReportPaginator paginator)
		{
			// Only keys are loaded up front; records are then loaded one at a time, so
			// cancellation and progress are checked between records.
			List<PrimaryKey> keys = this.personsTable.LoadIdentities (this.criteria.GetSqlFilter(), this.criteria.GetSqlOrder());

			for (Int32 i = 0; i < keys.Count; i++)
			{
				if (paginator.Canceled)
				{
					return;
				}

				// Integer percentage: with 4 keys it reports 0, 25, 50 and 75, so 100 is never
				// reported inside the loop. A cancel returns before ReportFinished is called.
				paginator.NotifyProgress (i * 100 / keys.Count);
				PersonRec personRec = (PersonRec)this.personsTable.LoadRec (keys [i]);

				if (personRec != null)
				{
					this.printMainRec (paginator, personRec);
				}
			}
			paginator.ReportFinished();
		}

		private void printMainRec (IReportPaginator paginator, PersonRec personRec)
		{
			DateTime lastTxn = DateTime.MinValue;

			if (personRec is CustomerRec)
			{
				// The column choice maps differently for each kind: for customers D picks LastDate
				// and C picks LastPay, while for vendors D picks LastPay and C picks LastDate.
				lastTxn = this.criteria.UseDebitColumn ? ((CustomerRec)personRec).LastDate : ((CustomerRec)personRec).LastPay;
			}
			else if (personRec is VendorRec)
			{
				lastTxn = this.criteria.UseDebitColumn ? ((VendorRec)personRec).LastPay : ((VendorRec)personRec).LastDate;
			}

			// Only dates strictly after the cutoff are skipped, so a date equal to the cutoff is
			// printed. A record of neither kind keeps MinValue and is always printed.
			if (lastTxn > this.criteria.LastTxnDate)
			{
				return;
			}

			// Stays empty for a record of neither kind, which leaves the representative cell
			// blank.
			String rep = String.Empty;

			if (personRec is CustomerRec)
			{
				rep = this.database.Artabl.Salesmen.GetDescription (((CustomerRec)personRec).SalesMan);
			}
			else if (personRec is VendorRec)
			{
				rep = this.database.Artabl.Antiprosopoi.GetDescription (((VendorRec)personRec).Antiprosopos);
			}

			paginator.AddString (personRec.PersonCode, 10, HorizontalAlignment.Left);
			paginator.AddString (personRec.Company, 30, HorizontalAlignment.Left);
			paginator.AddString (personRec.Phone1, 15, HorizontalAlignment.Left);
			paginator.AddString (personRec.Phone2, 15, HorizontalAlignment.Left);
			paginator.AddString (rep, 25, HorizontalAlignment.Left);
			paginator.AddDate (lastTxn, 11);
			paginator.AddDecimal (personRec.Ypoloipo, 14, 2);
			paginator.LineFinished (personRec);
		}
	}
}
