/*
 * Builds a month-by-month comparison of this year against last year for the "arcust" table when
 * isSales is set, or "apvend" otherwise. OnLoad runs calculateAmounts through Quest.Progress,
 * which reads every record's ISTORIKO text and fills the two twelve-element arrays. OnShown
 * expects those arrays filled: it turns them into twelve month rows plus a totals row, each with
 * difference and percentage change, and binds them to a read-only grid.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EvriRio;

namespace Em
{
	public class SalesPurchasesImageForm : QuarofenForm
	{
		private bool isSales;
		private EmDatabase database;
		private IModel formModel;
		/// <summary>
		/// Index 0 to 11 is the month, matching the month names in OnShown.
		/// </summary>
		private decimal[] this_year = new decimal[12];
		private decimal[] last_year = new decimal[12];


		public SalesPurchasesImageForm(bool isSales, EmDatabase database)
		{
			this.isSales	= isSales;
			this.database	= database;
			this.Text		= "Γενική εικόνα " + ((isSales) ? "Πωλήσεων" : "Αγορών");

			this.SetSize(14, 100);
			this.CloseOnEscape = true;
		}


		protected override void OnLoad(EventArgs e)
		{
			Quest.Progress("Υπολογισμός συνόλων", calculateAmounts, null, this);
			base.OnLoad(e);
		}

		protected override void OnShown(EventArgs e)
		{
			ModelList list = new ModelList();
			string[] months = new string[] { "Ιανουάριος", "Φεβρουάριος", "Μάρτιος", "Απρίλιος", "Μάιος", "Ιούνιος",
				"Ιούλιος", "Αύγουστος", "Σεπτέμβριος", "Οκτώβριος", "Νοέμβριος", "Δεκέμβριος" };
			decimal diff, percentage, sum_ty, sum_ly;
			sum_ty = 0m; sum_ly = 0m;
			

			for (int i = 0; i < 12; i++)
			{
				diff = this_year[i] - last_year[i];
				// Zero difference gives 0%; a nonzero difference over a zero base gives 100%;
				// otherwise the change is relative, e.g. 150 against 120 gives diff 30 and 25%,
				// while 90 against 120 gives -25%.
				if (diff == 0)
				{
					percentage = 0m;
				}
				else if (last_year[i] == 0)
				{
					percentage = 100m;
				}
				else
				{
					percentage = (diff / last_year[i]) * 100m;
				}

				ModelBase mdl = new ModelBase();
				mdl["MONTH"]		= months[i];
				mdl["TY"]			= this_year[i];
				mdl["LY"]			= last_year[i];
				mdl["DIFF"]			= diff;
				mdl["PC"]			= percentage;

				list.Add(mdl);

				sum_ty += this_year[i];
				sum_ly += last_year[i];
			}

			// add ending sums
			diff = sum_ty - sum_ly;
			// The totals row applies the same percentage rule to the yearly sums.
			if (diff == 0)
			{
				percentage = 0m;
			}
			else if (sum_ly == 0)
			{
				percentage = 100m;
			}
			else
			{
				percentage = (diff / sum_ly) * 100m;
			}

			ModelBase mdl1 = new ModelBase();
			mdl1["MONTH"]	= "Σύνολα";
			mdl1["TY"]		= sum_ty;
			mdl1["LY"]		= sum_ly;
			mdl1["DIFF"]	= diff;
			mdl1["PC"]		= percentage;

			list.Add(mdl1);

			// construct grid to bind the modellist
			QuarofenGridColumnCollection gridColumns = new QuarofenGridColumnCollection();
			gridColumns.Add(new QuarofenGridColumn("MONTH", "Περίοδος", 15, -1, HorizontalAlignment.Left, null));
			gridColumns.Add(new QuarofenGridColumn("TY", "Τρέχουσα χρήση", 15, 2, HorizontalAlignment.Right, null));
			gridColumns.Add(new QuarofenGridColumn("LY", "Προηγ. χρήση", 15, 2, HorizontalAlignment.Right, null));
			gridColumns.Add(new QuarofenGridColumn("DIFF", "Διαφορά", 12, 2, HorizontalAlignment.Right, null));
			gridColumns.Add(new QuarofenGridColumn("PC", "% μεταβολή", 6, 2, HorizontalAlignment.Right, null));

			// The grid reads the "Lines" key of formModel, which is set just before binding.
			QuarofenGrid grid = this.Grid(1, 1, 14, 100, "Lines", gridColumns, ModelBase.DefaultFactory);
			grid.ReadOnly = true;
			formModel = new ModelBase();
			formModel["Lines"] = list;
			this.Bind(formModel);
		}

		private void calculateAmounts(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;
			worker.ReportProgress(0, "Φόρτωση...");
			string table = isSales ? "arcust" : "apvend";
			ModelList list = this.database.GetTable(table).LoadMany(string.Empty, string.Empty, "ISTORIKO");
			int recno;

			// initialize arrays with zeroes
			for (int i = 0; i < 12; i++)
			{
				// Arrays are reset so repeated calculations start from zero.
				this_year[i]	= 0m;
				last_year[i]	= 0m;
			}

			recno = 0;
			foreach (Record rec in list)
			{
				// Progress is taken before incrementing, so four records report 0, 25, 50 and 75;
				// the division only runs when the list has records.
				worker.ReportProgress(recno * 100 / list.Count, "Εκτέλεση...");
				recno++;

				string istoriko = Cv.ToString(rec["ISTORIKO"]);

				for (int i = 0; i < 12; i++)
				{
					// Periods 0 to 11 of each record's ISTORIKO are added to this year, and
					// periods 12 to 23 to last year.
					this_year[i] += QuarofenStr.GetMonthlySum(istoriko, i);
					last_year[i] += QuarofenStr.GetMonthlySum(istoriko, i + 12);
				}
			}
		}
	}
}
