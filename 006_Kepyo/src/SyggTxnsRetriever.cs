using System;
using EvriRio;
using System.ComponentModel;
using System.Collections.Generic;

namespace Kepyo
{
	/// <summary>
	/// Η κλάση αυτή χρησιμοποιείται για την ανάκτηση καθένος από τα παραστατικά 
	/// που χρειάζονται για την κατάρτιση της συγκεντρωτικής. Χρησιμοποιείται raw polymorphism. 
	/// Δηλαδή, αποδίδονται λειτουργίες και η βάση evaluation σε virtual functions και κληρονομικά 
	/// μέλη. Με αυτό τον τρόπο, η παρούσα κλάση χρησιμοποιείται πολύ απλά. 
	/// Mπορεί να γίνει χρήση από άλλες κλάσεις και να επανασχεδιαστούν οι συμπεριφορές 
	/// τους χωρίς να χρειαστεί να επανασχεδιαστεί όλο το υπόλοιπο Σύστημα. 
	///
	/// Η κλάση αυτή υποδιαιρέθηκε σε περισσότερες επιμέρους για να 
	/// αντιμετοπιστούν οι διακρίσεις των λειτουργιών ως προς την υποεφαρμογή όπου εφαρμόζονται. 
	///
	/// Για οπιείο “παράδειγμα” υποεφαρμογής, υπάρχει η αντίστοιχη κλάση η οποία γίνεται 
	/// derive από την παρούσα και overrides τα virtual μέλη για να αποδώσει τη συμπεριφορά 
	/// της εν λόγω υποεφαρμογής.
	/// 
	/// </summary>
	class SyggTxnsRetriever
	{
		protected DatabaseWithTables database;
		protected SyggPersonDataCollection syggPersonsData; 
		protected KepyoEnvironment environment;
		protected bool is_sales;

		/// <summary>
		/// Ανάλογα με το είδος της Εφαρμογής (ΕΜ, ΑΣΤΗΡ, ΣΤ) επιστρέφει 
		/// το αντίστοιχο TxnsRetriever
		/// </summary>
		public static SyggTxnsRetriever CreateTxnsFactory(KepyoEnvironment environment, string sourceApplicationMnemonic, bool is_sales)
		{
			SyggTxnsRetriever txnsRetreiver = null;
			// The first letter of the mnemonic, Latin or Greek, picks the application; anything
			// unrecognised falls back to the Em retriever.
			if (QuarofenStr.CharClass(sourceApplicationMnemonic, "EeΕε"))
			{
				txnsRetreiver = new SyggTxnsRetrieverEm(environment, is_sales);
			}
			else if (QuarofenStr.CharClass(sourceApplicationMnemonic, "GgΓγ"))
			{
				txnsRetreiver = new SyggTxnsRetrieverGl(environment, is_sales);
			}
			else if (QuarofenStr.CharClass(sourceApplicationMnemonic, "SsΣσ"))
			{
				txnsRetreiver = new SyggTxnsRetrieverSx(environment, is_sales);
			}
			else
			{
				txnsRetreiver = new SyggTxnsRetrieverEm(environment, is_sales);
			}

			return txnsRetreiver;
		}

		public SyggTxnsRetriever(KepyoEnvironment environment, bool is_sales)
		{
			this.environment = environment;
			this.is_sales = is_sales;
		}

		/// <summary>
		/// The order matters: prepareTables casts the database created by getDatabase to the
		/// application type.
		/// </summary>
		public void OpenDatabase(string compId, Year year)
		{
			database = getDatabase(compId, year);
			database.OpenDatabase(false);
			prepareTables();
		}

		protected virtual DatabaseWithTables getDatabase(string compId, Year year)
		{
			return null;
		}

		public void CloseDatabase()
		{
			if( database != null)
				database.CloseDatabase();
		}

		public virtual bool NeedPreviousYear(string originalYear)
		{
			return false;
		}

		public virtual bool NeedNextYear(string originalYear)
		{
			return false;
		}

		/// <summary>
		/// Εκτέλεση φάσης ανάσυρσης των παραστατικών
		/// </summary>
		public void Run(BackgroundWorker worker, SyggPersonDataCollection syggPersonsData, decimal kepyo_limit)
		{
			this.syggPersonsData = syggPersonsData;
			List<PrimaryKey> identities = loadIdentities();
			for (int ip = 0; ip < identities.Count; ip++)
			{
				// Progress in percent, 0 to 99; with no identities the loop never runs and nothing
				// is reported.
				worker.ReportProgress(ip * 100 / identities.Count);
				Record txnRec = loadTxnRecord(identities[ip]);
				if (txnRec != null)
				{
					syggTxnInfo info = getTxnInfo(txnRec);
					if (info == null)
						continue;
					
					// Αν το παραστατικό πρέπει να συμπεριληθεί στην συγκεντρωτική 
					if ( info.include_this_txn)
					{
						// Αν το ποσό είναι μικρότερο η ίσο (σε απόλυτη τιμή) από το όριο της υπαγωγής
						// του πορού δεν θα το συμπεριλάβουμε στην συγκεντρωτική
						if ( Math.Abs(info.amount) <= kepyo_limit )
							continue;

						// Φέρε το πελάτη ή προμηθευτή
						Record personRec = loadPersonRecord(info.personCode);
						if( personRec == null )
							continue;

						// Αν χαρακτηρίζεται ως μη υπαγόμενος στον ΚΕΠΥΟ (δεν πληρεί τα χαρακτηριστικά ΚΕΠΥΟ υπαγωγής)
						// τότε να μην συμπεριλάβεις στην συγκεντρωτική το συγκεκριμένο παραστατικό
						if( ! shouldIncludePerson(personRec) )
							continue;

						SyggPersonData spd = findOrCreatePersonData(personRec);
						if (spd != null)
						{
							spd.Add(info.is_pistotiko, info.totals_update_sign, info.amount);
						}
					}
				}
			}
		}

		protected virtual void prepareTables()
		{
		}

		protected virtual List<PrimaryKey> loadIdentities()
		{
			return new List<PrimaryKey>();
		}

		protected virtual Record loadTxnRecord(PrimaryKey id)
		{
			return null;
		}

		protected virtual syggTxnInfo getTxnInfo(Record txnRec)
		{
			return null;
		}

		protected virtual Record loadPersonRecord(string personCode)
		{
			return null;
		}

		protected virtual bool shouldIncludePerson(Record personRec)
		{
			return false;
		}

		protected virtual string getAfm(Record personRec)
		{
			return string.Empty;
		}

		protected virtual SyggPersonData parsePersonData(Record personRec)
		{
			return null;
		}

		/// <summary>
		/// Persons are merged by tax number, so two records with the same number add into one
		/// entry; an empty tax number is never listed.
		/// </summary>
		protected SyggPersonData findOrCreatePersonData(Record personRec)
		{
			string afm = getAfm(personRec);
			if (afm.Trim().Length == 0)
				return null;

			int idx = syggPersonsData.IndexOf(afm);
			if (idx != -1)
			{
				return syggPersonsData[idx];
			}
			else
			{
				SyggPersonData r = parsePersonData(personRec);
				if (r == null)
					return null;
				syggPersonsData.Add(r);
				return r;
			}
		}

		protected void closeDatabase()
		{
			database.CloseDatabase();
		}
	}

	/// <summary>
	/// Αποθηκεύει στοιχεία ενός παραστατικού
	/// </summary>
	class syggTxnInfo
	{
		public string personCode;
		public decimal amount;
		public bool include_this_txn;
		public bool is_pistotiko;
		public int totals_update_sign;
	}
}
