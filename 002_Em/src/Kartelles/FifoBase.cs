/*
 * Holds the company source and the date range of a FIFO ledger, plus the entries collection to be
 * filled. The source and the range are fixed at construction and exposed read-only. The collection
 * starts empty, and subclasses fill it through the protected field.
 */
using System;

namespace Em.Kartelles
{

	public class FifoBase
	{

		#region Protected
		protected KartellaCompanySource		companySource;
		protected DateTime					fromDate;
		protected DateTime					toDate;
		protected FifoEntriesCollection		entries;
		#endregion

		public FifoBase(KartellaCompanySource companySource, DateTime fromDate, DateTime toDate)
		{
			this.companySource = companySource;
			this.fromDate = fromDate;
			this.toDate = toDate;

			entries = new FifoEntriesCollection();
		}

		public KartellaCompanySource CompanySource
		{
			get { return companySource; }
		}

		public DateTime FromDate
		{
			get { return fromDate; }
		}

		public DateTime ToDate
		{
			get { return toDate; }
		}

		public FifoEntriesCollection Entries
		{
			get { return entries; }
		}

	}

}
