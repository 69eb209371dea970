/*
 * Static helpers used by the record forms. One group opens the edit form that matches a record.
 * Another keeps document numbering: GetNextInvoiceNum reads a counter, InvoiceExists checks for a
 * clash, and SetLastInvoiceNum stores the number used, all on number-series subtables keyed by the
 * document type code. Other helpers create or reverse the cash document linked to a sale or
 * purchase, and build or split invoice lines from items and recipes. There is also a background
 * recompute of totals and the filling of export data for a FastText tree. The only shared state is
 * recompResults, written by the recompute worker and read by Recomp.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using EvriRio;
using Em.Artabl.Records;

namespace Em
{
	public static class EmLogic
	{
		/// <summary>
		/// Text of per-document recompute failures. recomp_BgWork clears it at the start of each
		/// run, recompPostAllTxns appends to it before rethrowing, and Recomp copies it into its
		/// out message. Being static, one value is shared by every call.
		/// </summary>
		private static string recompResults;

		/// <summary>
		/// Picks a form and a required user right from the record's runtime type, loads the form on
		/// a primary key, and shows it modally. It returns without any message when the record is
		/// null, its type is not mapped, or the user lacks the right. For line-level records the
		/// key is usually rebuilt from the header fields, so the whole document opens.
		/// </summary>
		public static void ZoomRecord(Record relatedRecord, QuarofenEnvironment environment, Form ownerForm)
		{
			if (relatedRecord == null)
				return;
			
			string tableName = relatedRecord.Table.Name;

			StatefulModelForm form = null;
			UserRight right = UserRight.None;
			PrimaryKey prKey = null;

			// The cast throws if the record's table belongs to a database that is not an
			// EmDatabase.
			EmDatabase db = (EmDatabase)relatedRecord.Table.Database;

			if (relatedRecord is ItemRec)
			{
				right = UserRight.Em_File_Items;
				form = new ItemForm(db);
				prKey = relatedRecord.GetPrimaryKey();

			}
			else
			if (relatedRecord is CustomerRec)
			{
				right = UserRight.Em_File_Customers;
				form = new PersonForm(true, db);
				prKey = relatedRecord.GetPrimaryKey();

			}
			else
			if (relatedRecord is VendorRec)
			{
				right = UserRight.Em_File_Vendors;
				form = new PersonForm(false, db);
				prKey = relatedRecord.GetPrimaryKey();

			}
			else
			if (relatedRecord is AccountRec)
			{
				right = UserRight.Em_File_Accounts;
				form = new AccountsForm(db);
				prKey = relatedRecord.GetPrimaryKey();

			}
			else
			if (relatedRecord is IncomeRec)
			{
				right = UserRight.Em_Txns_Incomes;
				form = new IncomePaymentForm(db, true);
				prKey = relatedRecord.GetPrimaryKey();

			}
			else
			if (relatedRecord is PaymentRec)
			{
				right = UserRight.Em_Txns_Payments;
				form = new IncomePaymentForm(db, false);
				prKey = relatedRecord.GetPrimaryKey();

			}
			else
			if (relatedRecord is SaleRec)
			{
				right = UserRight.Em_Txns_Sales;
				form = new SaleForm(db);
				prKey = relatedRecord.GetPrimaryKey();

			}
			else
			if (relatedRecord is PurchRec)
			{
				right = UserRight.Em_Txns_Purchases;
				form = new PurchForm(db);
				prKey = relatedRecord.GetPrimaryKey();

			}
			else
			if (relatedRecord is SaleLineRec)
			{
				// A null InvCode compares below "Ω" in CompareOrdinal, so such a line takes the
				// sale branch.
				string invcode = ((SaleLineRec)relatedRecord).InvCode;

				// Ordinal comparison on code points: "Ω01" is at or above "Ω" and opens as an
				// export keyed by the line itself. A code starting with a Latin letter or a Greek
				// capital before Ω, such as "ΤΔ", opens the parent sale instead.
				if (String.CompareOrdinal(invcode, "Ω") >= 0)
				{
					right = UserRight.Em_Txns_Exports;
					form = new ImportExportForm(db, true);
					prKey = relatedRecord.GetPrimaryKey();
				}
				else
				{
					right = UserRight.Em_Txns_Sales;
					form = new SaleForm(db);
					// A fresh key with only the document fields INVCODE, SEIRA and INVNO, so
					// SaleForm loads the invoice the line belongs to rather than the line.
					prKey = new PrimaryKey();
					prKey["INVCODE"] = relatedRecord["INVCODE"];
					prKey["SEIRA"] = relatedRecord["SEIRA"];
					prKey["INVNO"] = relatedRecord["INVNO"];
				}
			}
			else
			if (relatedRecord is PurchLineRec)
			{
				string invcode = ((PurchLineRec)relatedRecord).InvCode;

				if (String.CompareOrdinal(invcode, "Ω") >= 0)
				{
					right = UserRight.Em_Txns_Imports;
					form = new ImportExportForm(db, false);
					prKey = relatedRecord.GetPrimaryKey();
				}
				else
				{
					right = UserRight.Em_Txns_Purchases;
					form = new PurchForm(db);
					prKey = new PrimaryKey();
					prKey["INVCODE"] = relatedRecord["INVCODE"];
					prKey["SEIRA"] = relatedRecord["SEIRA"];
					prKey["INVNO"] = relatedRecord["INVNO"];
				}
			}
			else
			if (relatedRecord is CorrectionRec || relatedRecord is CorrectionLineRec)
			{
				// Header and line records both reach the same correction document through the
				// three header fields.
				right = UserRight.Em_Txns_Corrections;
				form = new CorrectionForm(db);
				prKey = new PrimaryKey();
				prKey["INVCODE"] = relatedRecord["INVCODE"];
				prKey["SEIRA"] = relatedRecord["SEIRA"];
				prKey["INVNO"] = relatedRecord["INVNO"];
			}
			else
			if (relatedRecord is AxiogrTxnRec)
			{
				right = UserRight.Em_Txns_AxiogrTxns;
				form = new AxiogrTxnForm(db);
				prKey = relatedRecord.GetPrimaryKey();
			}
			else
			if (relatedRecord is AxiogrRec)
			{
				right = UserRight.Em_File_Receivables;
				form = new AxiogrForm(db);
				prKey = relatedRecord.GetPrimaryKey();
			}
			else
			if (relatedRecord is ParagogiRec || relatedRecord is ParagogiLineRec)
			{
				right = UserRight.Em_Txns_Production;
				form = new ParagogiForm(db);
				prKey = new PrimaryKey();
				prKey["INVCODE"] = relatedRecord["INVCODE"];
				prKey["SEIRA"] = relatedRecord["SEIRA"];
				prKey["INVNO"] = relatedRecord["INVNO"];
			}
			else
			if (relatedRecord is DiakinisiRec || relatedRecord is DiakinisiLineRec)
			{
				right = UserRight.Em_Txns_Transfers;
				form = new DiakinisiForm(db);
				prKey = new PrimaryKey();
				prKey["INVCODE"] = relatedRecord["INVCODE"];
				prKey["SEIRA"] = relatedRecord["SEIRA"];
				prKey["INVNO"] = relatedRecord["INVNO"];
			}
			else
			if (relatedRecord is RecipeRec)
			{
				right = UserRight.Em_File_Recipes;
				form = new RecipesForm(db);
				prKey = relatedRecord.GetPrimaryKey();
			}
			else
			if (relatedRecord is EcoTransactionRec)
			{
				right = UserRight.Em_Txns_Economic;
				form = new EcoTransactionForm(db);
				prKey = relatedRecord.GetPrimaryKey();
			}
			else
			if (relatedRecord is WarrantyRec)
			{
				right = UserRight.Em_File_Warranties;
				form = new WarrantiesForm(db);
				prKey = relatedRecord.GetPrimaryKey();
			}
			else
			if (relatedRecord is InstallationRec)
			{
				right = UserRight.Em_File_Installations;
				form = new InstallationForm(db);
				prKey = relatedRecord.GetPrimaryKey();
			}
			else
			if (relatedRecord is WorkNoteRec)
			{
				right = UserRight.Em_Txns_WorkNotes;
				form = new WorkNoteForm(db);
				prKey = relatedRecord.GetPrimaryKey();
			}
			else
			if (relatedRecord is ItemLotRec)
			{
				// Lot and serial-number records open their owning item, keyed by the ITEM field
				// alone.
				right = UserRight.Em_File_Items;
				form = new ItemForm(db);
				prKey = new PrimaryKey("ITEM", Cv.ToString(relatedRecord["ITEM"]));
			}
			else
			if (relatedRecord is ItemSerialNumRec)
			{
				right = UserRight.Em_File_Items;
				form = new ItemForm(db);
				prKey = new PrimaryKey("ITEM", Cv.ToString(relatedRecord["ITEM"]));
			}

			// Reached with form null only when no type branch matched.
			if (form == null)
				return;
			
			// The form has already been built at this point. Without the right, the method still
			// returns without showing it and without telling the user.
			if (!environment.User.HasRight(right))
				return;
			
			// If loading fails, the error text is shown to the user and the dialog is never
			// opened.
			try
			{
				form.PresentationMode(prKey);
			}
			catch (Exception exc)
			{
				Quest.Inform("Παρουσιάστηκε σφάλμα κατά την διαδικασία:\r\n" + exc.Message, ownerForm);
				return;
			}

			form.ShowDialog(ownerForm);
		}
	
		/// <summary>
		/// Only warns and never blocks. DateTime.MinValue means no summary send is recorded, and a
		/// date equal to the last sent date also triggers the warning.
		/// </summary>
		public static void CheckMyfDate(DateTime dt, EmDatabase database, Form ownerForm)
		{
			if (database.CompanySettings.LastMyfTxnDate != DateTime.MinValue)
				if (dt <= database.CompanySettings.LastMyfTxnDate)
					Quest.Inform("Προσοχή: Εχει γίνει αποστολή συγκεντρωτικών έως την " + Cv.ToString(database.CompanySettings.LastMyfTxnDate), ownerForm);
		}
		
		/// <summary>
		/// Returns the next free document number for one series slot (1–15) of a document type. The
		/// type pin picks the number-series subtable. For sales and purchases (slot 14) and for
		/// transfers and production (slot 6), the type record's parameter in that slot can name a
		/// second paired counter. The result is one more than the larger of the two stored
		/// counters. Types marked -1 use only their own counter.
		/// </summary>
		public static int GetNextInvoiceNum(EmDatabase database, Artabl.Pin invCodePinValue, ArtablRec invCodeRec, int seira)
		{
			int subtableNo = 0;
			Artabl.Pin invCodePin = Artabl.Pin.None;

			if (invCodePinValue == Artabl.Pin.SaleTypes)
			{
				subtableNo = 14;
				invCodePin = Artabl.Pin.SaleNumSeries;
			}
			else
			if (invCodePinValue == Artabl.Pin.PurchTypes)
			{
				subtableNo = 14;
				invCodePin = Artabl.Pin.PurchNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.DiakinisiTypes)
			{
				subtableNo = 6;
				invCodePin = Artabl.Pin.DiakinisiNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.ParagogiTypes)
			{
				subtableNo = 6;
				invCodePin = Artabl.Pin.ParagogiNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.CorrectionTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.CorrectionNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.AxiogrTxnTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.AxiogrTxnNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.IncomeTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.IncomeNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.PaymentTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.PaymentNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.EcoTxnTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.EcoTxnNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.WorkNoteTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.WorkNoteNumSeries;
			}
			else
			{
				// Any pin outside the ten handled types throws, so callers must pass a
				// document-type pin, not a number-series pin.
				throw new Exception("GetInvoiceNum(): Bad, bad, bad sub table! I do not know how to subtable \"" + invCodePinValue.ToString() + "\"");
			}

			string fosFpaCode = string.Empty;
			Artabl.Pin fosFpaPin = Artabl.Pin.None;

			// Only the four types with a positive slot number can have a paired counter; -1 skips
			// this block and fosFpaCode stays empty.
			if (subtableNo >= 1)
			{
				// Fixed-column layout of the parameter: characters 0–3 hold the paired type code,
				// character 5 the counter kind letter, and character 7 a yes flag. For "AB01 Π Y",
				// the code is "AB01", the kind is "Π" (the sale series), and the flag is yes.
				string paPar = invCodeRec.PaParGet(subtableNo);

				fosFpaCode = QuarofenStr.SubStr(paPar, 0, 4).Trim();
				string fosFpaTypos = QuarofenStr.SubStr(paPar, 5, 1).Trim();
					
				bool fosFpa08 = QuarofenStr.Yes(QuarofenStr.SubStr(paPar, 7, 1));

				// Each class accepts Latin and Greek upper and lower case forms of one letter. A
				// blank or unknown kind falls back to the caller's own number series.
				if (QuarofenStr.CharClass(fosFpaTypos, "PpΠπ"))
				{
					fosFpaPin = Artabl.Pin.SaleNumSeries;
				}
				else
				if (QuarofenStr.CharClass(fosFpaTypos, "AaΑα"))
				{
					fosFpaPin = Artabl.Pin.PurchNumSeries;
				}
				else
				if (QuarofenStr.CharClass(fosFpaTypos, "DdΔδ"))
				{
					fosFpaPin = Artabl.Pin.DiakinisiNumSeries;
				}
				else
				if (QuarofenStr.CharClass(fosFpaTypos, "RrΡρ"))
				{
					fosFpaPin = Artabl.Pin.ParagogiNumSeries;
				}
				else
				{
					fosFpaPin = invCodePin;
				}
			}

			ArtablRec invCodeRecLocal;
			int invno;
			int invno_fos;

			SubTable tnSubTable = (SubTable)database.Artabl.FindSubTableByPinValue(invCodePin);
			// The number-series record shares its code with the document type record, so PaCode is
			// used as the key in a different subtable.
			tnSubTable.VerifyRecExists(invCodeRec.PaCode, "Α/Α παραστατικών ανά σειρά");

			invCodeRecLocal = (ArtablRec)tnSubTable.LoadRec(invCodeRec.PaCode);
			// Each slot of the series record holds the last number issued in that series. If slot
			// 3 holds "41", invno becomes 42.
			invno = Cv.ToInteger(invCodeRecLocal.PaParGet(seira)) + 1;
			
			if (fosFpaCode.Length > 0)
			{
				SubTable fosSubTable = (SubTable)database.Artabl.FindSubTableByPinValue(fosFpaPin);
				fosSubTable.VerifyRecExists(fosFpaCode, "Α/Α παραστατικών ανά σειρά");

				invCodeRecLocal = (ArtablRec)fosSubTable.LoadRec(fosFpaCode);
				invno_fos = Cv.ToInteger(invCodeRecLocal.PaParGet(seira)) + 1;

				// Taking the larger value keeps the result beyond both counters. With the main
				// counter at 41 and the paired one at 57, the method returns 58.
				if (invno_fos > invno)
					invno = invno_fos;
			}

			return invno;
		}

		/// <summary>
		/// Checks whether a document with this type code, series and number already exists in the
		/// table for the pin. Cash-style tables (incomes, payments, economic transactions) store
		/// the code in CASHCODE and the number in NUMBER instead of INVCODE and INVNO.
		/// </summary>
		public static bool InvoiceExists(EmDatabase database, Artabl.Pin invCodePinValue, ArtablRec invCodeRec, int seira, int invNo)
		{
			List<string> services;

			Table table;
			string invCodeField = "INVCODE";
			string numberField = "INVNO";

			if (invCodePinValue == Artabl.Pin.SaleTypes)
			{
				table = database.Sales;
			}
			else
			if (invCodePinValue == Artabl.Pin.PurchTypes)
			{
				table = database.Purchases;
			}
			else
			if (invCodePinValue == Artabl.Pin.DiakinisiTypes)
			{
				table = database.Diakinisi;
			}
			else
			if (invCodePinValue == Artabl.Pin.ParagogiTypes)
			{
				table = database.Paragogi;
			}
			else
			if (invCodePinValue == Artabl.Pin.CorrectionTypes)
			{
				table = database.Corrections;
			}
			else
			if (invCodePinValue == Artabl.Pin.AxiogrTxnTypes)
			{
				table = database.AxiogrTxns;
			}
			else
			if (invCodePinValue == Artabl.Pin.IncomeTypes)
			{
				table = database.Incomes;
				invCodeField = "CASHCODE";
				numberField = "NUMBER";
			}
			else
			if (invCodePinValue == Artabl.Pin.PaymentTypes)
			{
				table = database.Payments;
				invCodeField = "CASHCODE";
				numberField = "NUMBER";
			}
			else
			if (invCodePinValue == Artabl.Pin.EcoTxnTypes)
			{
				table = database.EcoTxns;
				invCodeField = "CASHCODE";
				numberField = "NUMBER";
			}
			else
			if (invCodePinValue == Artabl.Pin.WorkNoteTypes)
			{
				table = database.WorkNotes;
			}
			else
			{
				// As with numbering, an unhandled pin throws rather than returning false.
				throw new Exception("InvoiceExists(): Bad, bad, bad invcode sub table! I do not know how to handle \"" + invCodePinValue.ToString() + "\"");
			}

			services = new List<string>();

			// The type code is quoted through the driver's FormatString. Series and number are
			// integers and are appended as they are.
			services.Add(invCodeField + " = " + database.Driver.FormatString(invCodeRec.PaCode));
			services.Add("SEIRA = " + seira.ToString());
			services.Add(numberField + " = " + invNo.ToString());

			// SqlSyntax.And merges the three conditions into one criteria string for Count. Any
			// count above zero means the number is taken.
			string invoice_sql = SqlSyntax.And(services);

			return (table.Count(invoice_sql) > 0);
		}
		
		/// <summary>
		/// Stores invNo as the last used number in slot seira of the type's number-series record,
		/// mirroring the mapping in GetNextInvoiceNum. The paired counter is written only when its
		/// yes flag (column 7) is set. GetNextInvoiceNum still reads the paired counter even when
		/// the flag is off.
		/// </summary>
		public static void SetLastInvoiceNum(EmDatabase database, Artabl.Pin invCodePinValue, ArtablRec invCodeRec, int seira, int invNo)
		{
			int subtableNo = 0;
			Artabl.Pin invCodePin = Artabl.Pin.None;

			if (invCodePinValue == Artabl.Pin.SaleTypes)
			{
				subtableNo = 14;
				invCodePin = Artabl.Pin.SaleNumSeries;
			}
			else
			if (invCodePinValue == Artabl.Pin.PurchTypes)
			{
				subtableNo = 14;
				invCodePin = Artabl.Pin.PurchNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.DiakinisiTypes)
			{
				subtableNo = 6;
				invCodePin = Artabl.Pin.DiakinisiNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.ParagogiTypes)
			{
				subtableNo = 6;
				invCodePin = Artabl.Pin.ParagogiNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.CorrectionTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.CorrectionNumSeries;
			}
			else
			if (invCodePinValue == Artabl.Pin.AxiogrTxnTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.AxiogrTxnNumSeries;
			}
			else
			if (invCodePinValue == Artabl.Pin.IncomeTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.IncomeNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.PaymentTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.PaymentNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.EcoTxnTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.EcoTxnNumSeries;

			}
			else
			if (invCodePinValue == Artabl.Pin.WorkNoteTypes)
			{
				subtableNo = -1;
				invCodePin = Artabl.Pin.WorkNoteNumSeries;
			}
			else
			{
				throw new Exception("GetInvoiceNum(): Bad, bad, bad pin code! I do not know how to handle \"" + invCodePinValue.ToString() + "\"");
			}

			string fosFpaCode = string.Empty;
			string fosFpaTypos = string.Empty;
			bool fosFpa08 = false;
			Artabl.Pin fosFpaPin = Artabl.Pin.None;

			if (subtableNo >= 1)
			{
				string paPar = invCodeRec.PaParGet(subtableNo);
					
				fosFpaCode = QuarofenStr.SubStr(paPar, 0, 4).Trim();
				fosFpaTypos = QuarofenStr.SubStr(paPar, 5, 1).Trim();

				fosFpa08 = QuarofenStr.Yes(QuarofenStr.SubStr(paPar, 7, 1));

				if (QuarofenStr.CharClass(fosFpaTypos, "PpΠπ"))
				{
					fosFpaPin = Artabl.Pin.SaleNumSeries;
				}
				else
				if (QuarofenStr.CharClass(fosFpaTypos, "AaΑα"))
				{
					fosFpaPin = Artabl.Pin.PurchNumSeries;
				}
				else
				if (QuarofenStr.CharClass(fosFpaTypos, "DdΔδ"))
				{
					fosFpaPin = Artabl.Pin.DiakinisiNumSeries;
				}
				else
				if (QuarofenStr.CharClass(fosFpaTypos, "RrΡρ"))
				{
					fosFpaPin = Artabl.Pin.ParagogiNumSeries;
				}
				else
				{
					fosFpaPin = invCodePin;
				}
			}

			SubTable mainSubTable = (SubTable)database.Artabl.FindSubTableByPinValue(invCodePin);
			mainSubTable.VerifyRecExists(invCodeRec.PaCode, "Α/Α παραστατικών ανά σειρά");
			ArtablRec mainArtablRec = (ArtablRec)mainSubTable.LoadRec(invCodeRec.PaCode);

			mainArtablRec.PaParSet(seira, invNo.ToString());
			// Only the one parameter column is written. Its name is PA_PAR plus the slot as two
			// digits, so seira 3 updates "PA_PAR03".
			mainArtablRec.Update(new string[] { "PA_PAR" + seira.ToString().PadLeft(2, '0') });

			// Both conditions are required. An empty paired code or a flag other than yes leaves
			// the paired counter unchanged.
			if (fosFpa08 && fosFpaCode.Length > 0)
			{
				SubTable fosSubTable = (SubTable)database.Artabl.FindSubTableByPinValue(fosFpaPin);
				fosSubTable.VerifyRecExists(fosFpaCode, "Α/Α παραστατικών ανά σειρά");
				ArtablRec fosArtablRec = (ArtablRec)fosSubTable.LoadRec(fosFpaCode);

				fosArtablRec.PaParSet(seira, invNo.ToString());
				fosArtablRec.Update(new string[] { "PA_PAR" + seira.ToString().PadLeft(2, '0') });

			}
		}
	
		/// <summary>
		/// Import and export numbering keeps one counter per type code in the description field of
		/// the sale (exports) or purchase (imports) number-series record, not in a slot. A PaDescr
		/// of "120" gives 121.
		/// </summary>
		public static int GetNextImportExportNum(EmDatabase database, bool fromExports, ArtablRec invCodeRec)
		{
			SubTable impexpSubTable = fromExports ? database.Artabl.SaleNumSeries : database.Artabl.PurchNumSeries;

			impexpSubTable.VerifyRecExists(invCodeRec.PaCode, "Α/Α παραστατικών ανά σειρά");
			ArtablRec impexpNumRec = (ArtablRec)impexpSubTable.LoadRec(invCodeRec.PaCode);

			// A missing record is reported in Greek as an exception rather than returned as a
			// default number.
			if (impexpNumRec == null)
				throw new Exception("Η εγγραφή αριθμών παραστατικών δεν βρέθηκε");

			return Cv.ToInteger(impexpNumRec.PaDescr) + 1;
		}

		public static bool ItemImportExportExists(EmDatabase database, bool fromExports, ArtablRec invCodeRec, int number)
		{
			Table impexpTxnTable = database.GetTable(fromExports ? "artran" : "aptran");

			PrimaryKey key = new PrimaryKey();

			key["INVCODE"] = invCodeRec.PaCode;
			key["SEIRA"] = 15;
			key["INVNO"] = number;
			key["LINENO"] = 1;

			return impexpTxnTable.RecExists(key);
		}

		/// <summary>
		/// Writes the number back into PaDescr of the same record that GetNextImportExportNum
		/// reads, and updates only the PA_DESCR column.
		/// </summary>
		public static void SetLastItemImportExportNum(EmDatabase database, bool fromExports, ArtablRec invCodeRec, int number)
		{
			SubTable impexpSubTable = fromExports ? database.Artabl.SaleNumSeries : database.Artabl.PurchNumSeries;

			impexpSubTable.VerifyRecExists(invCodeRec.PaCode, "Α/Α παραστατικών ανά σειρά");
			ArtablRec impexpNumRec = (ArtablRec)impexpSubTable.LoadRec(invCodeRec.PaCode);

			if (impexpNumRec == null)
				throw new Exception("Η εγγραφή αριθμών παραστατικών δεν βρέθηκε");

			string criteria = impexpNumRec.GetPrimaryKey().ToSqlExpression(database.Driver);
			int databaseAffectedRecs = impexpNumRec.Table.Count(criteria);

			impexpNumRec.PaDescr = Cv.ToString(number);
			impexpNumRec.Update(new string[] { "PA_DESCR" });
		}
	
		/// <summary>
		/// Maps series 1–15 to the Greek capitals Α…Ο, so 3 gives "Γ". Zero, negative or larger
		/// values give "-".
		/// </summary>
		public static string GetSeiraStr(int seiraNo)
		{
			if (seiraNo < 1 || seiraNo > 15)
				return "-";
				
			return (new string[] {"Α", "Β", "Γ", "Δ", "Ε", "Ζ", "Η", "Θ", "Ι", "Κ", "Λ", "Μ", "Ν", "Ξ", "Ο"})[seiraNo - 1];
		}

		/// <summary>
		/// Inverse of GetSeiraStr. It tries the Greek letters first, then a Latin transliteration
		/// in the same order, so "Γ" and "G" both give 3. Latin "A" and Greek "Α" are different
		/// strings but both map to 1. An unmatched string or null gives 0.
		/// </summary>
		public static int GetSeiraNo(string seiraStr)
		{
			string[] seiraGr = new string[] {"Α", "Β", "Γ", "Δ", "Ε", "Ζ", "Η", "Θ", "Ι", "Κ", "Λ", "Μ", "Ν", "Ξ", "Ο"};
			string[] seiraEn = new string[] {"A", "B", "G", "D", "E", "Z", "H", "U", "I", "K", "L", "M", "N", "J", "O"};

			int index = Array.IndexOf(seiraGr, seiraStr);
			
			if (index == -1)
				index = Array.IndexOf(seiraEn, seiraStr);

			if (index == -1)
				return 0;

			return index + 1;
		}

		/// <summary>
		/// Returns the class discount stored in the item class record for a price group. Group "4"
		/// with class "X" reads parameter slot 4 of class X. A group outside 1–9, an empty class,
		/// or an unknown class gives zero.
		/// </summary>
		public static decimal GetOmadaDiscountMultiplier(EmDatabase database, string le_class, string group_zone)
		{
			int groupNum = Cv.ToInteger(group_zone);

			if (groupNum <= 0 || groupNum > 9)
				return decimal.Zero;

			if (le_class == null || le_class.Length == 0)
				return decimal.Zero;
			
			ArtablRec classRec = (ArtablRec)(database.Artabl.ItemClasses.LoadRec(le_class));
			
			if (classRec == null)
				return decimal.Zero;

			return Cv.ToDecimal(classRec.PaParGet(groupNum));
		}

		/// <summary>
		/// For every line of the record that carries a nonzero AX_ID, removes that entry's header
		/// and payment rows once no line in AxiogrLines refers to it anymore. Lines still in the
		/// database keep their entries alive, so calling this before the document's own lines are
		/// deleted removes nothing.
		/// </summary>
		public static void DeletePossibleOrphanAxiografa(Record record)
		{
			if (!record.PropertyExists("Lines"))
				return;

			EmDatabase database = (EmDatabase)record.Table.Database;

			foreach (IModel line in record.RelatedModelList("Lines"))
			{
				// A zero or empty AX_ID means the line has no linked entry and is skipped.
				int ax_id = Cv.ToInteger(line["AX_ID"]);

				if (ax_id != 0)
					deleteOrphanAxiografo(database, ax_id);
			}
		}
		
		private static void deleteOrphanAxiografo(EmDatabase database, int ax_id)
		{
			string criteria = "AX_ID = " + ax_id.ToString();

			// The rows are loaded only to be counted; the sort order does not affect the check.
			// The header and payment rows are both deleted by the same AX_ID criteria.
			if (database.AxiogrLines.LoadMany(criteria, "TXN_ID desc").Count == 0)
			{
				database.Axiogrs.MassDelete(criteria);
				database.AxiogrPayments.MassDelete(criteria);
			}
		}

		/// <summary>
		/// With forwards true, it may create and post a cash receipt (sales) or payment (purchases)
		/// for the invoice and store its key in CASHKEY. With forwards false, it unposts and
		/// deletes the cash document named by CASHKEY. Each forward gate that fails returns
		/// silently with nothing created. Any record other than a sale or purchase throws.
		/// </summary>
		public static void PerformPossibleCashTransaction(EmDatabase database, Record masterRec, bool forwards)
		{
			if (!(masterRec is SaleRec) && !(masterRec is PurchRec))
				throw new Exception("PerformPossibleCashTransaction() needs a SaleRec or a PurchRec");

			bool isSales = (masterRec is SaleRec);
			
			SubTable invCodeSubTable = !isSales ? database.Artabl.PurchTypes : database.Artabl.SaleTypes;
			SubTable invCodeCashSubTable = !isSales ? database.Artabl.PaymentTypes : database.Artabl.IncomeTypes;
			ArtablTable artabl = database.Artabl;

			string cashTableName = isSales ? "arcasr" : "apcass";
			Table cashTable = database.GetTable(cashTableName);
			string personField = isSales ? "CUSTNO" : "VENDNO";
			
			if (forwards)
			{
				string invCode = Cv.ToString(masterRec["INVCODE"]);

				ArtablRec invCodeRec = (ArtablRec)(invCodeSubTable.LoadRec(invCode));
				if (invCodeRec == null)
					return;

				// The invoice type must have the yes flag at position 2 of parameter 8, and the
				// payment terms must have parameter 1 set to yes, before a cash document is made.
				if (!QuarofenStr.Yes(invCodeRec.PaPar08, 2))
					return;

				string paymentTermsCode = Cv.ToString(masterRec["PTERMS"]);
				if (paymentTermsCode.Length == 0)
					return;

				ArtablRec paymentTermsRec = (ArtablRec)(artabl.PaymentTerms.LoadRec(paymentTermsCode));
				if (paymentTermsRec == null)
					return;
				
				if (!QuarofenStr.Yes(paymentTermsRec.PaPar01))
					return;
				
				// Parameter 8 of the invoice type also holds the cash document type in characters
				// 10–13 and its series in characters 14–15. If that cash type does not exist,
				// nothing is created.
				string pa08_invCodeCash = QuarofenStr.SubStr(invCodeRec.PaPar08, 10, 4).TrimEnd();
				ArtablRec invCodeCashRec = (ArtablRec)(invCodeCashSubTable.LoadRec(pa08_invCodeCash));
				if (invCodeCashRec == null)
					return;

				string pa08_number = QuarofenStr.SubStr(invCodeRec.PaPar08, 14, 2);
				int cashSeira;

				// "==" copies the invoice's own series into the cash document. Any other text is
				// parsed as a number, and anything outside 1–15 falls back to series 1.
				if (pa08_number == "==")
				{
					cashSeira = Cv.ToInteger(masterRec["SEIRA"]);
				}
				else
				{
					cashSeira = Cv.ToInteger(pa08_number);
				}

				if (cashSeira < 1 || cashSeira > 15)
					cashSeira = 1;

				// The cash document takes the next number of its own type and series, by the same
				// counters the cash forms use.
				int invno = GetNextInvoiceNum(database, (Artabl.Pin)invCodeCashSubTable.PinValue, invCodeCashRec, cashSeira);

				string cashInvCode;

				// Characters 0–2 of parameter 13 give the code printed in the reference. If they
				// are blank, the invoice type code is used instead.
				cashInvCode = QuarofenStr.SubStr(invCodeRec.PaPar13, 0, 3).TrimEnd();

				if (cashInvCode.Length == 0)
					cashInvCode = invCodeRec.PaCode;
					
				// Characters 6–35 of the cash type's parameter 7 are an account prefix. If no
				// account matches, ACNTNO is left empty.
				AccountRec cashAccountRec = FindPossibleAccount(database, QuarofenStr.SubStr(invCodeCashRec.PaPar07, 6, 30));

				int title_seira = Cv.ToInteger(masterRec["SEIRA"]);
				int title_invno = Cv.ToInteger(masterRec["INVNO"]);
				decimal title_total = Cv.ToDecimal(masterRec["INVAMT"]);
				
				Record cashRec = (Record)cashTable.Create();
				
				cashRec["CASHCODE"] = pa08_invCodeCash;
				cashRec["CASHDESC"] = invCodeCashRec.PaDescr;
				cashRec["SEIRA"] = cashSeira;
				cashRec["NUMBER"] = invno;
				cashRec["CASHDATE"] = Cv.ToDateTime(masterRec["INVDTE"]);
				cashRec[personField] = Cv.ToString(masterRec[personField]);
				cashRec["COMPANY"] = Cv.ToString(masterRec["COMPANY"]);
				cashRec["ACNTNO"] = (cashAccountRec == null) ? string.Empty : cashAccountRec.AccountNo;
				cashRec["REFERENCE"] = "Τοις μετρητοίς";
				// Reads like "INV Β 102" for invoice type code INV, series 2, number 102. The
				// series is shown as its Greek letter.
				cashRec["REFERENCE2"] = cashInvCode + " " + GetSeiraStr(title_seira) + " " + Cv.ToString(title_invno);
				cashRec["CASH_AMOUNT"] = title_total;
				cashRec["TOTAL_AMOUNT"] = title_total;

				// Order matters here: insert, post, write CASHKEY, store the counter, then send to
				// the bridge.
				cashRec.Insert();

				if (isSales)
				{
					IncomeRec incomeRec = cashRec as IncomeRec;
					incomeRec.Post(true);
				}
				else
				{
					PaymentRec paymentRec = cashRec as PaymentRec;
					paymentRec.Post(true);
				}
				
				// Fixed 14-character key: the code padded right to 4, the series right-aligned in
				// 2, and the number right-aligned in 8. Code "CA", series 1, number 57 gives "CA
				// 1      57".
				masterRec["CASHKEY"] = pa08_invCodeCash.PadRight(4) + cashSeira.ToString().PadLeft(2) + invno.ToString().PadLeft(8);
				masterRec.Update(new string[] { "CASHKEY" });

				SetLastInvoiceNum(database, (Artabl.Pin)invCodeCashSubTable.PinValue, invCodeCashRec, cashSeira, invno);
				
				if (isSales)
				{
					IncomeRec incomeRec = cashRec as IncomeRec;
					incomeRec.PostToBridge(BridgeChangeType.Inserted);
				}
				else
				{
					PaymentRec paymentRec = cashRec as PaymentRec;
					paymentRec.PostToBridge(BridgeChangeType.Inserted);
				}
			}
			else
			{
				// An empty CASHKEY means no cash document was made for this invoice, so reversal
				// does nothing.
				string cashKey = Cv.ToString(masterRec["CASHKEY"]);

				if (cashKey.Length == 0) return;

				string title_invCode = string.Empty;
				string title_invCodeSeira = string.Empty;
				string title_invCodeNum = string.Empty;

				// Two layouts are parsed. A 12-character key splits 2/2/8, and a 14-character key
				// (the one written above) splits 4/2/8. Any other length leaves the parts empty,
				// and the check below returns.
				if (cashKey.Length == 12)
				{
					title_invCode = QuarofenStr.SubStr(cashKey, 0, 2).Trim();
					title_invCodeSeira = QuarofenStr.SubStr(cashKey, 2, 2).Trim();
					title_invCodeNum = QuarofenStr.SubStr(cashKey, 4, 8).Trim();
				}
				else
				if (cashKey.Length == 14)
				{
					title_invCode = QuarofenStr.SubStr(cashKey, 0, 4).Trim();
					title_invCodeSeira = QuarofenStr.SubStr(cashKey, 4, 2).Trim();
					title_invCodeNum = QuarofenStr.SubStr(cashKey, 6, 8).Trim();
				}
					
				int title_invCodeSeiraNum = Cv.ToInteger(title_invCodeSeira);
				int title_invCodeNumNum = Cv.ToInteger(title_invCodeNum);

				if (title_invCode.Length == 0 || title_invCodeSeiraNum == 0 || title_invCodeNumNum == 0)
					return;

				ArtablRec title_cashFilicbankRec = (ArtablRec)invCodeCashSubTable.LoadRec(title_invCode);

				if (title_cashFilicbankRec == null)
					return;

				PrimaryKey cashKeyRecord = new PrimaryKey();

				cashKeyRecord["CASHCODE"] = title_invCode;
				cashKeyRecord["SEIRA"] = title_invCodeSeiraNum;
				cashKeyRecord["NUMBER"] = title_invCodeNumNum;

				Record cashRec = cashTable.LoadRec(cashKeyRecord);

				if (cashRec == null)
					return;

				if (isSales)
				{
					IncomeRec incomeRec = cashRec as IncomeRec;
					incomeRec.Post(false);
				}
				else
				{
					PaymentRec paymentRec = cashRec as PaymentRec;
					paymentRec.Post(false);
				}

				// The counter is moved back only when this document holds the last issued number.
				// If the last stored number is 57, the next is 58, and deleting number 57 stores
				// 56. Deleting an older number leaves the counter alone.
				int nextInvNum = GetNextInvoiceNum(database, (Artabl.Pin)invCodeCashSubTable.PinValue, title_cashFilicbankRec, title_invCodeSeiraNum);
				if (title_invCodeNumNum == nextInvNum - 1) 
					SetLastInvoiceNum(database, (Artabl.Pin)invCodeCashSubTable.PinValue, title_cashFilicbankRec, title_invCodeSeiraNum, title_invCodeNumNum - 1);

				if (isSales)
				{
					IncomeRec incomeRec = cashRec as IncomeRec;
					incomeRec.PostToBridge(BridgeChangeType.Deleted);
				}
				else
				{
					PaymentRec paymentRec = cashRec as PaymentRec;
					paymentRec.PostToBridge(BridgeChangeType.Deleted);
				}

				// The bridge is told of the deletion before the row is removed.
				cashRec.Delete();

			}
		}

		/// <summary>
		/// Prints the cash document linked through CASHKEY when the invoice type has the yes flag
		/// at position 16 of parameter 8. It is marked as printed only when Print reports success.
		/// The same error text as the perform method is used for a wrong record type.
		/// </summary>
		public static void PrintPossibleCashTransaction(Record masterRec)
		{
			if (!(masterRec is SaleRec) && !(masterRec is PurchRec))
				throw new Exception("PerformPossibleCashTransaction() needs a SaleRec or a PurchRec");

			EmDatabase database = (EmDatabase)masterRec.Table.Database;

			bool isSales = (masterRec is SaleRec);
			SubTable invCodeSubTable = !isSales ? database.Artabl.PurchTypes : database.Artabl.SaleTypes;
			Table cashTable = masterRec.Table.Database.GetTable(isSales ? "arcasr" : "apcass");

			string invCode = Cv.ToString(masterRec["INVCODE"]);

			ArtablRec invCodeRec = (ArtablRec)(invCodeSubTable.LoadRec(invCode));

			if (invCodeRec == null)
				return;

			if (!QuarofenStr.Yes(invCodeRec.PaPar08, 16))
				return;

			string cashKeyStr = Cv.ToString(masterRec["CASHKEY"]);

			if (cashKeyStr.Length == 0)
				return;

			string title_invCode = string.Empty;
			string title_invCodeSeira = string.Empty;
			string title_invCodeNum = string.Empty;

			// Same 12- or 14-character CASHKEY layouts as in PerformPossibleCashTransaction.
			if (cashKeyStr.Length == 12)
			{
				title_invCode = QuarofenStr.SubStr(cashKeyStr, 0, 2).Trim();
				title_invCodeSeira = QuarofenStr.SubStr(cashKeyStr, 2, 2).Trim();
				title_invCodeNum = QuarofenStr.SubStr(cashKeyStr, 4, 8).Trim();
			}
			else
			if (cashKeyStr.Length == 14)
			{
				title_invCode = QuarofenStr.SubStr(cashKeyStr, 0, 4).Trim();
				title_invCodeSeira = QuarofenStr.SubStr(cashKeyStr, 4, 2).Trim();
				title_invCodeNum = QuarofenStr.SubStr(cashKeyStr, 6, 8).Trim();
			}
					
			int title_invCodeSeiraNum = Cv.ToInteger(title_invCodeSeira);
			int title_invCodeNumNum = Cv.ToInteger(title_invCodeNum);

			if (title_invCode.Length == 0 || title_invCodeSeiraNum == 0 || title_invCodeNumNum == 0)
				return;

			PrimaryKey cashKeyRecord = new PrimaryKey();
			cashKeyRecord["CASHCODE"] = title_invCode;
			cashKeyRecord["SEIRA"] = title_invCodeSeiraNum;
			cashKeyRecord["NUMBER"] = title_invCodeNumNum;

			Record cashRec = cashTable.LoadRec(cashKeyRecord);

			if (cashRec == null)
				return;

			// Cash records that are not TransactionMasterRec are loaded but not printed.
			if (cashRec is TransactionMasterRec)
			{
				if (((TransactionMasterRec)cashRec).Print(true))
					((TransactionMasterRec)cashRec).MarkAsPrinted();
			}
		}

		/// <summary>
		/// Runs recomp_BgWork under a progress dialog with the database as the worker argument,
		/// then hands back the collected failure text. If the worker throws, the text for the
		/// failing document is already in recompResults, so the message holds it plus the error,
		/// and the message is logged.
		/// </summary>
		public static void Recomp(EmDatabase database, Form ownerForm, out string message)
		{
			message = string.Empty;

			try
			{
				Quest.Progress("Recomp, παρακαλώ περιμένετε", recomp_BgWork, database, ownerForm);
				message = recompResults;
			}
			catch (Exception exc)
			{
				message = recompResults + "\r\nΣφάλμα κατά το recomp:\r\n" + exc.Message;
				QuarofenLog.Error(message);
			}
		}

		/// <summary>
		/// Three stages run in a fixed order. First, year-to-date totals of items, storages, lots,
		/// serial numbers, dimensions, customers, vendors and accounts are reset. Then salesman and
		/// VAT category totals are reset. Last, every transaction table is posted again, so the
		/// postings start from cleared totals.
		/// </summary>
		private static void recomp_BgWork(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker worker = (BackgroundWorker)sender;
			EmDatabase database = (EmDatabase)e.Argument;

			recompResults = string.Empty;
			
			// Total row count, used as the denominator for percentages: count*100/total, so step
			// 50 of 200 reports 25%. The added 3 keeps total above zero even on an empty database.
			int total = 0;
			
			total += database.Items.Count(null);
			total += database.ItemStorages.Count(null);
			total += database.ItemLots.Count(null);
			total += database.ItemSerialNums.Count(null);
			total += database.ItemDimensions.Count(null);
			total += database.Customers.Count(null);
			total += database.Vendors.Count(null);
			total += database.Accounts.Count(null);

			total += 3;

			total += database.Sales.Count(null);
			total += database.Purchases.Count(null);
			total += database.Incomes.Count(null);
			total += database.Payments.Count(null);
			total += database.SaleLines.Count("INVCODE > 'Ω'");
			total += database.PurchaseLines.Count("INVCODE > 'Ω'");
			total += database.Diakinisi.Count(null);
			total += database.Paragogi.Count(null);
			total += database.AxiogrTxns.Count(null);
			total += database.EcoTxns.Count(null);
			total += database.Corrections.Count(null);

			int count = 0;

			recompResetEntities(worker, ref count, total, database.Items,		"Αποθήκη",			"ITEM");
			recompResetEntities(worker, ref count, total, database.ItemStorages,"Αποθ. Χώροι",		"ITEM");
			recompResetEntities(worker, ref count, total, database.ItemLots,	"Παρτίδες",			"LOT_ID");
			recompResetEntities(worker, ref count, total, database.ItemSerialNums,"Σειριακοί αριθμοί",	"SN");
			recompResetEntities(worker, ref count, total, database.ItemDimensions,"Διαστάσεις",		"ITEM");
			
			recompResetEntities(worker, ref count, total, database.Customers,	"Πελάτης",			"CUSTNO");
			recompResetEntities(worker, ref count, total, database.Vendors,		"Προμηθευτής",		"VENDNO");
			recompResetEntities(worker, ref count, total, database.Accounts,	"Λογαριασμοί",		"ACNTNO");

			worker.ReportProgress(count++ * 100 / total, "Πωλητές");

			// Salesman records are reset one by one outside any explicit transaction, unlike the
			// entity tables.
			foreach (SalesManArtablRec salesmanRec in database.Artabl.Salesmen.LoadRecords())
			{
				salesmanRec.ResetYearToDateAdders();
				salesmanRec.Update();
			}

			foreach (ArtablRec artablRec in database.Artabl.SalesmenAltTotals.LoadRecords())
			{
				// Every one of the 15 parameter slots of each alternative salesman total record is
				// blanked.
				for (int seiraNo = 1; seiraNo <= 15; seiraNo++)
					artablRec.PaParSet(seiraNo, string.Empty);

				artablRec.Update();
			}

			worker.ReportProgress(count++ * 100 / total, "Κατηγορίες ΦΠΑ");

			foreach (FpaArtablRec fpaArtablRec in database.Artabl.FpaCategories.LoadRecords())
			{
				fpaArtablRec.ResetYearToDateAdders();
				fpaArtablRec.Update();
			}

			// Key fields joined into each progress caption. Cash-style tables use CASHCODE and
			// NUMBER.
			string[] obvious_key = new string[] {"INVCODE", "SEIRA", "INVNO"};
			string[] cash_key = new string[] {"CASHCODE", "SEIRA", "NUMBER"};

			// Only import and export lines are posted from the line tables; ordinary invoice lines
			// are posted through their headers.
			string impExpFilter = "INVCODE >= 'Ω'";

			recompPostAllTxns(worker, ref count, total, database.Sales,	string.Empty, "Πώληση",	obvious_key);
			recompPostAllTxns(worker, ref count, total, database.Purchases,	string.Empty, "Αγορά", obvious_key);
			recompPostAllTxns(worker, ref count, total, database.Incomes,		string.Empty, "Είσπραξη",cash_key);
			recompPostAllTxns(worker, ref count, total, database.Payments,	string.Empty, "Πληρωμή",cash_key);
			recompPostAllTxns(worker, ref count, total, database.SaleLines,impExpFilter, "Εξαγωγή",	obvious_key);
			recompPostAllTxns(worker, ref count, total, database.PurchaseLines,impExpFilter, "Εισαγωγή", obvious_key);
			recompPostAllTxns(worker, ref count, total, database.Diakinisi, string.Empty, "Διακίνηση", obvious_key);
			recompPostAllTxns(worker, ref count, total, database.Paragogi, string.Empty, "Παραγωγή", obvious_key);
			recompPostAllTxns(worker, ref count, total, database.AxiogrTxns, string.Empty, "Κιν. Αξ/φων", obvious_key);
			recompPostAllTxns(worker, ref count, total, database.EcoTxns,	string.Empty, "Οικον. Κιν.", cash_key);
			recompPostAllTxns(worker, ref count, total, database.Corrections, string.Empty, "Διορθώσεις", obvious_key);
		}

		/// <summary>
		/// Resets one entity table inside a single database transaction. Keys are loaded first,
		/// then each record is loaded, reset and updated. Any failure, including a record of an
		/// unhandled type, rolls back the whole table and rethrows, which ends the recompute.
		/// </summary>
		private static void recompResetEntities(BackgroundWorker worker, ref int count, int total, Table table, string caption, string captionField)
		{
			table.Database.Driver.BeginTransaction();

			try
			{
				foreach (PrimaryKey key in table.LoadIdentities(string.Empty, null))
				{
					worker.ReportProgress(count++ * 100 / total, caption + ": " + Cv.ToString(key[captionField]));
					
					// A key whose record is gone by load time is skipped but still counted in
					// progress.
					Record rec = table.LoadRec(key);

					if (rec != null)
					{
						if (rec is ItemRec)
						{
							((ItemRec)rec).ResetYearToDateAdders();
							((ItemRec)rec).ResetCost(true);
						}
						else
						if (rec is ItemStorageRec)
						{
							((ItemStorageRec)rec).ResetYearToDateAdders();
						}
						else
						if (rec is ItemLotRec)
						{
							((ItemLotRec)rec).ResetYearToDateAdders();
						}
						else
						if (rec is ItemSerialNumRec)
						{
							((ItemSerialNumRec)rec).ResetYearToDateAdders();
						}
						else
						if (rec is ItemDimensionsRec)
						{
							((ItemDimensionsRec)rec).ResetYearToDateAdders();
						}
						else
						if (rec is CustomerRec)
						{
							((CustomerRec)rec).ResetYearToDateAdders();
						}
						else
						if (rec is VendorRec)
						{
							((VendorRec)rec).ResetYearToDateAdders();
						}
						else
						if (rec is AccountRec)
						{
							((AccountRec)rec).ResetYearToDateAdders();
						}
						else
						{
							throw new Exception("Unknown entity record: " + rec.GetType().ToString());
						}

						rec.Update();
					}
				}

				table.Database.Driver.CommitTransaction();
			}
			catch (Exception exc)
			{
				table.Database.Driver.RollbackTransaction();

				throw exc;
			}
		}

		/// <summary>
		/// Posts every matching document again, each in its own database transaction. A failure
		/// rolls back only that document, records the caption and message in recompResults, and
		/// rethrows. That stops the remaining work, while documents already committed stay posted.
		/// </summary>
		private static void recompPostAllTxns(BackgroundWorker worker, ref int count, int total, Table table, string filter, string caption, string[] captionFields)
		{
			foreach (PrimaryKey key in table.LoadIdentities(filter, null))
			{
				string info = caption + " ";

				foreach (string capField in captionFields)
				{
					info += Cv.ToString(key[capField]) + "-";
				}

				// Trailing dashes are removed, so keys INV, 1, 102 under the caption "Πώληση"
				// become "Πώληση INV-1-102".
				info = info.TrimEnd(new char[] {'-'});

				worker.ReportProgress(count++ * 100 / total, info);

				Record rec = table.LoadRec(key);

				if (rec == null)
					continue;

				// Documents whose type feeds the inventory count are left out of the repost.
				if (recompTransactionAffectsApografi(rec))
					continue;
				
				// Lines are loaded before the transaction opens. Import/export line records and
				// economic transactions have no branch here and post without this step.
				if (rec is SaleRec)
				{
					((SaleRec)rec).LoadLines();
				}
				else
				if (rec is PurchRec)
				{
					((PurchRec)rec).LoadLines();
				}
				else
				if (rec is IncomeRec)
				{
					((IncomeRec)rec).LoadLines();
				}
				else
				if (rec is PaymentRec)
				{
					((PaymentRec)rec).LoadLines();
				}
				else
				if (rec is DiakinisiRec)
				{
					((DiakinisiRec)rec).LoadLines();
				}
				else
				if (rec is ParagogiRec)
				{
					((ParagogiRec)rec).LoadLines();
				}
				else
				if (rec is AxiogrTxnRec)
				{
					((AxiogrTxnRec)rec).LoadLines();
				}
				else
				if (rec is CorrectionRec)
				{
					((CorrectionRec)rec).LoadLines();
				}

				rec.Table.Database.Driver.BeginTransaction();
				
				try
				{
					if (rec is SaleRec)
					{
						((SaleRec)rec).Post(true);
					}
					else
					if (rec is PurchRec)
					{
						((PurchRec)rec).Post(true);
					}
					else
					if (rec is IncomeRec) 
					{	
						((IncomeRec)rec).Post(true);
					}
					else
					if (rec is PaymentRec) 
					{	
						((PaymentRec)rec).Post(true);
					}
					else
					if (rec is SaleLineRec) 
					{
						((SaleLineRec)rec).PostExport(true);
					}
					else
					if (rec is PurchLineRec) 
					{	
						((PurchLineRec)rec).PostImport(true);
					}
					else
					if (rec is DiakinisiRec) 
					{	
						((DiakinisiRec)rec).Post(true);
					}
					else
					if (rec is ParagogiRec) 
					{	
						((ParagogiRec)rec).Post(true);
					}
					else
					if (rec is AxiogrTxnRec) 
					{
						((AxiogrTxnRec)rec).Post(true);
					}
					else
					if (rec is EcoTransactionRec) 
					{
						((EcoTransactionRec)rec).Post(true);
					}
					else
					if (rec is CorrectionRec) 
					{
						((CorrectionRec)rec).Post(true);
					}
					else
					{
						throw new Exception("Unknown type of rec: " + rec.GetType().ToString());
					}

					rec.Table.Database.Driver.CommitTransaction();
				}
				catch (Exception exc)
				{
					rec.Table.Database.Driver.RollbackTransaction();

					recompResults += "\r\n" + info + ": " + exc.Message;

					throw exc;
				}
			}
		}

		/// <summary>
		/// Tells whether a document's type posts to the inventory count. Sales and purchases (and
		/// their lines) do so when the type posts item quantity or value. Transfers, production,
		/// value-paper transactions and corrections do so when the type is flagged as such. Cash
		/// and economic documents never do. A null type gives false, and any other record type
		/// throws.
		/// </summary>
		private static bool recompTransactionAffectsApografi(Record rec)
		{
			if (rec is SaleRec)
			{
				SalesTypeArtablRec salesTypeRec = ((SaleRec)rec).RelatedInvCode;
				return salesTypeRec != null && (salesTypeRec.ApografiPostingItemsQty || salesTypeRec.ApografiPostingItemsValue);
			}
			else
			if (rec is SaleLineRec)
			{
				SalesTypeArtablRec salesTypeRec = ((SaleLineRec)rec).RelatedInvCode;
				return salesTypeRec != null && (salesTypeRec.ApografiPostingItemsQty || salesTypeRec.ApografiPostingItemsValue);
			}
			else
			if (rec is PurchRec)
			{
				PurchTypeArtablRec purchTypeRec = ((PurchRec)rec).RelatedInvCode;
				return purchTypeRec != null && (purchTypeRec.ApografiPostingItemsQty || purchTypeRec.ApografiPostingItemsValue);
			}
			else
			if (rec is PurchLineRec)
			{
				PurchTypeArtablRec purchTypeRec = ((PurchLineRec)rec).RelatedInvCode;
				return purchTypeRec != null && (purchTypeRec.ApografiPostingItemsQty || purchTypeRec.ApografiPostingItemsValue);
			}
			else
			if (rec is IncomeRec) 
			{	
				return false;
			}
			else
			if (rec is PaymentRec) 
			{	
				return false;
			}
			else
			if (rec is DiakinisiRec) 
			{	
				DiakinisiTypeArtablRec diakTypeRec = ((DiakinisiRec)rec).RelatedInvCode;
				return diakTypeRec != null && diakTypeRec.IsApografi;
			}
			else
			if (rec is ParagogiRec) 
			{	
				ParagogiTypeArtablRec paragTypeRec = ((ParagogiRec)rec).RelatedInvCode;
				return paragTypeRec != null && paragTypeRec.IsApografi;
			}
			else
			if (rec is AxiogrTxnRec) 
			{
				AxiogrTxnTypeArtablRec axiogrTxnTypeRec = ((AxiogrTxnRec)rec).RelatedInvCode;
				return axiogrTxnTypeRec != null && axiogrTxnTypeRec.IsApografi;
			}
			else
			if (rec is CorrectionRec) 
			{
				CorrectionTypeArtablRec corrTypeRec = ((CorrectionRec)rec).RelatedInvCode;
				return corrTypeRec != null && corrTypeRec.IsApografi;
			}
			else
			if (rec is EcoTransactionRec) 
			{
				return false;
			}
			else
			{
				throw new Exception("Cannot determine if transaction is apografi for type " + rec.GetType().ToString());
			}
		}

		/// <summary>
		/// Expands a recipe item on an invoice line into its ingredient lines. It returns false
		/// when the line has no item, the item has no recipe, or the user cancels the choice among
		/// several recipes. Otherwise the line at currLineNo is replaced by one line per recipe
		/// line and it returns true. Fixed ("steady") lines keep their price. The other lines are
		/// scaled so the new lines together total the original price times newQty.
		/// </summary>
		public static bool CheckForCookedItem(bool isSales, SalePurchaseBaseRec invoiceRec, SaleLinePurchLineBaseRec invoiceLineRec, int currLineNo, PersonRec personRec, decimal newQty, Form ownerForm)
		{
			EmDatabase database = (EmDatabase)invoiceRec.Table.Database;
			ModelList invoiceLines = invoiceRec.RelatedModelList("Lines");

			string item = Cv.ToString(invoiceLineRec["ITEM"]);
			
			if (item.Length == 0)
				return false;

			ModelList recipes = database.Recipes.LoadMany("ITEM = " + database.Driver.FormatString(item));

			RecipeRec recipeChosen = null;

			if (recipes.Count == 0)
			{
				return false;
			}
			else
			if (recipes.Count == 1)
			{
				recipeChosen = (RecipeRec)recipes[0];
			}
			else
			if (recipes.Count > 1)
			{
				int chosen = Quest.SelectOne("Επιλογή συνταγής", recipes, "DESCRIP", 0, ownerForm);

				if (chosen == -1)
					return false;

				recipeChosen = (RecipeRec)recipes[chosen];
			}
			
			recipeChosen.LoadLines();
			ModelList recipeLines = recipeChosen.RelatedModelList("Lines");

			List<decimal> recipeLinePrices = new List<decimal>();
			string pricecode = Cv.ToString(invoiceRec["PRICECODE"]);

			foreach (RecipeLineRec recipeLine in recipeLines)
			{
				// A recipe line whose item is missing throws before the invoice lines are changed.
				if (recipeLine.RelatedItem == null)
					throw new Exception("Το είδος \"" + recipeLine.Item + "\" δεν βρέθηκε");

				decimal price = recipeLine.RelatedItem.Price;

				// The invoice's price code picks the item price: "0" is cost, "1"–"5" are price
				// levels, and anything else uses the base price.
				switch (pricecode)
				{
					case "0":
						price = recipeLine.RelatedItem.Cost; break;
					case "1":
						price = recipeLine.RelatedItem.Price; break;
					case "2":
						price = recipeLine.RelatedItem.Price2; break;
					case "3":
						price = recipeLine.RelatedItem.Price3; break;
					case "4":
						price = recipeLine.RelatedItem.Price4; break;
					case "5":
						price = recipeLine.RelatedItem.Price5; break;
					default:
						price = recipeLine.RelatedItem.Price; break;
				}

				recipeLinePrices.Add(price);
			}

			decimal steadyTotal = decimal.Zero;
			decimal priceByQtyTotal = decimal.Zero;

			for (int li = 0; li < recipeLines.Count; li++)
			{
				RecipeLineRec recipeLine = (RecipeLineRec)recipeLines[li];
				
				decimal lineQty = newQty * recipeLine.Qty;
				decimal linePrice = recipeLinePrices[li];

				if (QuarofenStr.Yes(recipeLine.Steady))
				{
					steadyTotal += lineQty * linePrice;
				}
				else
				{
					priceByQtyTotal += lineQty * linePrice;
				}
			}

			// Worked example: invoice price 12 and newQty 2 give 24. A steady line with qty 1 at 4
			// adds 8, so the remainder is 16. A variable line with qty 2 at 3 gives 12, so the
			// multiplier is 16/12 and its price becomes 4. That line then totals 2*2*4 = 16, and
			// 16 + 8 = 24.
			decimal overdue = Cv.ToDecimal(invoiceLineRec["PRICE"]) * newQty - steadyTotal;

			// When nothing remains or there are no variable-priced lines, the price-list prices
			// are kept as they are.
			if (overdue != decimal.Zero && priceByQtyTotal != decimal.Zero)
			{
				decimal multiplier = overdue / priceByQtyTotal;

				for (int li = 0; li < recipeLines.Count; li++)
				{
					RecipeLineRec recipeLine = (RecipeLineRec)recipeLines[li];
					if (QuarofenStr.Yes(recipeLine.Steady) == false)
						recipeLinePrices[li] *= multiplier;
				}
			}

			bool hasLessTax = personRec.HasLesserTax;

			int itemno = currLineNo;
			// The original line is removed first. Each new line is then inserted at the advancing
			// index, so the recipe order is kept at the old position.
			invoiceLines.RemoveAt(itemno);

			Table anyTable = invoiceLineRec.Table;
			
			for (int li = 0; li < recipeLines.Count; li++)
			{
				RecipeLineRec recipeLine = (RecipeLineRec)recipeLines[li];
				ItemRec itemr = recipeLine.RelatedItem;
				decimal newprice = recipeLinePrices[li];

				// Customers or vendors with reduced tax get the item's second tax code; all others
				// get the first.
				string taxcode = hasLessTax ? itemr.TaxCode2 : itemr.TaxCode1;
				
				SaleLinePurchLineBaseRec newLine = (SaleLinePurchLineBaseRec)anyTable.Create();

				newLine.Item = itemr.Item;
				newLine.Descrip = itemr.Descrip;
				newLine.TaxCode = taxcode;
				newLine.Qty = recipeLine.Qty * newQty;
				newLine.Price = newprice;
				newLine.Disc = decimal.Zero;
				// ExtPrice is the unrounded product with no discount applied.
				newLine.ExtPrice = recipeLine.Qty * newQty * newprice;
				newLine.ApXvros = database.Environment.StorageCode;
						
				invoiceLines.Insert(itemno, newLine);
						
				itemno++;
			}

			return true;
		}
		
		/// <summary>
		/// Fills a new invoice line from an item in three steps. The order matters because
		/// UpdateInvoiceLineAmounts reads the QTY that PrepareInvoiceLineRec writes.
		/// </summary>
		public static void ItemRecToInvoiceLineRec(bool isSales, Record invoiceRec, IModel invoiceLine, ArtablRec invCodeRec, Record personRec, ItemRec itemRec, string dimColorCode, string dimSizeCode, string dim3rdCode)
		{
			PrepareInvoiceLineRec(isSales, invoiceRec, invoiceLine, invCodeRec, personRec, itemRec, dimColorCode, dimSizeCode, dim3rdCode);
			UpdateInvoiceLineTaxCode(isSales, invoiceRec, invoiceLine, invCodeRec, personRec, itemRec);
			UpdateInvoiceLineAmounts(isSales, invoiceRec, invoiceLine, invCodeRec, personRec, itemRec);
		}
		
		public static void PrepareInvoiceLineRec(bool isSales, Record invoiceRec, IModel invoiceLine, ArtablRec invCodeRec, Record personRec, ItemRec itemRec, string dimColorCode, string dimSizeCode, string dim3rdCode)
		{
			EmDatabase database = (EmDatabase)invoiceRec.Table.Database;
			
			decimal initialQty;

			// Surcharge items, VAT items and barcode-scanner entry always start with quantity 1.
			// Other items use their own initial quantity, and zero is treated as 1.
			if (itemRec.ItemType == ItemType.Epivar || itemRec.ItemType == ItemType.FPA || database.Environment.Flags.IsOn(EmFlags.UsingBarCodeScanner))
			{
				initialQty = decimal.One;
			}
			else
			{
				initialQty = (itemRec.InitialQty == decimal.Zero) ? decimal.One : itemRec.InitialQty;
			}

			invoiceLine["ITEM"] = itemRec.Item;
			invoiceLine["ITEM2"] = itemRec.Item2;
			invoiceLine["DESCRIP"] = itemRec.Descrip;
			invoiceLine["DESCRIP2"] = itemRec.Descrip2;
			invoiceLine["QTY"] = initialQty;
			invoiceLine["APXVROS"] = database.Environment.StorageCode;
			invoiceLine["CATEGORY"] = itemRec.Category;
			invoiceLine["SHELF"] = itemRec.Shelf;
			invoiceLine["WEIGHT"] = itemRec.Weight;
			invoiceLine["VOLUME"] = itemRec.Volume;
			invoiceLine["DIM_COLOR"] = dimColorCode;
			invoiceLine["DIM_SIZE"] = dimSizeCode;
			invoiceLine["DIM_3D"] = dim3rdCode;
			invoiceLine["QTY_DECIMAL_DIGITS"] = itemRec.Dekadika;
			// Only items of type Eggyodosia are marked with IS_KENO = 1.
			invoiceLine["IS_KENO"] = (itemRec.ItemType == ItemType.Eggyodosia) ? 1 : 0;
			invoiceLine["BARCODE"] = itemRec.BarCode;
		}
		
		public static void UpdateInvoiceLineTaxCode(bool isSales, Record invoiceRec, IModel invoiceLine, ArtablRec invCodeRec, Record personRec, ItemRec itemRec)
		{
			EmDatabase database = (EmDatabase)invoiceRec.Table.Database;

			string taxCode = string.Empty;

			// The person's TAX field is matched against single-letter classes in Latin and Greek
			// forms: O/Ο selects zero VAT, and M/Μ selects the second tax code.
			bool persFpa0 = QuarofenStr.CharClass(Cv.ToString(personRec["TAX"]), "OoΟο");
			bool persFpa20 = QuarofenStr.CharClass(Cv.ToString(personRec["TAX"]), "MmΜμ");

			if (persFpa0)
			{
				VatCategory fpaCatRec = database.VatCategories.FindZeroVatCategory();

				// If no zero-rate category exists, the user is told and the item's normal tax code
				// is used.
				if (fpaCatRec == null)
				{
					Quest.Inform("Δεν βρέθηκε κατηγορία ΦΠΑ με μηδενικό συντελεστή", null);
					taxCode = itemRec.TaxCode1;
				}
				else
				{
					taxCode = fpaCatRec.Code;
				}
			}
			else
			if (persFpa20)
			{
				taxCode = itemRec.TaxCode2;
			}
			else
			{
				taxCode = itemRec.TaxCode1;
			}

			invoiceLine["TAXCODE"] = taxCode;
		}
	
		/// <summary>
		/// Sets PRICE, DISC, DISC2 and EXTPRICE for the line. A price agreed for the person comes
		/// first. Otherwise, sales use the price list with the class discount and the item's
		/// discount rates, and purchases use the item cost with no discounts.
		/// </summary>
		public static void UpdateInvoiceLineAmounts(bool isSales, Record invoiceRec, IModel invoiceLine, ArtablRec invCodeRec, Record personRec, ItemRec itemRec)
		{
			EmDatabase database = (EmDatabase)invoiceRec.Table.Database;

			decimal qty = Cv.ToDecimal(invoiceLine["QTY"]);
	
			decimal price;
			decimal disc;
			decimal disc2;

			if (itemRec.ItemType == ItemType.Epivar)
			{
				// Αν το είδος είναι επιβάρυνση
				
				decimal invSubs = decimal.Zero;

				for (int subno = 1; subno <= 8; subno++)
				{
					invSubs += Cv.ToDecimal(invoiceRec["SUB" + subno.ToString()]);
				}

				// A surcharge is a percentage of the invoice's eight subtotals. Subtotals summing
				// to 500 at a 2% rate give a price of 10.
				price = invSubs * (itemRec.EpibarPercentage / (new decimal(100)));
				disc = decimal.Zero;
				disc2 = decimal.Zero;
			}
			else if (itemRec.ItemType == ItemType.FPA)
			{
				// Αν το είδος είναι FPA

				price = decimal.Zero;
				disc = decimal.Zero;
				disc2 = decimal.Zero;
			}
			else
			{
				decimal disc1, disc2_2, disc3;
				string personCode = Cv.ToString(personRec[isSales ? "CUSTNO" : "VENDNO"]);

				// The out values come back in order as price, first discount and second discount,
				// despite their names.
				if (itemRec.GetPersonPrice(personCode, isSales, out disc1, out disc2_2, out disc3))
				{
					price = disc1;
					disc = disc2_2;
					disc2 = disc3;
				}
				else
				if (isSales)
				{
					decimal discount = itemRec.GetClassDiscount(Cv.ToString(personRec["ZONH_OMD"]));

					// The base price depends on the invoice price code and the quantity. It is
					// reduced by the class discount for the customer's ZONH_OMD group and rounded
					// to the company's price decimals.
					price = QuarofenMath.Round(QuarofenMath.ApplyDiscount(itemRec.GetItemPrice(Cv.ToString(invoiceRec["PRICECODE"]), qty), discount), database.CompanySettings.PriceDecimalDigits);
					disc = itemRec.DiscountRate;
					disc2 = itemRec.DiscountRate2;
				}
				else
				{
					// Purchase offers and orders use the suggested cost when it is nonzero; every
					// other purchase uses the current cost.
					if (invCodeRec is PurchTypeArtablRec && (((PurchTypeArtablRec)invCodeRec).IsOffer || ((PurchTypeArtablRec)invCodeRec).IsOrder) && itemRec.SuggestedCost != decimal.Zero)
					{
						price = itemRec.SuggestedCost;
					}
					else
					{
						price = itemRec.Cost;
					}
					
					disc = decimal.Zero;
					disc2 = decimal.Zero;
				}
			}

			invoiceLine["PRICE"] = price;
			invoiceLine["DISC"] = disc;
			invoiceLine["DISC2"] = disc2;
			// The extended price is the quantity times the price, after both discounts.
			invoiceLine["EXTPRICE"] = QuarofenMath.ApplyDiscount(qty * price, disc, disc2);
		}

		/// <summary>
		/// Lets the user pick a warehouse and preselects the current code, or the first entry when
		/// the code is not listed. An empty warehouse list or a cancel returns false and leaves
		/// both ref values unchanged.
		/// </summary>
		public static bool SelectStorage(EmDatabase database, string caption, ref string storageCode, ref string storageTitle, Form ownerForm)
		{
			ModelList warehouses = database.Artabl.Warehouses.LoadRecords();
			
			if (warehouses.Count == 0)
				return false;

			string[] captions = new string[warehouses.Count];
			string[] codes = new string[warehouses.Count];
			int previously = 0;

			for (int i = 0; i < warehouses.Count; i++)
			{
				ArtablRec artablWarehouseRec = (ArtablRec)warehouses[i];

				codes[i] = artablWarehouseRec.PaCode;
				captions[i] = artablWarehouseRec.PaDescr;

				if (codes[i] == storageCode)
					previously = i;
			}

			int selIdx = Quest.SelectOne(captions, caption, previously, ownerForm);

			if (selIdx == -1)
				return false;

			storageCode = codes[selIdx];
			storageTitle = captions[selIdx];

			return true;
		}

		public static string GetStorageTitle(EmDatabase database, string code)
		{
			return database.Artabl.Warehouses.GetDescription(code);
		}

		/// <summary>
		/// Returns the first account, in ACNTNO order, matching a LIKE pattern built by the driver
		/// from the prefix. Trailing spaces are removed first, and a blank prefix returns null
		/// without a query.
		/// </summary>
		public static AccountRec FindPossibleAccount(EmDatabase database, string prefix)
		{
			prefix = prefix.TrimEnd();

			if (prefix.Length == 0)
				return null;

			string like_sql = "`acntno` LIKE " + database.Driver.EscapeLike(prefix, false, true, false);

			ModelList accounts = database.Accounts.LoadMany(like_sql, "ACNTNO");

			if (accounts.Count == 0)
				return null;

			return (AccountRec)accounts[0];
		}
	
		/// <summary>
		/// Validates typed text for one of three item dimensions (1 colour, 2 size, 3 third
		/// dimension) against the codes allowed by the item's dimension group. Empty text is
		/// accepted. An unknown item or dimension number, an item without a group, a missing group
		/// record, or a group with no code filter tells the user and returns false. The final
		/// lookup may rewrite text through its ref parameter.
		/// </summary>
		public static bool ValidateItemDimensionEntry(EmDatabase database, string itemCode, int dimension_123, ref string text, Form ownerForm)
		{
			if (text.Length == 0)
				return true;

			ItemRec itemRec = (ItemRec)(database.Items.LoadRec(itemCode));

			if (itemRec == null)
			{
				Quest.Inform(Cf.Item("ItemUnkn"), ownerForm);
				return false;
			}

			string dimLettergroupField;
			SubTable dimGroupSubtable;
			SubTable dimSubtable;

			switch (dimension_123)
			{
				case 1:
					dimLettergroupField = ItemRec.C_DimColorGroup;
					dimGroupSubtable = database.Artabl.ItemColorGroups;
					dimSubtable = database.Artabl.ItemColors;
					break;
				case 2:
					dimLettergroupField = ItemRec.C_DimSizeGroup;
					dimGroupSubtable = database.Artabl.ItemSizeGroups;
					dimSubtable = database.Artabl.ItemSizes;
					break;
				case 3:
					dimLettergroupField = ItemRec.C_Dim3dGroup;
					dimGroupSubtable = database.Artabl.Item3dDimGroups;
					dimSubtable = database.Artabl.Item3dDim;
					break;
				default:
					Quest.Inform(Cf.Item("NoDims"), ownerForm);
					return false;
			}

			string letterDimGroup = Cv.ToString(itemRec[dimLettergroupField]);

			if (letterDimGroup.Length == 0)
			{
				Quest.Inform(Cf.Item("ItemDimUnsupported"), ownerForm);
				return false;
			}

			ItemDimensionGroupBaseRec dimGroupRec = (ItemDimensionGroupBaseRec)dimGroupSubtable.LoadRec(letterDimGroup);

			if (dimGroupRec == null)
			{
				Quest.Inform(Cf.Item("MissingRec1A") + dimGroupSubtable.Title + Cf.Item("MissingRec1B") + letterDimGroup + Cf.Item("MissingRec1C"), ownerForm);
				return false;
			}

			string dimCodeFilter = dimGroupRec.GetPaCodeFilter();

			if (dimCodeFilter.Length == 0)
			{
				Quest.Inform(Cf.Item("MissingRec2A") + dimGroupSubtable.Title + Cf.Item("MissingRec2B") + letterDimGroup + Cf.Item("MissingRec2C"), ownerForm);
				return false;
			}
			
			return dimSubtable.UserLookupValidate(ref text, null, null, dimCodeFilter, true, ownerForm);
		}
	
		/// <summary>
		/// Adds extra export fields to a FastText built for a sale, purchase, receipt, payment,
		/// economic transaction or value-paper transaction. Each type reads its code parameters
		/// from different slots of its type record: 11/15, 2/8, 2/5 and 5/6. Value-paper
		/// transactions take their person data from the accounts table by ACNTNO. Any other record
		/// type throws.
		/// </summary>
		public static void AddBridgeInfo(Record rec, FastText ft)
		{
			// Only sales and receipts count as the customer side; purchases and payments use the
			// vendor fields and table.
			bool isSales = (rec is SaleRec || rec is IncomeRec);
			string customerKeyFieldName = isSales ? "CUSTNO" : "VENDNO";
			string customerTableName = isSales ? "arcust" : "apvend";
			EmDatabase database = (EmDatabase)rec.Table.Database;

			if (rec is SaleRec || rec is PurchRec)
			{
				SubTable invCodeSubTable = !isSales ? database.Artabl.PurchTypes : database.Artabl.SaleTypes;

				addBridgeInfo_invCodeInfo(rec, ft, invCodeSubTable, "INVCODE", 11, 15);
				addBridgeInfo_personInfo(rec, ft, customerKeyFieldName, customerTableName);
				addBridgeInfo_itemLines(rec, ft, isSales);
				addBridgeInfo_invoiceInfo((SalePurchaseBaseRec)rec, ft, isSales);
			}
			else
			if (rec is IncomeRec || rec is PaymentRec)
			{
				SubTable cashInvCodeSubTable = !isSales ? database.Artabl.PaymentTypes : database.Artabl.IncomeTypes;

				addBridgeInfo_invCodeInfo(rec, ft, cashInvCodeSubTable, "CASHCODE", 2, 8);
				addBridgeInfo_personInfo(rec, ft, customerKeyFieldName, customerTableName);
				addBridgeInfo_accountInfo(rec, ft);
				addBridgeInfo_axLines(rec, ft);
			}
			else
			if (rec is EcoTransactionRec)
			{
				addBridgeInfo_invCodeInfo(rec, ft, database.Artabl.EcoTxnTypes, "CASHCODE", 2, 5);
				addBridgeInfo_accountInfo(rec, ft);
			}
			else
			if (rec is AxiogrTxnRec)
			{
				addBridgeInfo_invCodeInfo(rec, ft, database.Artabl.AxiogrTxnTypes, "INVCODE", 5, 6);
				addBridgeInfo_personInfo(rec, ft, "ACNTNO", "accounts");
				addBridgeInfo_axLines(rec, ft);
			}
			else
			{
				throw new Exception("Cannot Add Bridge Info to records of type \"" + rec.GetType() + "\"");
			}
		}

		/// <summary>
		/// Fills five person fields from the linked customer, vendor or account. When no record is
		/// found, no fields are set.
		/// </summary>
		private static void addBridgeInfo_personInfo(Record rec, FastText ft, string personFieldName, string targetTableName)
		{
			EmDatabase database = (EmDatabase)rec.Table.Database;

			Table customerTable = database.GetTable(targetTableName);

			string personCode = Cv.ToString(rec[personFieldName]);

			PrimaryKey customerKey = new PrimaryKey();
			customerKey[personFieldName] = personCode;

			Record customerRec = customerTable.LoadRec(customerKey);

			if (customerRec != null)
			{
				ft.Set("PersonStatCode", Cv.ToString(customerRec["STATCODE"]));
				ft.Set("PersonBridgeCode", Cv.ToString(customerRec["BRIDGECODE"]));
				ft.Set("MyfAfm", Cv.ToString(customerRec["AFM"]));
				ft.Set("MyfCompany", Cv.ToString(customerRec["COMPANY"]));
				ft.Set("MyfKepyo", Cv.ToString(customerRec["KEPYO"]));
			}
		}

		private static void addBridgeInfo_accountInfo(Record rec, FastText ft)
		{
			EmDatabase database = (EmDatabase)rec.Table.Database;

			string accountCode = Cv.ToString(rec["ACNTNO"]);

			Record accountRec = database.Accounts.LoadRec(accountCode);

			if (accountRec != null)
			{
				ft.Set("AccountStatCode", Cv.ToString(accountRec["STATCODE"]));
				ft.Set("AccountBridgeCode", Cv.ToString(accountRec["BRIDGECODE"]));
			}
		}
	
		/// <summary>
		/// Copies the two parameter slots of the document type record into the FastText. An unknown
		/// type code adds nothing.
		/// </summary>
		private static void addBridgeInfo_invCodeInfo(Record rec, FastText ft, SubTable subtable, string paCodeFieldName, int arthroCodePaparNo, int bridgeCodePaparNo)
		{
			EmDatabase database = (EmDatabase)rec.Table.Database;

			string invCode = Cv.ToString(rec[paCodeFieldName]);

			ArtablRec invCodeRec = (ArtablRec)subtable.LoadRec(invCode);

			if (invCodeRec != null)
			{
				ft.Set("InvCodeArthroCode", invCodeRec.PaParGet(arthroCodePaparNo));
				ft.Set("InvCodeBridgeCode", invCodeRec.PaParGet(bridgeCodePaparNo));
			}
		}

		/// <summary>
		/// Adds per-line fields to the "Lines" collection of the FastText, which must hold one
		/// entry for every record line in the same order, or this throws. VAT rates and bridge
		/// codes are loaded once per call from the FPA entries of the parameter table.
		/// </summary>
		private static void addBridgeInfo_itemLines(Record rec, FastText ft, bool isCust)
		{
			EmDatabase database = (EmDatabase)rec.Table.Database;

			ModelList fpaModelList = database.Artabl.LoadMany("PIN_CODE = 'FPA'");
			ModelList xvrModelList = database.Artabl.LoadMany("PIN_CODE = 'XVR'");

			Hashtable fpaRates = new Hashtable();
			Hashtable fpaBridgeCode = new Hashtable();
			Hashtable epibarbBridgeCode = new Hashtable();

			foreach (ArtablRec fpaRec in fpaModelList)
			{
				fpaRates[fpaRec.PaCode] = Cv.ToDecimal(fpaRec.PaPar01);
				fpaBridgeCode[fpaRec.PaCode] = fpaRec.PaPar02;
			}

			foreach (ArtablRec chargeRec in xvrModelList)
			{
				epibarbBridgeCode[chargeRec.PaCode] = chargeRec.PaPar11;
			}
			
			FastTextCollection linesFt = ft.GetCollection("Lines");

			ModelList masterLines = rec.RelatedModelList("Lines");

			if (linesFt.Count != masterLines.Count)
				throw new Exception("FastText should contain parallel lines array");

			for (int i = 0; i < masterLines.Count; i++)
			{
				FastText lineFt = linesFt[i];
				IModel masterLine = masterLines[i];

				string itemCode = Cv.ToString(masterLine["ITEM"]);
				// The tax code is left-padded with zeros, so "5" is looked up as "05".
				string taxCode = Cv.ToString(masterLine["TAXCODE"]).PadLeft(2, '0');
				string storageCode = Cv.ToString(masterLine["APXVROS"]);
				decimal extPrice = Cv.ToDecimal(masterLine["EXTPRICE"]);
				decimal fpavat = Cv.ToDecimal(fpaRates[taxCode]);
				decimal lineCleanAmount = QuarofenMath.RemoveVat(extPrice, fpavat);

				ItemRec itemRec = (ItemRec)database.Items.LoadRec(itemCode);

				// Lines whose item no longer exists get none of these fields.
				if (itemRec != null)
				{
					lineFt.Set("ItemIsCharge", itemRec.ItemType == ItemType.Epivar);
					lineFt.Set("ItemBridgeCode", isCust ? itemRec.GlLinkPolhseis : itemRec.GlLinkAgores);
					lineFt.Set("VatBridgeCode", Cv.ToString(fpaBridgeCode[taxCode]));

					lineFt.Set("RecyclingCleanAmount", 0);
					lineFt.Set("RecyclingVatAmount", 0);

					// An existing CATEGORY in the FastText line wins; the item's category is only
					// filled into a blank one.
					if (lineFt.Get("CATEGORY", string.Empty).Length == 0 && itemRec.Category.Length > 0)
						lineFt.Set("CATEGORY", itemRec.Category);
				}
			}
		}

		private static void addBridgeInfo_invoiceInfo(SalePurchaseBaseRec rec, FastText ft, bool isSales)
		{
			// Net and VAT totals add the surcharge amounts and subtract the amounts of lines
			// marked IS_KENO. Subtotals of 1000, surcharges of 50 and such lines worth 20 give a
			// net of 1030.
			decimal invoiceCleanAmount = rec.SubsTotal + rec.EpSubsTotal - rec.KenaSub;
			decimal invoiceVatAmount = rec.TaxsTotal + rec.EpTaxsTotal - rec.KenaTax;

			ft.Set("MyfCleanAmount", invoiceCleanAmount);
			ft.Set("MyfVatAmount", invoiceVatAmount);
		}

		/// <summary>
		/// Adds bank and transaction-type bridge codes and the two-digit expiry month to each line
		/// of a cash or value-paper document. It uses the same parallel-lines rule as the item
		/// lines. A March expiry gives "03".
		/// </summary>
		private static void addBridgeInfo_axLines(Record rec, FastText ft)
		{
			ModelList lines = rec.RelatedModelList("Lines");

			if (lines == null)
				return;

			EmDatabase database = (EmDatabase)rec.Table.Database;

			ModelList bankModelList = database.Artabl.LoadMany("PIN_CODE = 'BNK'");
			ModelList txnTypeModelList = database.Artabl.LoadMany("PIN_CODE = 'AXT'");

			Hashtable bankBridgeCodes = new Hashtable();
			Hashtable txnTypeBridgeCodes = new Hashtable();

			foreach (ArtablRec bankRec in bankModelList)
			{
				bankBridgeCodes[bankRec.PaCode] = bankRec.PaPar01;
			}

			foreach (ArtablRec txnTypeRec in txnTypeModelList)
			{
				txnTypeBridgeCodes[txnTypeRec.PaCode] = txnTypeRec.PaPar02;
			}

			Table axiogrTable = database.Axiogrs;
			
			FastTextCollection linesFt = ft.GetCollection("Lines");
			
			if (linesFt.Count != lines.Count)
				throw new Exception("FastText should contain parallel lines array");

			for (int i = 0; i < lines.Count; i++)
			{
				FastText lineFt = linesFt[i];

				IModel line = lines[i];

				string txnType = Cv.ToString(line["TYPE_CODE"]);
				string bankCode = Cv.ToString(line["BANK_CODE"]);
				DateTime expiration = Cv.ToDateTime(line["EXPIRATION"]);
				
				lineFt.Set("AxTypeBridgeCode", Cv.ToString(txnTypeBridgeCodes[txnType]));
				lineFt.Set("BankBridgeCode", Cv.ToString(bankBridgeCodes[bankCode]));
				lineFt.Set("ExpMonth", expiration.Month.ToString().PadLeft(2, '0'));
			}
		}
	
		public static void LaunchWebUrl(string web_url, Form ownerForm)
		{
			if (web_url == null || web_url.Length == 0)
				return;

			if (!web_url.StartsWith("http://") && !web_url.StartsWith("https://"))
				web_url = "http://" + web_url;

			try
			{
				QuarofenUi.OpenWithDesktop(web_url);
			}
			catch (Exception exc)
			{
				Quest.Inform("Σφάλμα κατά την εκκίνηση του browser\r\n" + exc.ToString(), ownerForm);
			}
		}

		/// <summary>
		/// Opens the default mail program for an address, adding the "mailto:" scheme when it is
		/// missing. Null or empty input does nothing, and failures are shown to the user.
		/// </summary>
		public static void LaunchEmail(string email, Form ownerForm)
		{
			if (email == null || email.Length == 0)
				return;

			if (!email.StartsWith("mailto:"))
				email = "mailto:" + email;

			try
			{
				QuarofenUi.OpenWithDesktop(email);
			}
			catch (Exception exc)
			{
				Quest.Inform("Σφάλμα κατά την εκκίνηση του προγράμματος αλληλογραφίας\r\n" + exc.ToString(), ownerForm);
			}
		}
	}
}
