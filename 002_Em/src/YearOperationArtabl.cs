/*
 * Copies the parameter table into the next year's database, one PIN_CODE group at a time, and then
 * copies the comments table. This only happens when a year is opened; closing a year does nothing
 * here. Some groups are copied with certain numbered PA_PAR fields cleared. For the
 * document-numbering groups, those fields are cleared only when the user chose to reset invoice
 * numbering.
 */
namespace Em
{
	public class YearOperationArtabl : YearOperation
	{
		public YearOperationArtabl()
		{
			caption = "Παράμετροι";
		}

		protected override void onRun()
		{
			// Empty list: the group is copied with no field cleared.
			string[] noFieldsToClear = new string[0];
			string[] FieldsToClear_PA = new string[30];
			string[] FieldsToClear_FPA = new string[] { "PA_PAR10", "PA_PAR11", "PA_PAR12", "PA_PAR13" };
			string[] FieldsToClear_SinSot = new string[] { "PA_PAR01", "PA_PAR02", "PA_PAR03", "PA_PAR04", "PA_PAR05", "PA_PAR06", "PA_PAR07", "PA_PAR08", "PA_PAR09", "PA_PAR10", "PA_PAR11", "PA_PAR12", "PA_PAR13", "PA_PAR14", "PA_PAR15" };
			string[] FieldsToClear_SLM = new string[] { "PA_PAR03", "PA_PAR04", "PA_PAR05", "PA_PAR06", "PA_PAR07", "PA_PAR08", "PA_PAR09", "PA_PAR10", "PA_PAR11", "PA_PAR12", "PA_PAR13", "PA_PAR14" };

			// Fills PA_PAR01 to PA_PAR30, e.g. i = 7 pads to "07", giving "PA_PAR07", and i = 30
			// gives "PA_PAR30".
			for (int i = 1; i <= 30; ++i)
			{
				FieldsToClear_PA[i - 1] = "PA_PAR" + i.ToString().PadLeft(2, '0');
			}

			// Άνοιγμα Χρήσης
			if (info.IsOpeningYear)
			{
				copyArtablRecords("AGR", noFieldsToClear);
				copyArtablRecords("PVL", noFieldsToClear);
				copyArtablRecords("EIS", noFieldsToClear);
				copyArtablRecords("PLR", noFieldsToClear);
				copyArtablRecords("ATT", noFieldsToClear);
				copyArtablRecords("DIA", noFieldsToClear);
				copyArtablRecords("PAR", noFieldsToClear);
				copyArtablRecords("COR", noFieldsToClear);
				copyArtablRecords("ECO", noFieldsToClear);

				// One choice covers the whole group of codes below, so they are either all reset
				// or all kept, with fields PA_PAR01 to PA_PAR15 cleared when reset.
				string[] fields = info.ResetInvoicesNumbering ? FieldsToClear_SinSot : noFieldsToClear;
				copyArtablRecords("SIN", fields);
				copyArtablRecords("SOT", fields);
				copyArtablRecords("EI1", fields);
				copyArtablRecords("PL1", fields);
				copyArtablRecords("ATS", fields);
				copyArtablRecords("SDI", fields);
				copyArtablRecords("SPA", fields);
				copyArtablRecords("CO1", fields);
				copyArtablRecords("EC1", fields);

				copyArtablRecords("HEJ", noFieldsToClear);
				copyArtablRecords("HES", noFieldsToClear);
				copyArtablRecords("HIA", noFieldsToClear);
				copyArtablRecords("HIP", noFieldsToClear);
				copyArtablRecords("HMA", noFieldsToClear);
				copyArtablRecords("HMP", noFieldsToClear);
				copyArtablRecords("HDI", noFieldsToClear);
				copyArtablRecords("HPA", noFieldsToClear);
				copyArtablRecords("HCO", noFieldsToClear);

				copyArtablRecords("AXT", noFieldsToClear);
				copyArtablRecords("AXS", noFieldsToClear);
				copyArtablRecords("BNK", noFieldsToClear);
				copyArtablRecords("MES", noFieldsToClear);
				copyArtablRecords("TER", noFieldsToClear);
				copyArtablRecords("TRM", noFieldsToClear);
				copyArtablRecords("XVR", noFieldsToClear);

				copyArtablRecords("CAT", noFieldsToClear);
				copyArtablRecords("CLA", noFieldsToClear);
				copyArtablRecords("DRM", noFieldsToClear);
				copyArtablRecords("FTR", noFieldsToClear);
				copyArtablRecords("JOB", noFieldsToClear);
				copyArtablRecords("PRA", noFieldsToClear);
				copyArtablRecords("SHP", noFieldsToClear);
				copyArtablRecords("SKK", noFieldsToClear);

				copyArtablRecords("GRC", noFieldsToClear);
				copyArtablRecords("GRV", noFieldsToClear);

				// These groups always clear their own field lists, whatever the user chose.
				copyArtablRecords("FPA", FieldsToClear_FPA);
				copyArtablRecords("ANT", FieldsToClear_PA);
				copyArtablRecords("SLM", FieldsToClear_SLM);
				copyArtablRecords("SL1", FieldsToClear_PA);
				copyArtablRecords("CLE", noFieldsToClear);
				copyArtablRecords("SZE", noFieldsToClear);
				copyArtablRecords("3DE", noFieldsToClear);
				copyArtablRecords("CLG", noFieldsToClear);
				copyArtablRecords("SZG", noFieldsToClear);
				copyArtablRecords("3DG", noFieldsToClear);

				// The comments table goes through the same block copy, with an empty filter and no
				// fields cleared.
				copyRecordsBlock(currEmDatabase.Comments, nextEmDatabase.Comments, string.Empty, noFieldsToClear, true);
			}
		}

		// copy a specific ARTABL record
		private void copyArtablRecords(string pin_code, string[] fields_to_clear)
		{
			// The code is passed through the driver's FormatString to build the filter, not joined
			// into the text as it is.
			string filter = "PIN_CODE = " + currEmDatabase.Driver.FormatString(pin_code);
			copyRecordsBlock(currEmDatabase.Artabl, nextEmDatabase.Artabl, filter, fields_to_clear, true);
		}
	}
}
