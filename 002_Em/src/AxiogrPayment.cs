/*
 * Stores partial payments made against an axiogr in the axpays table, keyed by AX_ID and TXN_ID. A
 * payment inserted with TXN_ID 0 gets the next number for its axiogr. For databases below version
 * 35, the migration adds the missing TXN_ID column and numbers the existing payments of each
 * axiogr in date order.
 */
using System;
using System.Windows.Forms;
using EvriRio;
using EvriRio.DAL;

namespace Em {
	public class AxiogrPaymentRec : EvriRio.Record {
		public AxiogrPaymentRec(EvriRio.Table table) : base(table) {
			Clear();
		}
		public int AxId {
			get { return intField("AX_ID"); }
			set { setField("AX_ID", value); }
		}
		public int TxnId {
			get { return intField("TXN_ID"); }
			set { setField("TXN_ID", value); }
		}
		public string TypeCode {
			get { return strField("TYPE_CODE"); }
			set { setField("TYPE_CODE", value); }
		}
		public string BankCode {
			get { return strField("BANK_CODE"); }
			set { setField("BANK_CODE", value); }
		}
		public string Number {
			get { return strField("NUMBER"); }
			set { setField("NUMBER", value); }
		}
		public DateTime Date {
			get { return dateField("DATE"); }
			set { setField("DATE", value); }
		}
		public decimal Amount {
			get { return decField("AMOUNT"); }
			set { setField("AMOUNT", value); }
		}
		public string Comment {
			get { return strField("COMMENT"); }
			set { setField("COMMENT", value); }
		}
		/// <summary>
		/// Numbers a new payment after the highest TXN_ID of the same AX_ID; for example, payments
		/// numbered 1 and 3 for one axiogr lead to 4. A payment whose TxnId is already set is
		/// inserted as it is.
		/// </summary>
		protected override void onBeforeInsert() {
			if (TxnId == 0 && AxId != 0) {
				string sql = "SELECT MAX(`txn_id`) FROM `" + table.Name + "` WHERE `ax_id` = " + AxId;
				int maxSerialNo = Cv.ToInteger(table.Database.Driver.ExecuteScalar(sql));
				TxnId = maxSerialNo + 1;
			}
			base.onBeforeInsert();
		}
	}

	public class AxiogrPaymentTable : EvriRio.Table {
		public AxiogrPaymentTable(EvriRio.DatabaseWithTables database) : base(database) {
			name = "axpays";
			caption = "Μερικές εξοφλήσεις αξιογράφων";
			relations.Add(new Relation("axiogr", "ax", "Αξιόγραφο", string.Empty, "AX_ID"));
			subTableRelations.Add(new SubTableRelation("TYPE_CODE", Artabl.Pin.AxiogrTypes));
			subTableRelations.Add(new SubTableRelation("BANK_CODE", Artabl.Pin.Banks));
			fields.Add("AX_ID", "Ax ID", FieldType.Numeric, 12);
			fields.Add("TXN_ID", "Txn ID", FieldType.Numeric, 20);
			fields.Add("TYPE_CODE", "Κωδ. Τύπου", FieldType.String, 4);
			fields.Add("BANK_CODE", "Κωδ. Τράπεζας", FieldType.String, 4);
			fields.Add("NUMBER", "Αριθμός", FieldType.String, 100);
			fields.Add("DATE", "Ημ/νία", FieldType.Date, 10);
			fields.Add("AMOUNT", "Ποσό", FieldType.Numeric, 15, 2);
			fields.Add("COMMENT", "Σχόλιο", FieldType.String, 100);
			indexes.Add("pk", new string[] { "AX_ID", "TXN_ID" }, true);
			indexes.Add("k1", "DATE");
			lookupColumns.Add(new QuarofenGridColumn("TYPE_CODE", "Τύπος", 4));
			lookupColumns.Add(new QuarofenGridColumn("BANK_CODE", "Τράπεζα", 4));
			lookupColumns.Add(new QuarofenGridColumn("NUMBER", "Αριθμός", 20));
			lookupColumns.Add(new QuarofenGridColumn("DATE", "Ημ/νία", 10));
			lookupColumns.Add(new QuarofenGridColumn("AMOUNT", "Ποσό", 15, 2, HorizontalAlignment.Right));
			lookupOrder = "DATE DESC";
		}
		public override object Create() {
			return new AxiogrPaymentRec(this);
		}
		/// <summary>
		/// Runs only for an existing table from before version 35 that lacks TXN_ID, so the column
		/// is added and filled just once; newer or fresh databases skip this step.
		/// </summary>
		protected override void onBeforeStructureMigration(int existingVersion, int targetVersion) {
			base.onBeforeStructureMigration(existingVersion, targetVersion);
			if (existingVersion < 35 && database.Driver.TableExists(name)) {
				if (!database.Driver.GetTableStructure(name).ContainsField("TXN_ID")) {
					FieldStructure txnId = new FieldStructure("TXN_ID", FieldType.Numeric, 8, 0);
					database.Driver.AddColumn(name, txnId, "AX_ID");
					migrateTxnId();
				}
			}
		}
		private void migrateTxnId() {
			// Nothing to do when every payment already has a nonzero TXN_ID.
			if (Count("(TXN_ID = 0) OR (TXN_ID IS NULL)") == 0) return;
			database.Driver.BeginTransaction();
			try {
				// For each axiogr, its payments are loaded by date, deleted and inserted again,
				// numbered 1, 2, 3 in date order. Because TxnId is then nonzero, onBeforeInsert
				// keeps these numbers.
				foreach (PrimaryKey axPk in ((EmDatabase)database).Axiogrs.LoadIdentities()) {
					string condition = "AX_ID = " + Cv.ToInteger(axPk["AX_ID"]);
					ModelList list = LoadMany(condition, "DATE");
					MassDelete(condition);
					int txnId = 1;
					foreach (AxiogrPaymentRec rec in list) {
						rec.TxnId = txnId++;
						rec.Insert();
					}
				}
				// Payments whose AX_ID matches no axiogr are skipped by the loop above and get
				// TXN_ID 1 here.
				MassUpdate("TXN_ID = 1", "(TXN_ID = 0) OR (TXN_ID IS NULL)");
				database.Driver.CommitTransaction();
			} catch {
				database.Driver.RollbackTransaction();
			}
		}
	}
}
