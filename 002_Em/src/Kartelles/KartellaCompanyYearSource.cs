using System;
using EvriRio;

namespace Em.Kartelles
{

	/// <summary>
	/// One fiscal year of a company that a ledger card reads. The year's database is opened by
	/// OpenDatabase, or on first use when nobody opened it; a year without a database gives a
	/// null Database and is skipped by the cards.
	/// </summary>
	public class KartellaCompanyYearSource
	{

		#region Private
		Company		company;
		Year		year;
		bool		isFirstYear;
		EmDatabase	database;
		bool		openTried;
		#endregion

		public KartellaCompanyYearSource(Company company, Year year, bool isFirstYear)
		{
			this.company = company;
			this.year = year;
			this.isFirstYear = isFirstYear;
		}

		public Year Year
		{
			get { return year; }
		}

		/// <summary>
		/// Only the first year of the range gives the opening (prior) totals; later years add
		/// their entries.
		/// </summary>
		public bool IsFirstYear
		{
			get { return isFirstYear; }
		}

		public EmDatabase Database
		{
			get
			{
				if (database == null && !openTried)
				{
					EmEnvironment environment = company.Table.Database.Environment as EmEnvironment;
					OpenDatabase(environment ?? new EmEnvironment(company.Table.Database.Environment));
				}
				return database;
			}
		}

		public void OpenDatabase(EmEnvironment environment)
		{
			openTried = true;
			if (database != null) return;

			EmDatabase db = new EmDatabase(environment, company.Id, year);
			if (!db.DatabaseExists()) return;
			db.OpenDatabase(false);
			database = db;
		}

		public void CloseDatabase()
		{
			if (database != null)
			{
				database.CloseDatabase();
				database.Driver.Disconnect();
				database = null;
			}
			openTried = false;
		}

	}

}
