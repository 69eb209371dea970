/*
 * Reads sales or purchase documents from the ΕΜ database for the summary run, choosing the sales
 * and customers tables or the purchases and vendors tables by is_sales. The base Run loop drives
 * the overrides in order: identities, the transaction record, its info, the person, the inclusion
 * check, then person data. Each document's code is looked up in the matching Artabl type table,
 * and its PaPar08 flags decide whether and how it counts. Every table field is filled from the
 * database that OpenDatabase creates, so OpenDatabase must run before Run.
 */
using System;
using System.Collections.Generic;
using EvriRio;
using Em;

namespace Kepyo
{
	/// <summary>
	/// Γίνεται derive από την κλάση SyggTxnsRetriever και σχεδιάστηκε
	/// ειδικά για την ανάγνωση δεδομένων από την εφαρμογή ΕΜ (Εμπορικών)
	/// </summary>
	class SyggTxnsRetrieverEm : SyggTxnsRetriever
	{
		Table txnsTable;
		Table personsTable;
		ArtablTable artablTable;

		public SyggTxnsRetrieverEm(KepyoEnvironment environment, bool is_sales) : base(environment, is_sales)
		{
		}

		protected override DatabaseWithTables getDatabase(string compId, Year year)
		{
			EmEnvironment e = new EmEnvironment(environment);
			return new EmDatabase(e, compId, year);
		}

		protected override void prepareTables()
		{
			if (is_sales)
			{
				txnsTable = ((EmDatabase)database).Sales;
				personsTable = ((EmDatabase)database).Customers;
			}
			else
			{
				txnsTable = ((EmDatabase)database).Purchases;
				personsTable = ((EmDatabase)database).Vendors;
			}

			artablTable = ((EmDatabase)database).Artabl;
		}

		protected override List<PrimaryKey> loadIdentities()
		{
			// Only rows whose INVCODE sorts below the literal in this predicate are read, in
			// INVDTE order.
			string predicate = "INVCODE < 'Ω'";
			return txnsTable.LoadIdentities(predicate, "INVDTE");
		}

		protected override Record loadTxnRecord(PrimaryKey id)
		{
			return txnsTable.LoadRec(id);
		}

		protected override syggTxnInfo getTxnInfo(Record txnRec)
		{
			syggTxnInfo info = new syggTxnInfo();
			SalePurchaseBaseRec r = (SalePurchaseBaseRec)txnRec;
			// Net amount that Run compares against the limit and then adds to the totals; for
			// example SubsTotal 100, EpSubsTotal 20, KenaSub 5 and ParakratSub 10 give 105.
			info.amount = r.SubsTotal + r.EpSubsTotal - r.KenaSub - r.ParakratSub;
			
			string fn = is_sales ? "CUSTNO" : "VENDNO";
			info.personCode = Cv.ToString(txnRec[fn]);

			SubTable subTable;
			if (is_sales)
				subTable = artablTable.SaleTypes;
			else
				subTable = artablTable.PurchTypes;

			//---------------------------------
			// Αναζήτηση παραστατικού στον πίνακα
			//---------------------------------
			string invCode = Cv.ToString(txnRec["INVCODE"]);
			ArtablRec artablRec = (ArtablRec)subTable.LoadRec(invCode);
			// A document code missing from the type table returns null, and Run then skips the
			// document.
			if (artablRec == null)
				return null;

			info.totals_update_sign = QuarofenStr.Sign(artablRec.PaPar08, 3, 1);

			bool a = QuarofenStr.Yes(artablRec.PaPar08, 4);
			bool b = QuarofenStr.Yes(artablRec.PaPar08, 5);
			bool c = QuarofenStr.Yes(artablRec.PaPar08, 7);
			bool d = EvriRio.QuarofenStr.Yes(artablRec.PaPar08, 8);

			// Any one of the four flags includes the document; only the last two also set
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
			// A KEPYO value of "1" passes this check and also sets IsExcempted in parsePersonData.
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
			// A blank JOB skips the Jobs lookup, and an unknown job code also leaves JobDescr
			// empty.
			if (job.Trim().Length == 0)
			{
				info.JobDescr = string.Empty;
			}
			else
			{
				ArtablRec r = (ArtablRec)artablTable.Jobs.LoadRec(job);
				if( r == null)
					info.JobDescr = string.Empty;
				else
					info.JobDescr = r.PaDescr;
			}

			return info;
		}
	}
}
