/*
 * Reads income or expense entries from the ΣΤ database for the summary run, choosing the income
 * entries and customers or the expense entries and vendors by is_sales. The base Run loop calls
 * these overrides per entry. The entry's INVCODE is looked up in the revenue or expense types of
 * Sxtabl, whose PaPar02 flags set the sign, the inclusion and the credit marking. The table fields
 * are filled only when OpenDatabase calls prepareTables.
 */
using System;
using EvriRio;
using Sx;
using System.Collections.Generic;

namespace Kepyo
{
	/// <summary>
	/// Γίνεται derive από την κλάση SyggTxnsRetriever και σχεδιάστηκε
	/// ειδικά για την ανάγνωση δεδομένων από την εφαρμογή ΣΤ (Συμβουλών & Παροχής Υπηρεσιών)
	/// </summary>
	class SyggTxnsRetrieverSx : SyggTxnsRetriever
	{
		Table txnsTable;
		Table personsTable;
		SxtablTable sxtablTable;

		public SyggTxnsRetrieverSx(KepyoEnvironment environment, bool is_sales) : base(environment, is_sales)
		{
		}

		protected override DatabaseWithTables getDatabase(string compId, Year year)
		{
			SxEnvironment e = new SxEnvironment(environment);
			return new SxDatabase(e, compId, year);
		}

		protected override void prepareTables()
		{
			if (is_sales)
			{
				txnsTable = ((SxDatabase)database).IncomesEntries;
				personsTable = ((SxDatabase)database).Customers;
			}
			else
			{
				txnsTable = ((SxDatabase)database).ExpensesEntries;
				personsTable = ((SxDatabase)database).Vendors;
			}

			sxtablTable = ((SxDatabase)database).Sxtabl;
		}

		protected override List<PrimaryKey> loadIdentities()
		{
			// The empty predicate reads every entry in the chosen table, ordered by INVDTE, with
			// no date or code filter.
			return txnsTable.LoadIdentities(string.Empty, "INVDTE");
		}

		protected override Record loadTxnRecord(PrimaryKey id)
		{
			return txnsTable.LoadRec(id);
		}

		protected override syggTxnInfo getTxnInfo(Record txnRec)
		{
			syggTxnInfo info = new syggTxnInfo();
			// Only EPSUB is taken as the amount, unlike the ΕΜ reader, which nets several
			// subtotals.
			info.amount = Cv.ToDecimal(txnRec["EPSUB"]);

			string fn = is_sales ? "CUSTNO" : "VENDNO";
			info.personCode = Cv.ToString(txnRec[fn]);

			SubTable subTable;
			if (is_sales)
				subTable = sxtablTable.RevenueTypes;
			else
				subTable = sxtablTable.ExpenseTypes;

			//-------------------------------------------
			// Αναζήτηση παραστατικού στον πίνακα sxtabl
			//-------------------------------------------
			string invCode = Cv.ToString(txnRec["INVCODE"]);
			SxtablRec sxtablRec = (SxtablRec)subTable.LoadRec(invCode);
			// An entry whose type code is missing from Sxtabl returns null and is skipped by Run.
			if (sxtablRec == null)
				return null;

			// Sign and flags all come from the same PaPar02 string: the sign at offset 0, the
			// flags at 2, 3, 5 and 6.
			info.totals_update_sign = QuarofenStr.Sign(sxtablRec.PaPar02, 0, 1);

			bool a = QuarofenStr.Yes(sxtablRec.PaPar02, 2);
			bool b = QuarofenStr.Yes(sxtablRec.PaPar02, 3);
			bool c = QuarofenStr.Yes(sxtablRec.PaPar02, 5);
			bool d = QuarofenStr.Yes(sxtablRec.PaPar02, 6);

			// Any flag includes the entry; the flags at offsets 5 and 6 also mark it as
			// is_pistotiko.
			info.include_this_txn = a || b || c || d;
			info.is_pistotiko = c || d;

			return info;
		}

		protected override Record loadPersonRecord(string personCode)
		{
			string fn = is_sales ? "CUSTNO" : "VENDNO";
			PrimaryKey id = new PrimaryKey();
			id[fn] = personCode;
			return personsTable.LoadRec(id);
		}

		protected override string getAfm(Record personRec)
		{
			return Cv.ToString(personRec["AFM"]);
		}

		protected override bool shouldIncludePerson(Record personRec)
		{
			// As in the ΕΜ reader, KEPYO "1" both passes here and sets IsExcempted below.
			return QuarofenStr.CharClass(Cv.ToString(personRec["KEPYO"]), "NnΝν1");
		}

		protected override SyggPersonData parsePersonData(Record personRec)
		{
			SyggPersonData info = new SyggPersonData();
			info.Afm = Cv.ToString(personRec["AFM"]);
			info.Company = Cv.ToString(personRec["COMPANY"]);
			info.City = Cv.ToString(personRec["CITY"]);
			info.ParseAddress(Cv.ToString(personRec["ADDRESS1"]));

			info.ZipCode = Cv.ToString(personRec["ZIP"]);
			string b = Cv.ToString(personRec["KEPYO"]);
			info.IsExcempted = b == "1";

			string job = Cv.ToString(personRec["JOB"]);
			// An empty job code, or one missing from the Jobs table, yields an empty JobDescr.
			if (job.Trim().Length == 0)
			{
				info.JobDescr = string.Empty;
			}
			else
			{
				SxtablRec r = (SxtablRec)sxtablTable.Jobs.LoadRec(job);
				if (r == null)
					info.JobDescr = string.Empty;
				else
					info.JobDescr = r.PaDescr;
			}

			return info;
		}
	}
}
