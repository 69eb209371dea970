using System;
using System.Collections.Generic;

namespace Em.Kartelles
{

	/// <summary>
	/// The companies a ledger report reads. Reports open the databases in Prepare and close them
	/// after the run.
	/// </summary>
	public class KartellaSources
	{

		#region Private
		List<KartellaCompanySource> companySources = new List<KartellaCompanySource>();
		#endregion

		public List<KartellaCompanySource> CompanySources
		{
			get { return companySources; }
		}

		public void OpenDatabases(EmEnvironment environment)
		{
			foreach (KartellaCompanySource companySource in companySources)
				companySource.OpenDatabases(environment);
		}

		public void CloseDatabases()
		{
			foreach (KartellaCompanySource companySource in companySources)
				companySource.CloseDatabases();
		}

	}

}
