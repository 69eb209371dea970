using System;

namespace Em.Kartelles
{

	/// <summary>
	/// Shared state for ledger cards: the company source, the date range and the collected
	/// entries, oldest first.
	/// </summary>
	public class KartellaBase
	{

		#region Protected
		protected KartellaCompanySource		companySource;
		protected DateTime					fromDate;
		protected DateTime					toDate;
		protected KartellaEntriesCollection	entries;
		#endregion

		public KartellaBase(KartellaCompanySource companySource, DateTime fromDate, DateTime toDate)
		{
			this.companySource = companySource;
			this.fromDate = fromDate;
			this.toDate = toDate;

			entries = new KartellaEntriesCollection();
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

		public KartellaEntriesCollection Entries
		{
			get { return entries; }
		}

	}

}
