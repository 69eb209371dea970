/*
 * Reads summary entries from the ΑΣΤΗΡ ledger database, where sales and purchases share one
 * Syggentrotikes table and the accounts table supplies the persons. The direction is chosen by the
 * invoice type's PaPar01 and the account's LTYPE, not by separate tables. NeedPreviousYear and
 * NeedNextYear scan the PRD period rows in Gltabl to tell whether the ledger year starts in
 * January and ends in December of the requested year. They use gltablTable, so they need
 * OpenDatabase to have run first.
 */
using System;
using EvriRio;
using Gl;
using System.Collections.Generic;

namespace Kepyo
{
	/// <summary>
	/// Γίνεται derive από την κλάση SyggTxnsRetriever και σχεδιάστηκε
	/// ειδικά για την ανάγνωση δεδομένων από την εφαρμογή ΑΣΤΗΡ (General Ledger)
	/// </summary>
	class SyggTxnsRetrieverGl : SyggTxnsRetriever
	{
		SyggTable txnsTable; 
		AccountsTable accountsTable;
		GltablTable gltablTable;

		public SyggTxnsRetrieverGl(KepyoEnvironment environment, bool is_sales) : base(environment, is_sales)
		{
		}

		protected override DatabaseWithTables getDatabase(string compId, Year year)
		{
			GlEnvironment e = new GlEnvironment(environment);
			return new GlDatabase(e, compId, year);
		}

		protected override void prepareTables()
		{
			txnsTable = ((GlDatabase)database).Syggentrotikes;
			accountsTable = ((GlDatabase)database).Accounts;
			gltablTable = ((GlDatabase)database).Gltabl;
		}

		protected override List<PrimaryKey> loadIdentities()
		{
			// Limits the entries to the company year's first and last dates, both inclusive, with
			// each date formatted by the database driver.
			string predicate = "INVDATE >= " + database.Driver.FormatDate(((GlDatabase)database).Year.FirstDate) +
								" AND INVDATE <= " + database.Driver.FormatDate(((GlDatabase)database).Year.LastDate) ?? "";
			
			return txnsTable.LoadIdentities(predicate, "INVDATE"); ;
		}

		protected override Record loadTxnRecord(PrimaryKey id)
		{
			return txnsTable.LoadRec(id);
		}

		protected override syggTxnInfo getTxnInfo(Record txnRec)
		{
			syggTxnInfo info = new syggTxnInfo();

			// The amount is taken as stored in VALUE, with no subtotals combined as in the ΕΜ and
			// ΣΤ readers.
			info.amount = Cv.ToDecimal(txnRec["VALUE"]);
			info.personCode = Cv.ToString(txnRec["ACNTCODE"]);

			//---------------------------------
			// Αναζήτηση παραστατικού στον πίνακα
			//---------------------------------
			string invCode = Cv.ToString(txnRec["INVCODE"]);
			GltablRec gltablRec = (GltablRec)gltablTable.SyggInvoiceTypes.LoadRec(invCode);
			if (gltablRec == null)
				return null;

			bool a = QuarofenStr.CharClass(gltablRec.PaPar01, "PpΠπ");
			bool b = QuarofenStr.CharClass(gltablRec.PaPar01, "AaΑα");

			// The same invoice type serves both directions: its PaPar01 decides whether the entry
			// counts as a sale or as a purchase.
			if (is_sales)
				info.include_this_txn = a;
			else
				info.include_this_txn = b;
			
			info.is_pistotiko = QuarofenStr.CharClass(gltablRec.PaPar02, "PpΠπ");
			// Sign offset 0 here, against offset 3 on PaPar08 in the ΕΜ reader.
			info.totals_update_sign = QuarofenStr.Sign(gltablRec.PaPar03, 0, 1);
			return info;
		}

		protected override Record loadPersonRecord(string personCode)
		{
			// ACNTCODE from the entry is used directly as the account key.
			return accountsTable.LoadRec(personCode);
		}

		protected override string getAfm(Record personRec)
		{
			return Cv.ToString(personRec["AFM"]);
		}

		protected override bool shouldIncludePerson(Record personRec)
		{
			string c = Cv.ToString(personRec["LTYPE"]);

			// Only accounts with LTYPE "1" count for sales and only those with "3" count for
			// purchases; any other value excludes the entry.
			if (is_sales)
				return c == "1";
			else
				return c == "3";
		}

		protected override SyggPersonData parsePersonData(Record personRec)
		{
			SyggPersonData info = new SyggPersonData();
			info.Afm = Cv.ToString(personRec["AFM"]);
			info.Company = Cv.ToString(personRec["GLDESC"]);
			info.City = Cv.ToString(personRec["CITY"]);
			info.ParseAddress(Cv.ToString(personRec["ADDRESS1"]));

			info.ZipCode = Cv.ToString(personRec["ZIP"]);
			string b = Cv.ToString(personRec["DIMOSIO"]);
			info.IsExcempted = b == "1";

			string job = Cv.ToString(personRec["JOB"]);
			if (job.Trim().Length == 0)
			{
				info.JobDescr = string.Empty;
			}
			else
			{
				// Reaches the job table through the person record's own database instead of the
				// gltablTable field.
				GltablRec r = (GltablRec)((GlDatabase)personRec.Table.Database).Gltabl.Jobs.LoadRec(job);
				if (r == null)
					info.JobDescr = string.Empty;
				else
					info.JobDescr = r.PaDescr;
			}

			return info;
		}

		public override bool NeedPreviousYear(string originalYear)
		{
			// The year argument holds only the last digits, so a converted 9 becomes 2009.
			int yearNumber = 2000 + Cv.ToInteger(originalYear);

			bool found = false; 
			ModelList gltablList = gltablTable.LoadMany("PIN_CODE = 'PRD'");
			// Fewer than 12 period rows is an error, which stops the caller instead of guessing
			// the year.
			if (gltablList == null || gltablList.Count < 12)
				throw new Exception("Δεν έχουν οριστεί σωστά οι λογιστικοί περίοδοι στην Λογιστική");

			foreach (GltablRec gr in gltablList)
			{
				DateTime t = Cv.ToDateTime(gr.PaPar01);
				if (t == DateTime.MinValue)
					throw new Exception("Δεν έχουν οριστεί σωστά οι ημερομηνίες στις λογιστικές περίοδοι στην Λογιστική");

				// The scan stops at the first period starting in January of that year; rows after
				// it are not date-checked.
				if (t.Month == 1 && t.Year == yearNumber)
				{
					found = true;
					break;
				}
			}

			// True when no period starts in January of that year, so the year's first months lie
			// in the previous ledger year.
			return ! found;
		}

		public override bool NeedNextYear(string originalYear)
		{
			int yearNumber = 2000 + Cv.ToInteger(originalYear);

			bool found = false;
			ModelList gltablList = gltablTable.LoadMany("PIN_CODE = 'PRD'");
			if (gltablList == null || gltablList.Count < 12)
				throw new Exception("Δεν έχουν οριστεί σωστά οι λογιστικοί περίοδοι στην Λογιστική");

			foreach (GltablRec gr in gltablList)
			{
				DateTime t = Cv.ToDateTime(gr.PaPar02);
				if (t == DateTime.MinValue)
					throw new Exception("Δεν έχουν οριστεί σωστά οι ημερομηνίες στις λογιστικές περίοδοι στην Λογιστική");

				// Mirrors NeedPreviousYear, using end dates from PaPar02 and looking for a period
				// ending in December.
				if (t.Month == 12 && t.Year == yearNumber)
				{
					found = true;
					break;
				}
			}

			return !found;
		}
	}
}
