using System;
using EvriRio;

namespace Em.Kartelles
{

	/// <summary>
	/// Builds the sources of a ledger report from company ids; ids with no company record are
	/// left out.
	/// </summary>
	public class KartellaSourcesFactory
	{

		/// <summary>
		/// companies is the comma-separated id string of a MultiSelectCriterio, e.g. "01,03".
		/// </summary>
		public static KartellaSources CreateForManyCompanies(RootDatabase rootTables, string companies, DateTime fromDate, DateTime toDate)
		{
			KartellaSources sources = new KartellaSources();
			foreach (string companyId in QuarofenStr.CommaStringToList(companies))
			{
				Company company = rootTables.Sysdata.LoadCompany(companyId);
				if (company == null) continue;
				sources.CompanySources.Add(new KartellaCompanySource(company, fromDate, toDate));
			}
			return sources;
		}

		public static KartellaSources CreateForSingleCompany(RootDatabase rootTables, string companyId, DateTime fromDate, DateTime toDate)
		{
			return CreateForManyCompanies(rootTables, companyId, fromDate, toDate);
		}

	}

}
