using System;
using System.Collections.Generic;
using EvriRio;

namespace Em.Kartelles
{

	/// <summary>
	/// One company that a ledger card reads, with one year source for every existing year
	/// database of the company within the date range, oldest first. An unset date
	/// (DateTime.MinValue) leaves that side of the range open.
	/// </summary>
	public class KartellaCompanySource
	{

		#region Private
		Company company;
		List<KartellaCompanyYearSource> yearSources = new List<KartellaCompanyYearSource>();
		#endregion

		public KartellaCompanySource(Company company, DateTime fromDate, DateTime toDate)
		{
			this.company = company;

			List<Year> years = company.Table.Database.Driver.GetExistingDatabasesYears(company.Id, "em");
			years.Sort();
			foreach (Year year in years)
			{
				if (fromDate != DateTime.MinValue && year.ToInteger(true) < fromDate.Year) continue;
				if (toDate != DateTime.MinValue && year.ToInteger(true) > toDate.Year) continue;
				yearSources.Add(new KartellaCompanyYearSource(company, year, yearSources.Count == 0));
			}
		}

		public Company Company
		{
			get { return company; }
		}

		public List<KartellaCompanyYearSource> YearSources
		{
			get { return yearSources; }
		}

		public void OpenDatabases(EmEnvironment environment)
		{
			foreach (KartellaCompanyYearSource yearSource in yearSources)
				yearSource.OpenDatabase(environment);
		}

		public void CloseDatabases()
		{
			foreach (KartellaCompanyYearSource yearSource in yearSources)
				yearSource.CloseDatabase();
		}

	}

}
