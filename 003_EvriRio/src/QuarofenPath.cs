using System.Windows.Forms;

namespace EvriRio
{
	public static class QuarofenPath
	{
		/// <summary>
		/// Builds a path relative to application installation folder.
		/// </summary>
		/// <returns></returns>
		public static string GetApplicationRelativePath()
		{
			return GetApplicationRelativePath(null, null, null);
		}
		/// <summary>
		/// Builds a path relative to application installation folder.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static string GetApplicationRelativePath(string name)
		{
			return GetApplicationRelativePath(null, null, name);
		}
		/// <summary>
		/// Builds a path relative to specific company/year folder under application installation folder.
		/// </summary>
		/// <param name="companyId"></param>
		/// <param name="year"></param>
		/// <returns></returns>
		public static string GetApplicationRelativePath(string companyId, Year year)
		{
			return GetApplicationRelativePath(companyId, year, null);
		}
		/// <summary>
		/// Builds a path relative to specific company/year folder under application installation folder.
		/// </summary>
		/// <param name="companyId"></param>
		/// <param name="year"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static string GetApplicationRelativePath(string companyId, Year year, string name)
		{
			// Builds the path by plain concatenation with backslashes, and never checks that the
			// folder exists.
			string result = string.Empty;
			result += Application.StartupPath;
			// The year folder is added only inside a company folder; a year without a company is
			// ignored.
			if (companyId != null)
			{
				// Example: company "01", year Id 2020, name "x.db" gives
				// StartupPath\CMP01\ET2020\x.db.
				result += "\\" + "CMP" + companyId;
				if (year != null)
					result += "\\" + "ET" + year.Id;
			}
			if (name != null)
				result += "\\" + name;
			return result;
		}
	}
}
