/*
 * Copies each stock item's barcode from ARINVT into every ARTRAN row with the same item code. All
 * item and barcode pairs are read into arinvtInfo objects first, then one UPDATE runs per item.
 * Any error is logged rather than thrown, and the database is closed afterwards.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DAL;
using Em;
using System.Collections.Generic;

namespace Management.Runnables
{
	internal class EnhmBarcodesInParast : RunnableBase
	{
		public EnhmBarcodesInParast(QuarofenEnvironment environment)
			: base(environment)
		{
			caption = "Ενημέρωση αρχείου παρατστικών με το BARCODE που έχει καταχωρηθεί στα έιδη αποθήκης";
			description = "Η επιλογή αυτή μεταφέρει το BARCODE από το αρχείο αποθήκης, και ενημερώνει το αρχείο εκδοθέντων παραστατικών.";
		}

		protected override void onRunBackground()
		{
			var em = new EmDatabase(new EmEnvironment(environment), company.Id, year);
			em.OpenDatabase(false);

			try
			{
				fixItBackground(worker, em);
			}
			catch (Exception ex)
			{
				this.logExecutionInfo("Παρουσιάστηκε σφάλμα κατά την διαδικασία: " + ex.Message);
			}

			em.CloseDatabase();
		}

		void fixItBackground(BackgroundWorker worker, EmDatabase em)
		{
			if (!em.DatabaseExists())
				return;

			List<arinvtInfo> arinvtInfos = new List<arinvtInfo>();
			worker.ReportProgress(1, "Φόρτωση κωδικών ειδών (arinvt)");

			// BARCODE > '' picks only items with a non-empty barcode.
			em.Driver.ExecuteQuery(
				"SELECT ITEM, BARCODE FROM ARINVT WHERE BARCODE > ''",
				new DatabaseDataRowHandler(
					delegate(IDataReader reader)
					{
						arinvtInfo info = new arinvtInfo();
						info.ItemCode = reader.GetString(0);
						info.barCode = reader.GetString(1);

						arinvtInfos.Add(info);
					}
				)
			);
			// The logged count equals the number of UPDATE statements that follow.
			logExecutionInfo("Φορτώθηκαν " + arinvtInfos.Count + " κλειδιά από το arinvt");

			foreach (var info in arinvtInfos)
			{
				this.logExecutionInfo("Ενημέρωση είδους " + info.ItemCode);
				string SQL = 
					"UPDATE ARTRAN SET BARCODE ='" + sqlEscape(info.barCode) + 
					"' WHERE ITEM='" + sqlEscape(info.ItemCode) + "'";
				em.Driver.ExecuteNonQuery(SQL);
			}
			this.logExecutionInfo("");
		}

		/// <summary>
		/// Doubles single quotes so values fit inside the quoted SQL literals; null becomes an
		/// empty string.
		/// </summary>
		static string sqlEscape(string value)
		{
			return value == null ? string.Empty : value.Replace("'", "''");
		}
	}

	/// <summary>
	/// Holds one item code and barcode pair read from ARINVT.
	/// </summary>
	internal class arinvtInfo
	{
		public string ItemCode;
		public string barCode;
	}
}
