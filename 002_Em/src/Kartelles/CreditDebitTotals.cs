/*
 * Holds debit and credit sums in three buckets: before the period, inside it, and progressive.
 * Every update method adds to progressive alongside its own bucket, so progressive equals the
 * other two added together. Each balance is debit minus credit; for example, a before-period debit
 * of 100 and credit of 40 plus a period debit of 30 give a progressive balance of 90.
 */
using EvriRio;

namespace Em.Kartelles
{
	public class CreditDebitTotals
	{
		public decimal BeforePeriodDebit;
		public decimal BeforePeriodCredit;
		public decimal PeriodDebit;
		public decimal PeriodCredit;
		public decimal ProgressiveDebit;
		public decimal ProgressiveCredit;

		public decimal BeforePeriodBalance
		{
			get { return this.BeforePeriodDebit - this.BeforePeriodCredit; }
		}

		public decimal PeriodBalance
		{
			get { return this.PeriodDebit - this.PeriodCredit; }
		}

		public decimal ProgressiveBalance
		{
			get { return this.ProgressiveDebit - this.ProgressiveCredit; }
		}

        public void Reset()
		{
			BeforePeriodDebit = 0;
			BeforePeriodCredit = 0;
			PeriodDebit = 0;
            PeriodCredit = 0;
			ProgressiveDebit = 0;
			ProgressiveCredit = 0;
		}

		public void UpdateBeforePeriod(decimal debit, decimal credit)
		{
			this.BeforePeriodDebit += debit;
			this.BeforePeriodCredit += credit;
			this.ProgressiveDebit += debit;
			this.ProgressiveCredit += credit;
		}

		/// <summary>
		/// Adds only the other object's before-period sums, both here and to progressive, and
		/// leaves out its period figures.
		/// </summary>
		public void UpdateBeforePeriod(CreditDebitTotals otherTotals)
		{
			this.BeforePeriodDebit += otherTotals.BeforePeriodDebit;
			this.BeforePeriodCredit += otherTotals.BeforePeriodCredit;
			this.ProgressiveDebit += otherTotals.BeforePeriodDebit;
			this.ProgressiveCredit += otherTotals.BeforePeriodCredit;
		}

		public void UpdateInPeriod(decimal debit, decimal credit)
		{
			this.PeriodDebit += debit;
			this.PeriodCredit += credit;
			this.ProgressiveDebit += debit;
			this.ProgressiveCredit += credit;
		}

		/// <summary>
		/// Overwrites all six fields with the argument's values.
		/// </summary>
		public void CopyFrom(CreditDebitTotals target)
		{
			BeforePeriodDebit = target.BeforePeriodDebit;
			BeforePeriodCredit = target.BeforePeriodCredit;
			
			PeriodDebit = target.PeriodDebit;
			PeriodCredit = target.PeriodCredit;
			
			ProgressiveDebit = target.ProgressiveDebit;
			ProgressiveCredit = target.ProgressiveCredit;
		}
	}
}
