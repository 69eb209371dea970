/*
 * Renumbers sales and purchase series in the em database, for rows whose INVCODE sorts below 'Ω',
 * so that series 15 becomes 1 and series 1 to 14 move up by one, all inside one transaction. The
 * same two updates run on sales, purchases and their lines. Then the SIN/SOT rows of Artabl have
 * their fifteen per-series values rotated to match.
 */
using System;
using System.Linq;
using EvriRio;
using EvriRio.DAL;
using Em;

namespace Management.Runnables
{
	internal class ConvertTxnSeries : RunnableBase
	{
		EmDatabase database;

		public ConvertTxnSeries(QuarofenEnvironment environment)
			: base(environment)
		{
			caption = "Μετατροπή σειρών από 15 σε 1";
			description =
				"Η επιλογή αυτή μετατρέπει τις σειρές σε πωλήσεις και αγορές από 15 σε 1,\r\n" +
				"αυξάνοντας κατά 1 τις υπόλοιπες";
		}

		protected override void onRunBackground()
		{
			EmEnvironment etc = new EmEnvironment(environment);
			database = new EmDatabase(etc, company.Id, year);
			database.OpenDatabase(false);
			database.Driver.BeginTransaction();

			try
			{
				string seria15 = "SEIRA <= 15 AND INVCODE < 'Ω'";
				string seria16 = "SEIRA = 16 AND INVCODE < 'Ω'";

				// Nothing is changed unless some sale or purchase is in series 15.
				if (database.Sales.Count("SEIRA = 15") + database.Purchases.Count("SEIRA = 15") == 0)
					throw new Exception("Δεν βρέθηκαν πωλήσεις ή αγορές σειράς 15");

				int total = 6;
				int so_far = 0;

				worker.ReportProgress(so_far++ * 100 / total, "Πωλήσεις");
				// Order matters: first 1..15 become 2..16, then 16 becomes 1, so for example 15
				// goes to 16 and then to 1, while 3 becomes 4.
				database.Sales.MassUpdate("SEIRA = SEIRA + 1", seria15);
				database.Sales.MassUpdate("SEIRA = 1", seria16);

				worker.ReportProgress(so_far++ * 100 / total, "Γραμμές Πωλήσεων");
				database.SaleLines.MassUpdate("SEIRA = SEIRA + 1", seria15);
				database.SaleLines.MassUpdate("SEIRA = 1", seria16);

				worker.ReportProgress(so_far++ * 100 / total, "Αγορές");
				database.Purchases.MassUpdate("SEIRA = SEIRA + 1", seria15);
				database.Purchases.MassUpdate("SEIRA = 1", seria16);

				worker.ReportProgress(so_far++ * 100 / total, "Γραμμές Αγορών");
				database.PurchaseLines.MassUpdate("SEIRA = SEIRA + 1", seria15);
				database.PurchaseLines.MassUpdate("SEIRA = 1", seria16);

				worker.ReportProgress(so_far++ * 100 / total, "Artabl SIN/SOT");
				foreach (ArtablRec rec in database.Artabl.LoadMany("(PIN_CODE = 'SIN' OR PIN_CODE = 'SOT') AND PA_CODE < 'Ω'"))
				{
					string saveamount = rec.PaParGet(15);
					// Descending order reads each slot before it is overwritten: value 14 goes to
					// 15, and so on down to value 1 going to 2, then the saved value 15 goes to 1.
					for (int inxPar = 14; inxPar >= 1; inxPar--)
					{
						string temp = rec.PaParGet(inxPar);
						rec.PaParSet(inxPar + 1, temp);
					}
					rec.PaParSet(1, saveamount);
					rec.Update();
				}
			}
			catch (Exception ex)
			{
				// Any failure undoes every update made so far and passes the error on.
				database.Driver.RollbackTransaction();
				throw ex;
			}

			database.Driver.CommitTransaction();
			database.CloseDatabase();
		}
	}
}
