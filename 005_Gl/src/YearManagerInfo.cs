/*
 * Carries the options and runtime state of a year operation. It is created with the current and
 * next year and the direction, filled by GetUserOptions from a dialog, and passed to YearManager,
 * which sets the two Runtime_ database fields before the operations read them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EvriRio;

namespace Gl
{
	public class YearManagerInfo
	{
		public bool IsOpeningYear;
		public bool IsClosingYear;
		public Year CurrYear;
		public Year NextYear;
		public DateTime FirstPeriodStartingDate;
		public bool Over12PeriodsYear;
		public DateTime OpeningEntriesDate;
		public string OpeningEntriesDescrip;
		/// <summary>
		/// Created with the object, so it is never null.
		/// </summary>
		public List<string> PostingWarnings = new List<string>();

		public GlDatabase Runtime_CurrYearDatabase;
		public GlDatabase Runtime_NextYearDatabase;

		public YearManagerInfo(Year currYear, Year nextYear, bool isOpening)
		{
			IsOpeningYear = isOpening;
			IsClosingYear = !isOpening;
			CurrYear = currYear;
			NextYear = nextYear;
		}
		

		/// <summary>
		/// Builds a dialog whose fields depend on the direction: opening asks only for the first
		/// period's start date, closing asks for the over-twelve-month flag and the opening entries
		/// date and description. The entered values are copied to the fields only when the dialog
		/// returns OK; otherwise it returns false. In the closing case, the opening entries date
		/// and description are already set to their defaults before the dialog is shown.
		/// </summary>
		public bool GetUserOptions(Form ownerForm)
		{
			var form = new QuarofenForm();
			form.Text = "Επιλογές " + (IsOpeningYear ? "Ανοίγματος" : "Κλεισίματος") + " Ετους";
			form.SetSize(16, 60);
			IModel model = new ModelBase();

			if (IsOpeningYear)
			{
				form.Say(1, 1, "Ημ/νία έναρξης πρώτης λογιστικής περιόδου (συνήθως 1η Ιανουαρίου)");
				form.Get(2, 1, 10, "FIRST_PERIOD_FIRST_DATE");
				model["FIRST_PERIOD_FIRST_DATE"] = FirstPeriodStartingDate;
			}
			else
			{
				OpeningEntriesDate = DateTime.Now;
				OpeningEntriesDescrip = "Απογραφή Εναρξης " + NextYear.ToString(true);

				form.Say(1, 1, "Υπερ-δωδεκάμηνη χρήση; (N/O)");
				form.Get(1, 30, 1, "OVER_12_PERIODS_YEAR");
				// Defaults the over-twelve-month answer to "O".
				model["OVER_12_PERIODS_YEAR"] = "O";
				form.Say(3, 1, "Αν όχι, θα δημιουργηθούν εγγραφές έναρξης");
				form.Say(4, 1, "Ημ/νία εγγραφών έναρξης");
				form.Get(4, 30, 10, "OPENING_ENTRIES_DATE");
				model["OPENING_ENTRIES_DATE"] = OpeningEntriesDate; // value needed to pass validation
				form.Say(5, 1, "Περιγραφή εγγραφών έναρξης");
				form.Get(5, 30, 30, "OPENING_ENTRIES_DESCRIP");
				model["OPENING_ENTRIES_DESCRIP"] = OpeningEntriesDescrip; // value needed to pass validation
			}

			form.Bind(model);
			if (form.ShowDialog(ownerForm) != DialogResult.OK)
				return false;

			// All four values are read back from the model, whichever direction was shown.
			FirstPeriodStartingDate = Cv.ToDateTime(model["FIRST_PERIOD_FIRST_DATE"]);
			Over12PeriodsYear = QuarofenStr.Yes(model["OVER_12_PERIODS_YEAR"]);
			OpeningEntriesDate = Cv.ToDateTime(model["OPENING_ENTRIES_DATE"]);
			OpeningEntriesDescrip = Cv.ToString(model["OPENING_ENTRIES_DESCRIP"]);

			return true;
		}
	}
}
