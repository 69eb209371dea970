using System;
using EvriRio.UnitTesting;

namespace EvriRio
{
	/// <summary>
	/// Supports commonly executed date-related tasks.
	/// </summary>
	public static class QuarofenDate
	{
		/// <summary>
		/// Gets the start of the week corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>Start of the week corresponding to the specified date.</returns>
		public static DateTime StartOfWeek(DateTime date)
		{
			// DayOfWeek numbers Sunday as 0, so Sunday is handled separately to keep Monday as the
			// first day of the week.
			int dow = (int)date.DayOfWeek;
			if(dow == 0)
			{
				return date.AddDays(-6);
			}
			else
			{
				// Example: Thursday (4) moves back 3 days to Monday.
				return date.AddDays((dow - 1) * -1);
			}
		}

		/// <summary>
		/// Gets the end of the week corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>End of the week corresponding to the specified date.</returns>
		public static DateTime EndOfWeek(DateTime date)
		{
			// Weeks end on Sunday; a Sunday input is returned unchanged.
			int dow = (int)date.DayOfWeek;
			if(dow == 0)
			{
				return date;
			}
			else
			{
				// Example: Thursday (4) moves forward 3 days to Sunday.
				return date.AddDays(7 - dow);
			}
		}

		/// <summary>
		/// Gets the start of the previous week of the week corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>Start of previous week of the week corresponding to the specified date.</returns>
		public static DateTime StartOfPreviousWeek(DateTime date)
		{
			return StartOfWeek(date.AddDays(-7));
		}

		/// <summary>
		/// Gets the end of the previous week of the week corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>End of previous week of the week corresponding to the specified date.</returns>
		public static DateTime EndOfPreviousWeek(DateTime date)
		{
			return EndOfWeek(date.AddDays(-7));
		}

		/// <summary>
		/// Gets the start of the next week of the week corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>Start of next week of the week corresponding to the specified date.</returns>
		public static DateTime StartOfNextWeek(DateTime date)
		{
			return StartOfWeek(date.AddDays(7));
		}

		/// <summary>
		/// Gets the end of the next week of the week corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>End of next week of the week corresponding to the specified date.</returns>
		public static DateTime EndOfNextWeek(DateTime date)
		{
			return EndOfWeek(date.AddDays(7));
		}

		/// <summary>
		/// Gets the start of the month of the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>Start of the month corresponding to the specified date.</returns>
		public static DateTime StartOfMonth(DateTime date)
		{
			// Only days are subtracted, so the time of day carries over into the result.
			return date.AddDays((date.Day - 1) * -1);
		}

		/// <summary>
		/// Gets the end of the month of the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>End of the month corresponding to the specified date.</returns>
		public static DateTime EndOfMonth(DateTime date)
		{
			// Example: 5 Feb 2015 gives 28 - 5 = 23, which lands on 28 Feb.
			int days = DateTime.DaysInMonth(date.Year, date.Month) - date.Day;
			return date.AddDays(days);
		}

		/// <summary>
		/// Gets the start of the previous month of the month corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>Start of the previous month of the month corresponding to the specified date.</returns>
		public static DateTime StartOfPreviousMonth(DateTime date)
		{
			// AddMonths clamps the day to the shorter month, for example 31 Mar becomes 28 Feb,
			// which still falls in the intended month.
			return StartOfMonth(date.AddMonths(-1));
		}

		/// <summary>
		/// Gets the end of the previous month of the month corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>End of the previous month of the month corresponding to the specified date.</returns>
		public static DateTime EndOfPreviousMonth(DateTime date)
		{
			return EndOfMonth(date.AddMonths(-1));
		}

		/// <summary>
		/// Gets the start of the next month of the month corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>Start of the next month of the month corresponding to the specified date.</returns>
		public static DateTime StartOfNextMonth(DateTime date)
		{
			return StartOfMonth(date.AddMonths(1));
		}

		/// <summary>
		/// Gets the end of the next month of the month corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>End of the next month of the month corresponding to the specified date.</returns>
		public static DateTime EndOfNextMonth(DateTime date)
		{
			return EndOfMonth(date.AddMonths(1));
		}

		/// <summary>
		/// Gets the start of the year of the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>Start of the year corresponding to the specified date.</returns>
		public static DateTime StartOfYear(DateTime date)
		{
			// Year-based results are rebuilt from the year alone, so their time is midnight,
			// unlike the week and month helpers, which keep the input time.
			return new DateTime(date.Year, 1, 1);
		}

		/// <summary>
		/// Gets the end of the year of the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>End of the year corresponding to the specified date.</returns>
		public static DateTime EndOfYear(DateTime date)
		{
			return new DateTime(date.Year, 12, 31);
		}

		/// <summary>
		/// Gets the start of the previous year of the year corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>Start of the previous year of the year corresponding to the specified date.</returns>
		public static DateTime StartOfPreviousYear(DateTime date)
		{
			// Year 1 would throw here, because year 0 is outside the range of DateTime.
			return new DateTime(date.Year - 1, 1, 1);
		}

		/// <summary>
		/// Gets the end of the previous year of the year corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>End of the previous year of the year corresponding to the specified date.</returns>
		public static DateTime EndOfPreviousYear(DateTime date)
		{
			return new DateTime(date.Year - 1, 12, 31);
		}

		/// <summary>
		/// Gets the start of the next year of the year corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>Start of the next year of the year corresponding to the specified date.</returns>
		public static DateTime StartOfNextYear(DateTime date)
		{
			return new DateTime(date.Year + 1, 1, 1);
		}

		/// <summary>
		/// Gets the end of the next year of the year corresponding to the specified date.
		/// </summary>
		/// <param name="date">Specified date.</param>
		/// <returns>End of the next year of the year corresponding to the specified date.</returns>
		public static DateTime EndOfNextYear(DateTime date)
		{
			return new DateTime(date.Year + 1, 12, 31);
		}
	}

	/// <summary>
	/// Uses the project's own TestClass and Assert types; the test covers only a mid-week date in
	/// February 2015.
	/// </summary>
	[TestClass]
	class TestQuarofenDate
	{
		[TestMethod]
		private void test()
		{
			// Thursday, 5th Feb of 2015.
			DateTime now = new DateTime(2015, 2, 5).Date;

			Assert.AreEqual(QuarofenDate.StartOfWeek(now), new DateTime(2015, 2, 2).Date);
			Assert.AreEqual(QuarofenDate.EndOfWeek(now), new DateTime(2015, 2, 8).Date);
			Assert.AreEqual(QuarofenDate.StartOfMonth(now), new DateTime(2015, 2, 1).Date);
			Assert.AreEqual(QuarofenDate.EndOfMonth(now), new DateTime(2015, 2, 28).Date);
			Assert.AreEqual(QuarofenDate.StartOfYear(now), new DateTime(2015, 1, 1).Date);
			Assert.AreEqual(QuarofenDate.EndOfYear(now), new DateTime(2015, 12, 31).Date);
			Assert.AreEqual(QuarofenDate.StartOfPreviousWeek(now), new DateTime(2015, 1, 26).Date);
			Assert.AreEqual(QuarofenDate.EndOfPreviousWeek(now), new DateTime(2015, 2, 1).Date);
			Assert.AreEqual(QuarofenDate.StartOfPreviousMonth(now), new DateTime(2015, 1, 1).Date);
			Assert.AreEqual(QuarofenDate.EndOfPreviousMonth(now), new DateTime(2015, 1, 31).Date);
			Assert.AreEqual(QuarofenDate.StartOfPreviousYear(now), new DateTime(2014, 1, 1).Date);
			Assert.AreEqual(QuarofenDate.EndOfPreviousYear(now), new DateTime(2014, 12, 31).Date);
		}
	}
}
