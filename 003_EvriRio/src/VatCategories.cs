using System.Collections.Generic;

using EvriRio.DAL;

namespace EvriRio
{
	/// <summary>
	/// List of vat categories.
	/// </summary>

	public class VatCategories : Dictionary<string, VatCategory>
	{
		/// <summary>
		/// Return the title of the category or empty string if
		/// provided code was not found.
		/// </summary>

		public string GetTitle(string code)
		{
			// Lookup is by exact key. An unknown code gives an empty title instead of an
			// exception, and a null code throws from ContainsKey.
			if (ContainsKey(code))
				return this[code].Title;
			else
				return string.Empty;
		}

		/// <summary>
		/// Return the zero vat category.
		/// </summary>

		public VatCategory FindZeroVatCategory()
		{
			// Dictionary order is not defined, so when several categories have 0 percent, which
			// one is returned is not fixed.
			foreach (VatCategory category in Values)
			{
				if (category.Percentage == 0)
					return category;
			}

			return null;
		}

		/// <summary>
		/// Get the percentage or  0 if provided code was not found.
		/// </summary>

		public decimal GetPercentageOrZero(string code)
		{
			// A 0 result cannot tell an unknown code from a real zero-rate category.
			if (ContainsKey(code))
				return this[code].Percentage;
			else
				return 0;
		}
	}

	/// <summary>
	/// Vat (tax) category.
	/// </summary>

	public class VatCategory
	{
		/// <summary>
		/// Values are fixed at construction and can only be read afterwards.
		/// </summary>
		private decimal percentage = 0;
		private string code = string.Empty;
		private string title = string.Empty;

		public VatCategory()
		{
		}

		public VatCategory(string code, string title, decimal percentage)
		{
			this.code = code;
			this.title = title;
			this.percentage = percentage;
		}

		/// <summary>
		/// Code.
		/// </summary>

		public string Code
		{
			get { return code; }
		}

		/// <summary>
		/// Title.
		/// </summary>

		public string Title
		{
			get { return title; }
		}

		/// <summary>
		/// Percentage.
		/// </summary>

		public decimal Percentage
		{
			get { return percentage; }
		}
	}
}
